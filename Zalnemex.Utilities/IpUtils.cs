using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Zalnemex.Utilities
{
    /// <summary>
    /// IPv4 helpers on addresses written as text ("192.168.0.1").
    /// </summary>
    public static class IpUtils
    {
        /// <summary>
        /// True when one of the tries gets an echo reply within the timeout.
        /// </summary>
        public static bool Ping(string ipAddress, int timeoutMilliseconds, int tries)
        {
            using (var ping = new Ping())
            {
                for (int i = 0; i < tries; i++)
                {
                    try
                    {
                        if (ping.Send(ipAddress, timeoutMilliseconds).Status == IPStatus.Success)
                            return true;
                    }
                    catch (PingException)
                    {
                    }
                    catch (SocketException)
                    {
                        // Mono reports an unreachable network this way.
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The address as a number with the first byte highest, e.g. "192.168.0.1" is 0xC0A80001.
        /// </summary>
        public static uint IPAddressToNumber(string ipAddress)
        {
            byte[] bytes = IPAddress.Parse(ipAddress).GetAddressBytes();
            return ((uint) bytes[0] << 24) | ((uint) bytes[1] << 16) | ((uint) bytes[2] << 8) | bytes[3];
        }

        /// <summary>
        /// True when the two addresses share a network under either mask.
        /// </summary>
        public static bool InSameSubnet(string ipAddress1, string mask1, string ipAddress2, string mask2)
        {
            uint ip1 = IPAddressToNumber(ipAddress1);
            uint ip2 = IPAddressToNumber(ipAddress2);
            uint m1 = IPAddressToNumber(mask1);
            uint m2 = IPAddressToNumber(mask2);
            return (ip1 & m1) == (ip2 & m1) || (ip1 & m2) == (ip2 & m2);
        }

        /// <summary>
        /// The IPv4 addresses of this computer's network interfaces that are up, loopback left out.
        /// </summary>
        public static IPAddressCluster[] GetLocalIpAddresses()
        {
            var addresses = new List<IPAddressCluster>();
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (var unicast in nic.GetIPProperties().UnicastAddresses)
                {
                    if (unicast.Address.AddressFamily == AddressFamily.InterNetwork && unicast.IPv4Mask != null)
                        addresses.Add(new IPAddressCluster(unicast.Address, unicast.IPv4Mask));
                }
            }
            return addresses.ToArray();
        }
    }
}
