using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// The page of the standby virtual router: router id, priority, advertisement interval and
    /// the virtual IP address.
    /// </summary>
    public class ProtocolConfigVrrpControl : ProtocolParamsControl
    {
        private readonly VrrpProtocolConfig _conf;
        private readonly NumericUpDown _routerId;
        private readonly NumericUpDown _priority;
        private readonly NumericUpDown _interval;
        private readonly TextBox _address;

        public ProtocolConfigVrrpControl(VrrpProtocolConfig conf) : base("Protocols settings")
        {
            _conf = conf;
            Name = "ProtocolConfigVrrpControl";
            _routerId = AddNumber("Virtual router id:", conf.VirtualRouterId, 1, 255);
            _priority = AddNumber("Priority:", conf.Priority, 1, 254);
            _interval = AddNumber("Advertisement interval (seconds):", conf.Interval, 1, 255);
            _address = AddText("Virtual IP address:", conf.VirtualIpAddress);
        }

        public void UpdateConfig()
        {
            _conf.VirtualRouterId = (uint) _routerId.Value;
            _conf.Priority = (uint) _priority.Value;
            _conf.Interval = (uint) _interval.Value;
            _conf.VirtualIpAddress = _address.Text.Trim();
        }
    }
}
