using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// The "Link" page of a DNP3 slave: fragment and frame sizes, link confirmation and retries,
    /// and multi-fragment responses.
    /// </summary>
    public class DnpSlaveLinkControl : ProtocolParamsControl
    {
        /// <summary>
        /// The link confirmation modes in the order of their stored numbers.
        /// </summary>
        public static readonly string[] ConfirmModes = {"Never", "Sometimes", "Always"};

        private readonly DnpSlaveProtocolConfig _conf;
        private readonly NumericUpDown _maxRxFragment;
        private readonly NumericUpDown _maxTxFragment;
        private readonly NumericUpDown _maxRxFrameSize;
        private readonly NumericUpDown _maxTxFrameSize;
        private readonly ComboBox _confirmMode;
        private readonly NumericUpDown _confirmTimeout;
        private readonly NumericUpDown _maxRetries;
        private readonly CheckBox _permitMultiFrag;
        private readonly CheckBox _requireMultiFragConfirm;

        public DnpSlaveLinkControl(DnpSlaveProtocolConfig conf) : base("Link settings")
        {
            _conf = conf;
            Name = "DnpSlaveLinkControl";
            Tag = "Link";
            _maxRxFragment = AddNumber("Maximum receive fragment (bytes):", conf.MaxRxFragment, 1, 65535);
            _maxTxFragment = AddNumber("Maximum transmit fragment (bytes):", conf.MaxTxFragment, 1, 65535);
            _maxRxFrameSize = AddNumber("Maximum receive frame size (bytes):", conf.MaxRxFrameSize, 1, 292);
            _maxTxFrameSize = AddNumber("Maximum transmit frame size (bytes):", conf.MaxTxFrameSize, 1, 292);
            _confirmMode = AddChoice("Link layer confirmations:", ConfirmModes, conf.LinkConfigConfirmMode);
            _confirmTimeout = AddNumber("Link confirmation timeout (ms):", conf.LinkConfirmTimeout, 0, 999999);
            _maxRetries = AddNumber("Maximum retries:", conf.MaxRetries, 0, 255);
            _permitMultiFrag = AddCheck("Permit multi-fragment responses", conf.PermitMultiFrag);
            _requireMultiFragConfirm = AddCheck("Require confirmation of non-final fragments", conf.RequireMultiFragConfirm);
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
            _conf.PermitMultiFrag = _permitMultiFrag.Checked;
            _conf.RequireMultiFragConfirm = _requireMultiFragConfirm.Checked;
        }
    }
}
