using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// The "Mapping" page of a DNP3 slave: synchronising I/O mapped points with ISaGRAF symbols
    /// and suppressing message forwarding.
    /// </summary>
    public class DnpMappingControl : ProtocolParamsControl
    {
        private readonly DnpSlaveProtocolConfig _conf;
        private readonly CheckBox _synchIsaGraf;
        private readonly CheckBox _suppressForwarding;

        public DnpMappingControl(DnpSlaveProtocolConfig conf) : base("Mapping settings")
        {
            _conf = conf;
            Name = "DnpMappingControl";
            Tag = "Mapping";
            _synchIsaGraf = AddCheck("Synchronize hardware I/O mapped DNP3 points with ISaGRAF symbols", conf.SynchISaGRAF);
            _suppressForwarding = AddCheck("Suppress message forwarding", conf.SuppressMessageForwarding);
        }

        public void UpdateConfig()
        {
            _conf.SynchISaGRAF = _synchIsaGraf.Checked;
            _conf.SuppressMessageForwarding = _suppressForwarding.Checked;
        }
    }
}
