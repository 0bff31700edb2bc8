using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ErrorValidation;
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
    /// its timeout and retries, the protocols it uses, and the settings its PortConfig carries
    /// (Ethernet addresses; serial line, modem or radio; USB storage). OK writes the choices into the
    /// port data, which PortCollection.SetPortSettings stores with the module.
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
        private readonly ErrorProvider _errorProvider = new ErrorProvider();
        private TextBox _ipAddressBox;
        private TextBox _netMaskBox;
        private TextBox _gatewayBox;
        private ComboBox _baudRateCombo;
        private ComboBox _dataBitsCombo;
        private ComboBox _parityCombo;
        private ComboBox _stopBitsCombo;
        private ModemConfigControl _modemControl;
        private RadioConfigControl _radioControl;
        private CheckBox _externalStorageCheck;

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

            // OK closes the dialog itself once the settings pass their checks (Mono closes a dialog
            // on a button's DialogResult even when the click handler sets it back to None).
            var okButton = new Button {Text = "OK", Location = new Point(protocolDescLabel.Right - 160, top + 64)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(okButton.Right + 6, top + 64)};
            okButton.Enabled = !readOnly;
            Control settings = AddSettingsControls(new Point(_protocolTable.Right + 10, 10), readOnly);
            okButton.Click += OkButtonClick;
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(Math.Max(protocolDescLabel.Right, settings.Right) + 10, Math.Max(okButton.Bottom, settings.Bottom) + 10);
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

        /// <summary>
        /// A column with the editors of the settings the port's config type carries; a new port's
        /// plain PortConfig has none (its defaults are set once its type is chosen).
        /// </summary>
        private Control AddSettingsControls(Point location, bool readOnly)
        {
            var column = new FlowLayoutPanel {Location = location, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Enabled = !readOnly};
            Controls.Add(column);
            var ethernet = _portData.PortConfig as PortConfigEthernet;
            if (ethernet != null)
            {
                var group = new GroupBox {Text = "Ethernet Settings", Size = new Size(250, 115)};
                _ipAddressBox = AddRow(group, 0, "IP address:", new TextBox {Text = ethernet.IPAddress});
                _netMaskBox = AddRow(group, 1, "Net mask:", new TextBox {Text = ethernet.NetMask});
                _gatewayBox = AddRow(group, 2, "Gateway:", new TextBox {Text = ethernet.Gateway});
                column.Controls.Add(group);
            }
            var serial = _portData.PortConfig as PortConfigSerial;
            if (serial != null)
            {
                // Line2 and HART ports are read back at 1200 8N1 whatever is stored, so their line
                // is shown but not edited.
                var group = new GroupBox {Text = "Serial Settings", Size = new Size(250, 145),
                    Enabled = _portData.Category != PortCategory.Line2 && _portData.Category != PortCategory.Hart};
                _baudRateCombo = AddRow(group, 0, "Baud rate:", NewCombo(serial.BaudRate, "300", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200"));
                _dataBitsCombo = AddRow(group, 1, "Data bits:", NewCombo(serial.DataBits, "7", "8"));
                _parityCombo = AddRow(group, 2, "Parity:", NewCombo(serial.Parity, "N", "E", "O"));
                _stopBitsCombo = AddRow(group, 3, "Stop bits:", NewCombo(serial.StopBits, "1", "2"));
                column.Controls.Add(group);
                var radio = serial as PortConfigRadio;
                if (radio != null)
                {
                    _radioControl = new RadioConfigControl {PortType = _portData.PortType, VendorId = radio.VendorId, DestinationAddress = radio.DestinationAdd,
                        HoppingPattern = radio.HoppingPattern, PointMode = radio.GetPointMode()};
                    column.Controls.Add(_radioControl);
                }
                else
                {
                    _modemControl = new ModemConfigControl {HasModem = serial.HasModem, InitString = serial.InitString, DialTimeout = serial.DialTimeout,
                        OnlineInactivity = serial.OnlineInactivity, HangupAfter = serial.HangupAfter};
                    if (serial is PortConfigModem)
                    {
                        _modemControl.MakeFixedModemPort();
                    }
                    column.Controls.Add(_modemControl);
                }
            }
            var usb = _portData.PortConfig as PortConfigUsb;
            if (usb != null)
            {
                _externalStorageCheck = new CheckBox {Text = "Use external storage", Checked = usb.UseExternalStorage, AutoSize = true};
                column.Controls.Add(_externalStorageCheck);
            }
            return column;
        }

        private static T AddRow<T>(Control group, int row, string label, T editor) where T : Control
        {
            group.Controls.Add(new Label {Text = label, Location = new Point(10, 24 + row * 30), AutoSize = true});
            editor.Location = new Point(100, 20 + row * 30);
            editor.Width = 130;
            group.Controls.Add(editor);
            return editor;
        }

        /// <summary>
        /// A drop-down of the usual values that also lists and selects the stored one.
        /// </summary>
        private static ComboBox NewCombo(string value, params string[] values)
        {
            var combo = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList};
            combo.Items.AddRange(values);
            if (value != null && !combo.Items.Contains(value))
            {
                combo.Items.Add(value);
            }
            combo.SelectedItem = value;
            return combo;
        }

        /// <summary>
        /// Each Ethernet address must be an IPv4 address: a wrong one is marked and keeps the dialog
        /// open (the subnet checks of other ports would fail on it).
        /// </summary>
        private bool AddressesValid()
        {
            var valid = true;
            if (_ipAddressBox != null)
            {
                var validation = new IPAddressValidation("Unable to use this address\r\nTry something like '10.231.7.8'");
                foreach (TextBox box in new[] {_ipAddressBox, _netMaskBox, _gatewayBox})
                {
                    bool boxValid = validation.IsValid(box.Text.Trim());
                    _errorProvider.SetError(box, boxValid ? "" : validation.FormatErrorMessage(box.Name));
                    valid &= boxValid;
                }
            }
            return valid;
        }

        private void StoreSettings()
        {
            if (_ipAddressBox != null)
            {
                var ethernet = (PortConfigEthernet) _portData.PortConfig;
                ethernet.IPAddress = _ipAddressBox.Text.Trim();
                ethernet.NetMask = _netMaskBox.Text.Trim();
                ethernet.Gateway = _gatewayBox.Text.Trim();
            }
            if (_baudRateCombo != null)
            {
                var serial = (PortConfigSerial) _portData.PortConfig;
                serial.BaudRate = _baudRateCombo.Text;
                serial.DataBits = _dataBitsCombo.Text;
                serial.Parity = _parityCombo.Text;
                serial.StopBits = _stopBitsCombo.Text;
            }
            if (_modemControl != null)
            {
                var serial = (PortConfigSerial) _portData.PortConfig;
                serial.HasModem = _modemControl.HasModem;
                serial.InitString = _modemControl.InitString;
                serial.DialTimeout = _modemControl.DialTimeout;
                serial.OnlineInactivity = _modemControl.OnlineInactivity;
                serial.HangupAfter = _modemControl.HangupAfter;
            }
            if (_radioControl != null)
            {
                var radio = (PortConfigRadio) _portData.PortConfig;
                radio.VendorId = _radioControl.VendorId;
                radio.DestinationAdd = _radioControl.DestinationAddress;
                radio.HoppingPattern = _radioControl.HoppingPattern;
                radio.PointMode = _radioControl.PointMode;
                // The mode is kept in the init string; a radio type with no known string ("???")
                // keeps the one it has.
                string initString = _radioControl.InitString;
                if (initString != "???")
                {
                    radio.InitString = initString;
                }
            }
            if (_externalStorageCheck != null)
            {
                ((PortConfigUsb) _portData.PortConfig).UseExternalStorage = _externalStorageCheck.Checked;
            }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            if (!AddressesValid())
            {
                return;
            }
            StoreSettings();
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
            DialogResult = DialogResult.OK;
        }
    }
}
