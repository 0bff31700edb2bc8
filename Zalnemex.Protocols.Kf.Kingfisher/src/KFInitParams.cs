/*
 * Plain settings holder for opening a Kingfisher link: serial or IP addressing, RTU routing
 * identifiers, timing and retry values and optional modem settings, all public fields with no
 * validation.
 */
using Zalnemex.Utilities;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    public class KFInitParams
    {
        public int Bps;
        public string ComPort;
        public ConnectionSetupType ConnType;
        public int InitRTU;
        public string IpAddress;
        public int RepeatRate;
        public int Retries;
        public int SystemID;
        public int TargetRTU;
        public int Timeout;
        public int ViaRTU;
        public bool AlwaysUseKingfisher = false;
        public ModemSettings Modem = null;
        public bool ModemEnabled = false;

        //IP bearer extra params
        public string SubnetMask = null;
    }
}
