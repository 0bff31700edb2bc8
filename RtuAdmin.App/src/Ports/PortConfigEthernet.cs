/*
 * Ethernet port settings: adds gateway, IP address and net mask strings to the base port config,
 * with no format checking.
 */
#region U2003 - using

using RtuAdmin.App.Framework.ModelLayer;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Ports
{
    public class PortConfigEthernet : PortConfig, IPortConfigEthernet
    {
        public PortConfigEthernet(ILogger logger) : base(logger)
        {
        }

        public string Gateway { get; set; }

        public string IPAddress { get; set; }

        public string NetMask { get; set; }
    }
}
