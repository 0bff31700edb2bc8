using System.Windows.Forms;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// The general page of an IEC 60870-5-101 or -104 slave: the ASDU and master addresses and the
    /// class access flags.
    /// </summary>
    public class ProtocolConfigIecControl : ProtocolParamsControl
    {
        private readonly IecProtocolConfig _conf;
        private readonly NumericUpDown _asduAddress;
        private readonly NumericUpDown _masterAddress;
        private readonly NumericUpDown _flags;

        public ProtocolConfigIecControl(IecProtocolConfig conf, RtuProtocolType protocolType)
            : base(protocolType == RtuProtocolType.Iec101 ? "IEC 60870-5-101 settings" : "IEC 60870-5-104 settings")
        {
            _conf = conf;
            Name = "ProtocolConfigIecControl";
            _asduAddress = AddNumber("Common address of ASDU:", conf.AsduAddress, 0, 65535);
            _masterAddress = AddNumber("Master address:", conf.MasterAddress, 0, 65535);
            _flags = AddNumber("Class access flags:", conf.Flags, 0, 255);
        }

        public void UpdateConfig()
        {
            _conf.AsduAddress = (int) _asduAddress.Value;
            _conf.MasterAddress = (int) _masterAddress.Value;
            _conf.Flags = (int) _flags.Value;
        }
    }
}
