using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Views.Ports
{
    /// <summary>
    /// Adds a port to a module or edits one: its module, type and number (the description panel),
    /// its timeout and retries, and the protocols it uses. OK writes the choices into the port data.
    /// </summary>
    public partial class PortConfigDlg : Form
    {
        private readonly IPortData _portData;
        private readonly bool _createNew;
        private readonly PortDescriptionPanel _descriptionPanel;
        private readonly NumericUpDown _timeoutNumeric;
        private readonly NumericUpDown _retriesNumeric;
        private readonly ProtocolTable _protocolTable;
        private readonly ILogger _logger;

        /// <summary>
        /// Builds only the dialog's frame.
        /// </summary>
        public PortConfigDlg()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Text = "Port";
        }

        public PortConfigDlg(IOwningWindow parentView, bool createNew, ToolboxProject project, IPortData portData, List<IPortData> modPorts,
            List<IPortData> rtuPorts, List<ProtocolData> availableProtocols, Rtu rtu, bool readOnly, ICurrentContextService contextService,
            ILegacyEntitiesInterop legacyInterop, ILogger logger, ModuleCollection modules, IAccessControl accessController)
            : this()
        {
            _portData = portData;
            _createNew = createNew;
            _logger = logger;

            _descriptionPanel = new PortDescriptionPanel(project, rtu, portData, modPorts, rtuPorts, createNew, modules)
            {
                Location = new Point(10, 10)
            };
            if (createNew)
            {
                _descriptionPanel.InitialiseAddPortForm();
            }
            else
            {
                _descriptionPanel.InitialiseEditPortForm();
            }
            Text = createNew ? "Add Port" : "Edit Port";

            int top = _descriptionPanel.Bottom + 10;
            Controls.Add(_descriptionPanel);
            Controls.Add(new Label {Text = "Timeout (ms):", Location = new Point(10, top + 4), AutoSize = true});
            _timeoutNumeric = new NumericUpDown {Location = new Point(110, top), Width = 80, Maximum = 600000, Increment = 100};
            UiUtils.SetValue(_timeoutNumeric, portData.Timeout);
            Controls.Add(_timeoutNumeric);
            Controls.Add(new Label {Text = "Retries:", Location = new Point(10, top + 34), AutoSize = true});
            _retriesNumeric = new NumericUpDown {Location = new Point(110, top + 30), Width = 80, Maximum = 100};
            UiUtils.SetValue(_retriesNumeric, portData.Retries);
            Controls.Add(_retriesNumeric);
            _protocolTable = new ProtocolTable {Location = new Point(_descriptionPanel.Right + 10, 10), Size = new Size(260, 300), ReadOnly = readOnly};
            var protocolDescLabel = new Label {Location = new Point(_protocolTable.Left, _protocolTable.Bottom + 6), Size = new Size(260, 70)};
            Controls.Add(_protocolTable);
            Controls.Add(protocolDescLabel);
            // The callers' port data are PortData objects, the class the table reads.
            _protocolTable.Setup((PortData) portData, project, rtu.Id, availableProtocols, protocolDescLabel);

            var okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(protocolDescLabel.Right - 160, top + 64)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(okButton.Right + 6, top + 64)};
            okButton.Enabled = !readOnly;
            okButton.Click += OkButtonClick;
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(protocolDescLabel.Right + 10, okButton.Bottom + 10);
            // The Ethernet dialog sets a smaller size of its own after this; the minimum keeps every
            // control on the form.
            MinimumSize = Size;
            _timeoutNumeric.Enabled = _retriesNumeric.Enabled = !readOnly;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _descriptionPanel?.Activated();
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            if (_createNew)
            {
                ModuleInfo module = _descriptionPanel.SelectedModuleInfo;
                PortInfo port = _descriptionPanel.SelectedPortInfo;
                _portData.ComponentId = module.ComponentID;
                _portData.ComponentType = module.ComponentType;
                _portData.ModuleName = module.ModuleName;
                _portData.SlotNumber = module.SlotNumber;
                _portData.PortType = port.Type;
                _portData.Name = port.Name;
                _portData.Description = port.Desc;
            }
            // Ports are numbered from 1 on the module; the card slot is the number less one.
            if (_descriptionPanel.PortNumber > 0)
            {
                _portData.PortNumber = _descriptionPanel.PortNumber;
                _portData.CardSlotNumber = _descriptionPanel.PortNumber - 1;
            }
            _portData.Timeout = (int) _timeoutNumeric.Value;
            _portData.Retries = (int) _retriesNumeric.Value;
            // Each listed protocol is added or removed by its tick; protocols the table does not list
            // stay selected as they were.
            foreach (DataGridViewRow row in _protocolTable.Rows)
            {
                var protocolType = (RtuProtocolType) row.Cells["ProtocolType"].Value;
                if (Convert.ToBoolean(row.Cells["Use"].Value))
                {
                    _portData.PortConfig.AddSelectedProtocol(protocolType);
                }
                else
                {
                    _portData.PortConfig.SelectedProtocols.Remove((int) protocolType);
                }
            }
            _logger.Debug("Port {0} set: slot {1}, timeout {2}, retries {3}.", _portData.Name, _portData.CardSlotNumber, _portData.Timeout, _portData.Retries);
        }
    }
}
