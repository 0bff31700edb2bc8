using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// The settings page of a DNP3 master: fragment and frame sizes, link confirmation, retries
    /// and the ISaGRAF synchronisation of mapped points.
    /// </summary>
    public class DnpMasterLinkControl : ProtocolParamsControl
    {
        private readonly DnpMasterProtocolConfig _conf;
        private readonly NumericUpDown _maxRxFragment;
        private readonly NumericUpDown _maxTxFragment;
        private readonly NumericUpDown _maxRxFrameSize;
        private readonly NumericUpDown _maxTxFrameSize;
        private readonly ComboBox _confirmMode;
        private readonly NumericUpDown _confirmTimeout;
        private readonly NumericUpDown _maxRetries;
        private readonly CheckBox _synchIsaGraf;

        public DnpMasterLinkControl(DnpMasterProtocolConfig conf) : base("Protocols settings")
        {
            _conf = conf;
            Name = "DnpMasterLinkControl";
            _maxRxFragment = AddNumber("Maximum receive fragment (bytes):", conf.MaxRxFragment, 1, 65535);
            _maxTxFragment = AddNumber("Maximum transmit fragment (bytes):", conf.MaxTxFragment, 1, 65535);
            _maxRxFrameSize = AddNumber("Maximum receive frame size (bytes):", conf.MaxRxFrameSize, 1, 292);
            _maxTxFrameSize = AddNumber("Maximum transmit frame size (bytes):", conf.MaxTxFrameSize, 1, 292);
            _confirmMode = AddChoice("Link layer confirmations:", DnpSlaveLinkControl.ConfirmModes, conf.LinkConfigConfirmMode);
            _confirmTimeout = AddNumber("Link confirmation timeout (ms):", conf.LinkConfirmTimeout, 0, 999999);
            _maxRetries = AddNumber("Maximum retries:", conf.MaxRetries, 0, 255);
            _synchIsaGraf = AddCheck("Synchronize hardware I/O mapped DNP3 points with ISaGRAF symbols", conf.SynchISaGRAF);
        }

        public void UpdateConfig()
        {
            _conf.MaxRxFragment = (int) _maxRxFragment.Value;
            _conf.MaxTxFragment = (int) _maxTxFragment.Value;
            _conf.MaxRxFrameSize = (int) _maxRxFrameSize.Value;
            _conf.MaxTxFrameSize = (int) _maxTxFrameSize.Value;
            _conf.LinkConfigConfirmMode = _confirmMode.SelectedIndex;
            _conf.LinkConfirmTimeout = (int) _confirmTimeout.Value;
            _conf.MaxRetries = (int) _maxRetries.Value;
            _conf.SynchISaGRAF = _synchIsaGraf.Checked;
        }
    }
}
