using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using RtuAdmin.App.Framework.ErrorValidation;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Views
{
    /// <summary>
    /// Dialog for how to reach an RTU: through its primary port, over a serial port, a modem or
    /// TCP/IP, with the RTU's address and the link timing. On OK the port, speed and IP address are
    /// remembered as the previous connection; a TCP/IP address that is not an IPv4 address keeps the
    /// dialog open, with the reason under the address.
    /// </summary>
    public class ConnectionSetupForm : Form
    {
        private static readonly int[] Speeds = {1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200};

        private readonly IConnectionSettings _appConnectionSettings;
        private readonly ISelectByDiscoveryController _selectByDiscovery;
        private readonly ILogger _logger;

        private readonly RadioButton _primaryPortRadioButton = new RadioButton {Text = "RTU's primary port", AutoSize = true};
        private readonly RadioButton _serialRadioButton = new RadioButton {Text = "Serial port", AutoSize = true};
        private readonly RadioButton _modemRadioButton = new RadioButton {Text = "Modem", AutoSize = true};
        private readonly RadioButton _tcpRadioButton = new RadioButton {Text = "TCP/IP", AutoSize = true};
        private readonly ComboBox _comPortComboBox = new ComboBox {DropDownStyle = ComboBoxStyle.DropDown, Width = 120};
        private readonly ComboBox _bpsComboBox = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList, Width = 120};
        private readonly TextBox _ipAddressTextBox = new TextBox {Width = 120};
        private readonly Button _discoverButton = new Button {Text = "Discover...", AutoSize = true};
        private readonly NumericUpDown _systemIdUpDown = NewUpDown(0, 65535);
        private readonly NumericUpDown _netAddressUpDown = NewUpDown(0, 65535);
        private readonly NumericUpDown _viaUpDown = NewUpDown(0, 65535);
        private readonly NumericUpDown _timeoutUpDown = NewUpDown(0, 600000);
        private readonly NumericUpDown _retriesUpDown = NewUpDown(0, 100);
        private readonly NumericUpDown _repeatRateUpDown = NewUpDown(0, 600000);
        private readonly CheckBox _alwaysUseKingfisherCheckBox = new CheckBox {AutoSize = true};
        private readonly Panel _targetRtuPanel = new Panel {AutoSize = true};
        private readonly Label _ipAddressErrorLabel = new Label {AutoSize = true, ForeColor = Color.Red};

        public ConnectionSetupForm(IConnectionSettings appConnectionSettings, IToolboxBranding branding,
                                   ISelectByDiscoveryController selectByDiscovery, ILogger logger)
        {
            _appConnectionSettings = appConnectionSettings;
            _selectByDiscovery = selectByDiscovery;
            _logger = logger;

            Text = "Connection Setup";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _alwaysUseKingfisherCheckBox.Text = string.Format("Always use {0}", branding.BaseProtocol);

            _comPortComboBox.Items.AddRange(SerialPort.GetPortNames());
            foreach (var speed in Speeds)
            {
                _bpsComboBox.Items.Add(speed);
            }

            BuildLayout();

            // The previous connection is offered until the caller sets its own values.
            ComPort = _appConnectionSettings.PreviousRtuComPort;
            Bps = _appConnectionSettings.PreviousRtuComSpeed;
            IpAddress = _appConnectionSettings.PreviousRtuIpAddress;
            ConnectionType = ConnectionSetupType.Serial;

            _primaryPortRadioButton.CheckedChanged += (sender, e) => UpdateEnabledFields();
            _serialRadioButton.CheckedChanged += (sender, e) => UpdateEnabledFields();
            _modemRadioButton.CheckedChanged += (sender, e) => UpdateEnabledFields();
            _tcpRadioButton.CheckedChanged += (sender, e) => UpdateEnabledFields();
            _discoverButton.Click += OnDiscoverClick;
            UpdateEnabledFields();
        }

        public ConnectionSetupType ConnectionType
        {
            get
            {
                if (_tcpRadioButton.Checked)
                {
                    return ConnectionSetupType.Tcp;
                }
                if (_primaryPortRadioButton.Checked)
                {
                    return ConnectionSetupType.PrimaryPort;
                }
                return _modemRadioButton.Checked ? ConnectionSetupType.Modem : ConnectionSetupType.Serial;
            }
            set
            {
                _tcpRadioButton.Checked = value == ConnectionSetupType.Tcp;
                _modemRadioButton.Checked = value == ConnectionSetupType.Modem;
                _primaryPortRadioButton.Checked = value == ConnectionSetupType.PrimaryPort;
                _serialRadioButton.Checked = value != ConnectionSetupType.Tcp && value != ConnectionSetupType.Modem && value != ConnectionSetupType.PrimaryPort;
            }
        }

        public string ComPort
        {
            get { return _comPortComboBox.Text; }
            set { _comPortComboBox.Text = value ?? string.Empty; }
        }

        public int Bps
        {
            get { return _bpsComboBox.SelectedItem == null ? 0 : (int) _bpsComboBox.SelectedItem; }
            set { _bpsComboBox.SelectedItem = Array.IndexOf(Speeds, value) >= 0 ? (object) value : null; }
        }

        public string IpAddress
        {
            get { return _ipAddressTextBox.Text.Trim(); }
            set { _ipAddressTextBox.Text = value ?? string.Empty; }
        }

        public int SystemId
        {
            get { return (int) _systemIdUpDown.Value; }
            set { SetValue(_systemIdUpDown, value); }
        }

        public int NetAddress
        {
            get { return (int) _netAddressUpDown.Value; }
            set { SetValue(_netAddressUpDown, value); }
        }

        public int Via
        {
            get { return (int) _viaUpDown.Value; }
            set { SetValue(_viaUpDown, value); }
        }

        public int Timeout
        {
            get { return (int) _timeoutUpDown.Value; }
            set { SetValue(_timeoutUpDown, value); }
        }

        public int Retries
        {
            get { return (int) _retriesUpDown.Value; }
            set { SetValue(_retriesUpDown, value); }
        }

        public int RepeatRate
        {
            get { return (int) _repeatRateUpDown.Value; }
            set { SetValue(_repeatRateUpDown, value); }
        }

        public bool AlwaysUseKingfisher
        {
            get { return _alwaysUseKingfisherCheckBox.Checked; }
            set { _alwaysUseKingfisherCheckBox.Checked = value; }
        }

        /// <summary>
        /// The modem settings are handed through unchanged.
        /// </summary>
        public ModemSettings ModemSettingsValue { get; set; }

        /// <summary>
        /// Shows or hides the RTU address and routing fields.
        /// </summary>
        public bool VisibleTargetRtuPanel
        {
            get { return _targetRtuPanel.Visible; }
            set { _targetRtuPanel.Visible = value; }
        }

        /// <summary>
        /// Sets up the dialog for a connection to an RTU that is not in the project: TCP/IP to the
        /// given address, without the RTU address fields.
        /// </summary>
        public void SetupNoUseRtu(string previousIpAddress)
        {
            ConnectionType = ConnectionSetupType.Tcp;
            IpAddress = previousIpAddress;
            VisibleTargetRtuPanel = false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            _logger.Info("Connection set up: {0}, port '{1}' at {2}, address '{3}'.", ConnectionType, ComPort, Bps, IpAddress);
            _appConnectionSettings.PreviousRtuComPort = ComPort;
            _appConnectionSettings.PreviousRtuComSpeed = Bps;
            _appConnectionSettings.PreviousRtuIpAddress = IpAddress;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            var validation = new IPAddressValidation("Unable to use this IP address\r\nTry something like '10.231.7.8'");
            bool valid = ConnectionType != ConnectionSetupType.Tcp || validation.IsValid(IpAddress);
            _ipAddressErrorLabel.Text = valid ? "" : validation.FormatErrorMessage(_ipAddressTextBox.Name);
            if (valid)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void OnDiscoverClick(object sender, EventArgs e)
        {
            var connection = _selectByDiscovery.Run(this);
            if (!string.IsNullOrEmpty(connection.IpAddress))
            {
                IpAddress = connection.IpAddress;
            }
            if (!string.IsNullOrEmpty(connection.ComPort))
            {
                ComPort = connection.ComPort;
                Bps = connection.Bps;
            }
        }

        private void UpdateEnabledFields()
        {
            var tcp = _tcpRadioButton.Checked;
            var serial = !tcp && !_primaryPortRadioButton.Checked;
            _comPortComboBox.Enabled = serial;
            _bpsComboBox.Enabled = serial;
            _ipAddressTextBox.Enabled = tcp;
        }

        private void BuildLayout()
        {
            var typePanel = new FlowLayoutPanel {AutoSize = true, FlowDirection = FlowDirection.LeftToRight};
            typePanel.Controls.AddRange(new Control[] {_primaryPortRadioButton, _serialRadioButton, _modemRadioButton, _tcpRadioButton});

            var linkTable = NewTable();
            AddRow(linkTable, "COM port:", _comPortComboBox);
            AddRow(linkTable, "Speed (bps):", _bpsComboBox);
            AddRow(linkTable, "IP address:", _ipAddressTextBox);
            AddRow(linkTable, "", _ipAddressErrorLabel);
            AddRow(linkTable, "", _discoverButton);
            AddRow(linkTable, "System ID:", _systemIdUpDown);
            AddRow(linkTable, "Timeout (ms):", _timeoutUpDown);
            AddRow(linkTable, "Retries:", _retriesUpDown);
            AddRow(linkTable, "Repeat rate (ms):", _repeatRateUpDown);

            var targetTable = NewTable();
            AddRow(targetTable, "RTU address:", _netAddressUpDown);
            AddRow(targetTable, "Via RTU:", _viaUpDown);
            _targetRtuPanel.Controls.Add(targetTable);

            // OK closes the dialog itself once the address passes its check (Mono closes a dialog on
            // a button's DialogResult even when the click handler sets it back to None).
            var okButton = new Button {Text = "OK"};
            okButton.Click += OnOkClick;
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel};
            var buttons = new FlowLayoutPanel {AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill};
            buttons.Controls.AddRange(new Control[] {cancelButton, okButton});
            AcceptButton = okButton;
            CancelButton = cancelButton;

            var main = new FlowLayoutPanel
            {
                AutoSize = true,
                FlowDirection = FlowDirection.TopDown,
                Padding = new Padding(8),
                Location = new Point(0, 0)
            };
            main.Controls.AddRange(new Control[] {typePanel, linkTable, _targetRtuPanel, _alwaysUseKingfisherCheckBox, buttons});
            Controls.Add(main);
        }

        private static TableLayoutPanel NewTable()
        {
            return new TableLayoutPanel {AutoSize = true, ColumnCount = 2};
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            table.Controls.Add(new Label {Text = label, AutoSize = true, Anchor = AnchorStyles.Left});
            table.Controls.Add(control);
        }

        private static NumericUpDown NewUpDown(int minimum, int maximum)
        {
            return new NumericUpDown {Minimum = minimum, Maximum = maximum, Width = 120};
        }

        private static void SetValue(NumericUpDown upDown, int value)
        {
            upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, value));
        }
    }
}
