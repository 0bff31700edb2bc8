using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.RtuTimeZone;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;
using RtuAdmin.PortPassThrus.ViewModels;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App
{
    /// <summary>
    /// The RTU's properties: name, number, description, contact, map position and the number of
    /// events kept. A new RTU gets its type, name, number and description here. An existing RTU
    /// also has its time zone, its protocols (added and set up on their own dialogs, stored on OK)
    /// and its port pass-thrus (the WPF list of 023, hosted on its own tab and built when that tab
    /// is first shown). Without the permission to edit RTU properties the dialog is read-only.
    /// </summary>
    public class RtuConfigDialog : BasePropertyDialog
    {
        private readonly Rtu _rtu;
        private readonly ToolboxProject _project;
        private readonly bool _createNew;
        private readonly ILogger _logger;
        private readonly TextBox _nameTextBox;
        private readonly NumericUpDown _numberNumeric;
        private readonly TextBox _descriptionTextBox;
        private readonly TextBox _contactTextBox;
        private readonly NumericUpDown _latitudeNumeric;
        private readonly NumericUpDown _longitudeNumeric;
        private readonly NumericUpDown _eventsNumeric;
        private readonly ComboBox _typeCombo;
        private readonly Label _errorLabel;
        private readonly TimeZoneSelectorBrain _timeZoneSelector;
        private readonly ListBox _protocolList;
        private bool _protocolsChanged;
        private Action _closePortPassThrus;

        /// <summary>
        /// The DNP archive settings accepted on a protocol's settings dialog: handed to the next
        /// one opened and stored with the protocols on OK.
        /// </summary>
        public DnpArchivingParams DnpArchParams;

        public RtuConfigDialog(Rtu rtu, ToolboxProject project, bool createNew, PortConfigDialogFactory portConfigDialogFactory,
            ICurrentContextService contextService, LegacyEntitiesInterop legacyInterop, ISubscriptionService subscriptionService,
            ModuleCollection modules, IAccessControl accessController, IRtuLoader rtuLoader, IOwningWindow parentView,
            INavigationController navigationController, ILogger logger)
            : base(accessController)
        {
            _rtu = rtu;
            _project = project;
            _createNew = createNew;
            _logger = logger.GetChild("RtuProperties");
            Text = createNew ? "New RTU" : "RTU Properties - " + rtu.Name;

            var page = new TabPage("General") {UseVisualStyleBackColor = true};
            tabControl.TabPages.Add(page);
            int y = 12;
            _typeCombo = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList, Width = 220};
            _typeCombo.Items.Add(new TypeItem(RtuTypes.Cp30, ToolboxApplication.Brand.Cp30));
            _typeCombo.Items.Add(new TypeItem(RtuTypes.G30SA, ToolboxApplication.Brand.G30));
            _typeCombo.SelectedItem = _typeCombo.Items.Cast<TypeItem>().FirstOrDefault(x => x.Type == rtu.RtuType) ?? _typeCombo.Items[0];
            _typeCombo.Enabled = createNew;
            AddRow(page, "Type:", _typeCombo, ref y);
            _nameTextBox = new TextBox {Width = 220, MaxLength = 64, Text = rtu.Name};
            AddRow(page, "Name:", _nameTextBox, ref y);
            _numberNumeric = new NumericUpDown {Width = 90, Minimum = 1, Maximum = 65534};
            UiUtils.SetValue(_numberNumeric, rtu.Number ?? 1);
            AddRow(page, "Number:", _numberNumeric, ref y);
            _descriptionTextBox = new TextBox {Width = 220, Text = rtu.Description};
            AddRow(page, "Description:", _descriptionTextBox, ref y);
            _contactTextBox = new TextBox {Width = 220, Text = rtu.Contact};
            _latitudeNumeric = new NumericUpDown {Width = 110, Minimum = -90, Maximum = 90, DecimalPlaces = 5, Increment = 0.001m};
            UiUtils.SetValue(_latitudeNumeric, (decimal) rtu.Latitude);
            _longitudeNumeric = new NumericUpDown {Width = 110, Minimum = -180, Maximum = 180, DecimalPlaces = 5, Increment = 0.001m};
            UiUtils.SetValue(_longitudeNumeric, (decimal) rtu.Longitude);
            _eventsNumeric = new NumericUpDown {Width = 110, Minimum = 0, Maximum = 1000000};
            UiUtils.SetValue(_eventsNumeric, rtu.EventsMaximum);
            // These are parameters of the RTU's row, which a new RTU gets only after the dialog.
            if (!createNew)
            {
                AddRow(page, "Contact:", _contactTextBox, ref y);
                AddRow(page, "Latitude:", _latitudeNumeric, ref y);
                AddRow(page, "Longitude:", _longitudeNumeric, ref y);
                AddRow(page, "Events kept:", _eventsNumeric, ref y);
                var timeZoneCombo = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList, Width = 260};
                _timeZoneSelector = new TimeZoneSelectorBrain(timeZoneCombo, rtu);
                _timeZoneSelector.Load();
                _timeZoneSelector.SelectStored();
                AddRow(page, "Time zone:", timeZoneCombo, ref y);
            }
            _errorLabel = new Label {Location = new Point(10, y + 4), AutoSize = true, ForeColor = Color.Red};
            page.Controls.Add(_errorLabel);

            if (!createNew)
            {
                var protocolsPage = new TabPage("Protocols") {UseVisualStyleBackColor = true};
                tabControl.TabPages.Add(protocolsPage);
                _protocolList = new ListBox {Location = new Point(10, 10), Size = new Size(366, 320), FormattingEnabled = true};
                _protocolList.Format += (s, e) => e.Value = ((ProtocolData) e.ListItem).ProtocolName;
                foreach (DataRow row in project.Database.TblProtocol.Select("RTUID = " + rtu.Id + " AND ProcessorId = " + rtu.ProcessorId))
                {
                    var type = (RtuProtocolType) row["ProtocolType"];
                    var id = Convert.ToInt32(row["ProtocolId"]);
                    _protocolList.Items.Add(MakeProtocolData(type, id, project.Protocols.GetProtocolConfig(id, type, rtu)));
                }
                var addButton = new Button {Text = "Add...", Location = new Point(220, 340)};
                addButton.Click += (s, e) => AddProtocols(accessController);
                var settingsButton = new Button {Text = "Settings...", Location = new Point(301, 340)};
                settingsButton.Click += (s, e) => EditProtocolSettings(accessController);
                protocolsPage.Controls.AddRange(new Control[] {_protocolList, addButton, settingsButton});

                var passThrusPage = new TabPage("Port Pass-Thrus") {UseVisualStyleBackColor = true};
                tabControl.TabPages.Add(passThrusPage);
                tabControl.Selected += (s, e) =>
                {
                    if (e.TabPage == passThrusPage && _closePortPassThrus == null)
                    {
                        ShowPortPassThrus(passThrusPage, contextService, subscriptionService, parentView, navigationController);
                    }
                };
                FormClosed += (s, e) => _closePortPassThrus?.Invoke();
            }

            ReadOnlyMode = !accessController.HasPermission(PermissionID.EditRtuProperties);
            if (ReadOnlyMode)
            {
                Text += " (Read Only)";
            }
            okButton.Click += OkButtonClick;
        }

        protected override Button OkButton => okButton;

        private void ShowPortPassThrus(TabPage page, ICurrentContextService contextService, ISubscriptionService subscriptionService,
            IOwningWindow parentView, INavigationController navigationController)
        {
            var viewModel = new PortPassThruListViewModel(contextService, _project.Repositories, _logger, subscriptionService,
                parentView, navigationController, Handle);
            _closePortPassThrus = viewModel.Close;
            page.Controls.Add(new ElementHost {Dock = DockStyle.Fill, Child = viewModel.View, Enabled = !ReadOnlyMode});
            // The list and its commands take the selected RTU from a selection event: the current
            // selection is announced again.
            contextService.Refresh();
        }

        private ProtocolData MakeProtocolData(RtuProtocolType type, int id, ProtocolConfig config)
        {
            DataRow classRow = _project.ProtocolClass.GetProtRow(type);
            return new ProtocolData
            {
                ProtocolType = type, ProtocolId = id, ProtConfig = config,
                ProtocolName = classRow != null ? Convert.ToString(classRow["Name"]) : type.ToString(),
                ProtocolDesc = classRow != null ? Convert.ToString(classRow["Description"]) : ""
            };
        }

        /// <summary>
        /// Protocols chosen on the add dialog join the list unsaved (id -10000) with default settings.
        /// </summary>
        private void AddProtocols(IAccessControl accessController)
        {
            var installed = new ArrayList(_protocolList.Items.Cast<ProtocolData>().Select(x => x.ProtocolType).ToArray());
            using (var dialog = new ProtocolConfigDialog(installed, _rtu, accessController))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // With no row selected the dialog returns the single type -1.
                foreach (var type in dialog.SelectedProtocols.Where(x => (int) x >= 0))
                {
                    _protocolList.Items.Add(MakeProtocolData(type, -10000, _project.Protocols.GetDefaultProtocolConfig(_rtu, _rtu.ProcessorId, type)));
                    _protocolsChanged = true;
                }
            }
        }

        private void EditProtocolSettings(IAccessControl accessController)
        {
            var protocol = (ProtocolData) _protocolList.SelectedItem;
            if (protocol == null)
            {
                return;
            }
            using (var dialog = new ProtocolSettingsDialog(_rtu, protocol, _rtu.IsaGraf.FindIsaDataSet(_rtu.ProcessorId), accessController, _logger))
            {
                dialog.DnpArchParams = DnpArchParams;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _protocolsChanged = true;
                    DnpArchParams = dialog.DnpArchParams;
                }
            }
        }

        /// <summary>
        /// On/off and days go to the RTU's parameters of the processor, each analog input's
        /// choices to the DNP parameters of its symbol (DNPAI0, DNPAI1...), where protocols.txt
        /// reads them.
        /// </summary>
        private void StoreDnpArchParams()
        {
            _rtu.SetIntParam("dnpHourArchive", DnpArchParams.Hourly.On ? 1 : 0, _rtu.ProcessorId);
            _rtu.SetIntParam("dnpDayArchive", DnpArchParams.Daily.On ? 1 : 0, _rtu.ProcessorId);
            _rtu.SetIntParam("dnpHourlyDays", DnpArchParams.Hourly.Days, _rtu.ProcessorId);
            _rtu.SetIntParam("dnpDailyDays", DnpArchParams.Daily.Days, _rtu.ProcessorId);
            var isaDataSet = _rtu.IsaGraf.FindIsaDataSet(_rtu.ProcessorId);
            for (int i = 0; i < DnpArchParams.Hourly.Names.Length; i++)
            {
                var isgSym = isaDataSet.Symbols.Get(DnpArchParams.Hourly.Names[i], 1, isaDataSet.RefResource);
                if (isgSym == null)
                {
                    continue;
                }
                var dnpParams = new ToolboxSymbol(_rtu, isgSym.IsaDataSet, isgSym.Row, _logger).DnpParams;
                dnpParams.HourlyArchiving = DnpArchParams.Hourly.ActiveItems[i];
                dnpParams.DailyArchiving = DnpArchParams.Daily.ActiveItems[i];
                dnpParams.HourlyCalcOption = DnpArchParams.Hourly.CalcOptionItems[i];
                dnpParams.DailyCalcOption = DnpArchParams.Daily.CalcOptionItems[i];
                dnpParams.Save();
            }
        }

        private static void AddRow(TabPage page, string label, Control control, ref int y)
        {
            page.Controls.Add(new Label {Text = label, Location = new Point(10, y + 3), AutoSize = true});
            control.Location = new Point(110, y);
            page.Controls.Add(control);
            y += 30;
        }

        /// <summary>
        /// Keeps the dialog open while the name is empty or used by another RTU of the project.
        /// </summary>
        private void OkButtonClick(object sender, EventArgs e)
        {
            if (ReadOnlyMode)
            {
                return;
            }
            string name = _nameTextBox.Text.Trim();
            if (name.Length == 0 || (!name.Equals(_rtu.Name, StringComparison.OrdinalIgnoreCase) &&
                                     _project.GetUsedRtuNames(_rtu).Contains(name, StringComparer.OrdinalIgnoreCase)))
            {
                _errorLabel.Text = name.Length == 0 ? "A name is required." : "\"" + name + "\" already exists.";
                return;
            }
            if (_createNew)
            {
                _rtu.RtuType = ((TypeItem) _typeCombo.SelectedItem).Type;
            }
            _rtu.Name = name;
            _rtu.Number = (int) _numberNumeric.Value;
            _rtu.Description = _descriptionTextBox.Text;
            if (!_createNew)
            {
                _rtu.Contact = _contactTextBox.Text;
                _rtu.Latitude = (double) _latitudeNumeric.Value;
                _rtu.Longitude = (double) _longitudeNumeric.Value;
                _rtu.EventsMaximum = (int) _eventsNumeric.Value;
                _timeZoneSelector.StoreSelected();
                if (_protocolsChanged)
                {
                    _project.Protocols.UpdateDeviceProtocols(_rtu, _protocolList.Items.Cast<ProtocolData>().ToList());
                }
                if (DnpArchParams != null)
                {
                    StoreDnpArchParams();
                }
            }
            _logger.Info("RTU '{0}' properties changed.", name);
            DialogResult = DialogResult.OK;
        }

        private sealed class TypeItem
        {
            public TypeItem(RtuTypes type, string text)
            {
                Type = type;
                Text = text;
            }

            public RtuTypes Type { get; }

            public string Text { get; }

            public override string ToString()
            {
                return Text;
            }
        }
    }
}
