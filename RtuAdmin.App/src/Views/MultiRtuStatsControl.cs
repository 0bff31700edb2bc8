using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// The communication statistics of the connected RTU: each press of Refresh asks the RTU and
    /// adds a row with the frames it sent and received, and how many failed.
    /// </summary>
    public class MultiRtuStatsControl : UserControl
    {
        private readonly ListView _list;
        private readonly Button _refreshButton;
        private KfProtocol _protocol;

        public MultiRtuStatsControl()
        {
            _list = new ListView {Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true};
            _list.Columns.Add("Time", 80);
            _list.Columns.Add("RTU", 50);
            _list.Columns.Add("Rx OK", 60);
            _list.Columns.Add("Rx failed", 60);
            _list.Columns.Add("Tx OK", 60);
            _list.Columns.Add("Tx failed", 60);
            _refreshButton = new Button {Text = "&Refresh", Dock = DockStyle.Bottom, Height = 26, Enabled = false};
            _refreshButton.Click += (s, e) => _protocol?.RegRTUStatistics();
            Controls.Add(_list);
            Controls.Add(_refreshButton);
        }

        public void Setup(KfProtocol protocol)
        {
            Cancel();
            _protocol = protocol;
            _protocol.KFReqRTUStatisticsResponse += OnStatistics;
            _refreshButton.Enabled = true;
        }

        /// <summary>
        /// Stops listening to the RTU.
        /// </summary>
        public void Cancel()
        {
            if (_protocol != null)
            {
                _protocol.KFReqRTUStatisticsResponse -= OnStatistics;
                _protocol = null;
            }
            _refreshButton.Enabled = false;
        }

        private void OnStatistics(object sender, KFReqRTUStatisticsEventArgs e)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            BeginInvoke((Action) (() => _list.Items.Insert(0, new ListViewItem(new[]
            {
                DateTime.Now.ToLongTimeString(), e.InitiatingRTU.ToString(), e.RxSucceeded.ToString(), e.RxFailed.ToString(),
                e.TxSucceeded.ToString(), e.TxFailed.ToString()
            }))));
        }
    }
}
