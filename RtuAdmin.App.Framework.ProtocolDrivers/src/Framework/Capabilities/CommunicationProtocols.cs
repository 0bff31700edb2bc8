/*
 * Holds the protocol numbers an RTU reports as available and its TCP options; both start non-null.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    public class CommunicationProtocols
    {
        public CommunicationProtocols()
        {
            Available = new int[] { };
            Tcp = new TcpCapabilities();
        }
        public int[] Available { get; set; }
        public TcpCapabilities Tcp { get; set; }
    }
}
