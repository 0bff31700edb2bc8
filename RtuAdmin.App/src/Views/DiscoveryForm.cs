using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App
{
    /// <summary>
    /// Tools > Discovery: broadcasts a status request on the local networks and lists each RTU that
    /// answers with its address, RTU number and firmware. The selected RTU's address is
    /// SelectedAddress when the form closes with OK.
    /// </summary>
    public class DiscoveryForm : Form
    {
        private readonly ILogger _logger;
        private readonly IAccessControl _accessControl;
        private readonly IApplicationOperations _operations;
        private readonly Discovery _discovery;
        private readonly ListView _list;
        private readonly Button _searchButton;
        private readonly Button _okButton;

        public DiscoveryForm(ILogger logger, IAccessControl accessControl, IApplicationOperations operations)
        {
            _logger = logger.GetChild("Discovery");
            _accessControl = accessControl;
            _operations = operations;
            _discovery = new Discovery(_logger);
            _discovery.StatusReceivedEvent += OnStatusReceived;
            _discovery.GettingChanged += (s, e) => BeginInvoke((Action) (() => _searchButton.Enabled = !_discovery.IsGetting));

            Text = "Discovery";
            Size = new Size(460, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            _list = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false,
                Dock = DockStyle.Fill
            };
            _list.Columns.Add("Address", 140);
            _list.Columns.Add("RTU", 80);
            _list.Columns.Add("Firmware", 100);
            _list.DoubleClick += (s, e) => { if (SelectedAddress != null) { DialogResult = DialogResult.OK; } };
            _list.SelectedIndexChanged += (s, e) => _okButton.Enabled = SelectedAddress != null;

            _searchButton = new Button {Text = "&Search", Width = 80};
            _searchButton.Click += (s, e) => Search();
            _okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Enabled = false, Width = 80};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80};
            var buttons = new FlowLayoutPanel {Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36};
            buttons.Controls.AddRange(new Control[] {cancelButton, _okButton, _searchButton});

            Controls.Add(_list);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The address of the selected RTU, or null.
        /// </summary>
        public string SelectedAddress => _list.SelectedItems.Count == 0 ? null : _list.SelectedItems[0].Text;

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Search();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _discovery.Close();
            base.OnFormClosed(e);
        }

        private void Search()
        {
            _list.Items.Clear();
            _logger.Info("Searching for RTUs.");
            _discovery.GetStatus(0);
        }

        private void OnStatusReceived(object sender, KFStatusEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            BeginInvoke((Action) (() =>
            {
                string address = e.Address == null ? "" : e.Address.ToString();
                foreach (ListViewItem existing in _list.Items)
                {
                    if (existing.Text == address)
                    {
                        return;
                    }
                }
                _list.Items.Add(new ListViewItem(new[] {address, e.InitiatingRTU.ToString(), (e.FirmwareVersion / 100.0).ToString("0.00")}));
            }));
        }
    }
}
