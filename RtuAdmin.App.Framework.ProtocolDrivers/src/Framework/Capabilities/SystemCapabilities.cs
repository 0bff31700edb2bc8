/*
 * Holds capability sets and creates the Rtc set up front, so a new instance never has it null.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    public class SystemCapabilities
    {
        public SystemCapabilities()
        {
            Rtc = new RtcCapabilities();
        }

        public RtcCapabilities Rtc { get; set; }
    }
}
