/*
 * Finds the NTP server address and target for a processor by scanning its routes for one that has
 * the NTP protocol selected.
 */
using System.Linq;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Routes
{
    public class NtpAddressesFinder : INtpAddressesFinder
    {
        private readonly IRouteList _routeList;

        public NtpAddressesFinder(IRouteList routeList)
        {
            _routeList = routeList;
        }

        public NtpAddresses Find(int processorId)
        {
            // Starts with empty strings, which come back unchanged when no route selects NTP.
            var ntpAddresses = new NtpAddresses{Address = "", Target = ""};
            var routes = _routeList.GetRoutesFor(processorId);
            // There is no early exit, so if several routes select NTP, the last one in list order
            // wins.
            foreach (var route in routes)
            {
                var protocols = route.SelectedProtocols;
                if (protocols.Any(protocol => protocol == (int) RtuProtocolType.NTP))
                {
                    ntpAddresses.Address = route.Address;
                    // Invariant culture keeps the target's text the same whatever the user's
                    // regional settings.
                    ntpAddresses.Target = route.Target.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return ntpAddresses;
        }
    }
}
