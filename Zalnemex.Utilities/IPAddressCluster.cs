using System.Net;

namespace Zalnemex.Utilities
{
    /// <summary>
    /// A local IPv4 address with the subnet mask of its network.
    /// </summary>
    public class IPAddressCluster
    {
        public IPAddressCluster(IPAddress address, IPAddress subnetMask)
        {
            Address = address;
            SubnetMask = subnetMask;
        }

        public IPAddress Address { get; private set; }
        public IPAddress SubnetMask { get; private set; }
    }
}
