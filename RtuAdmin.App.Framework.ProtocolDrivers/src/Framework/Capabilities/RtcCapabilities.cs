/*
 * Records whether the real-time clock reports GPS support; false by default.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    public class RtcCapabilities
    {
        public bool Gps { get; set; }
    }
}
