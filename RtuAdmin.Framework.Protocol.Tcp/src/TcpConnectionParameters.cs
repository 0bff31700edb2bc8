/*
 * Holds the address and port of a TCP endpoint, set once in the constructor. ToString gives the
 * address, the word "port" and the number, for log messages; a null address makes it throw.
 */
using System.Net;

namespace RtuAdmin.Framework.Protocol.Tcp
{
    public class TcpConnectionParameters
    {
        public TcpConnectionParameters(IPAddress ipAddress, int portNumber)
        {
            IpAddress = ipAddress;
            PortNumber = portNumber;
        }

        public IPAddress IpAddress { get; private set; }

        public int PortNumber { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} port {1}", IpAddress.ToString(), PortNumber);
        }
    }
}
