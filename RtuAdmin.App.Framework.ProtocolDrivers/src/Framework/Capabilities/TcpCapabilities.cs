/*
 * Holds TCP capability flags; MultiGateway is false until set.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    public class TcpCapabilities
    {
        public TcpCapabilities()
        {
        }

        public bool MultiGateway { get; set; }
    }
}
