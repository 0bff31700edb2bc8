/*
 * Holds editable route settings with starting values, copies them from a Route, and keeps the
 * selected protocols as a comma-separated string of protocol numbers. Protocols reparses
 * ProtocolStr through Route.GetProtocols on every read. Because of that, selecting or deselecting
 * a protocol rebuilds the string in ascending order instead of keeping a separate list.
 */
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Routes
{
    public class RouteParams
    {
        public string Address = "";
        public int Cost = 100;
        public bool DnpAuthenticationEnabled;
        public string DnpAuthenticationKey = "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";
        public int DnpAuthenticationKeyTimeout = 30;
        public int DnpAuthenticationResponseTimeout = 2;
        public string Port = "";
        public int ProcessorId;
        public string ProtocolStr = "";
        public int RTUID = 1;
        public int Retries = 2;
        public int RouteType = 65;
        public int System = 174;
        public int Target = 2;
        public int Timeout = 5000;

        public int[] Protocols
        {
            // Computed on each access, so the selection check and the add and remove helpers each
            // parse the string afresh.
            get { return Route.GetProtocols(ProtocolStr); }
        }

        public void Fill(Route route)
        {
            // A null route leaves every field as it was, starting values included.
            if (route != null)
            {
                RTUID = route.RtuId;
                Target = route.Target;
                System = route.System;
                RouteType = route.RouteType;
                // Null is carried over as null rather than replaced, so a route with no port
                // leaves Port null, not empty; the same holds for the other string fields.
                Port = route.Port == null ? null : (string)route.Port.Clone();
                Retries = route.Retries;
                Timeout = route.Timeout;
                ProtocolStr = route.ProtocolStr == null ? null : (string)route.ProtocolStr.Clone();
                Address = route.Address == null ? null : (string)route.Address.Clone();
                Cost = route.Cost;
                ProcessorId = route.ProcessorId;
                DnpAuthenticationEnabled = route.DnpAuthenticationEnabled;
                DnpAuthenticationKey = route.DnpAuthenticationKey == null ? null : (string) route.DnpAuthenticationKey.Clone();
                DnpAuthenticationKeyTimeout = route.DnpAuthenticationKeyTimeout;
                DnpAuthenticationResponseTimeout = route.DnpAuthenticationResponseTimeout;
            }
        }


        /// <summary>
        /// Membership is checked first, so selecting an already selected protocol or deselecting an
        /// absent one leaves ProtocolStr exactly as it was.
        /// </summary>
        public void SetProtocolSelectionState(RtuProtocolType protocolType, bool selected)
        {
            if (selected)
            {
                if (!Protocols.Any(x => x == (int)protocolType))
                {
                    AddProtocol(protocolType);
                }
            }
            else
            {
                if (Protocols.Any(x => x == (int) protocolType))
                {
                    RemoveProtocol(protocolType);
                }
            }
        }

        private void RemoveProtocol(RtuProtocolType protocolType)
        {
            var selectedProtocols = new List<int>(Protocols);
            // Drops every occurrence of the protocol's number and rejoins the rest in ascending
            // order; for example, protocols 5, 2 and 9 minus 2 give "5,9".
            ProtocolStr = string.Join(",", selectedProtocols.Where(x => x != (int) protocolType).OrderBy(x => x).Select(x => x.ToString()));
        }

        private void AddProtocol(RtuProtocolType protocolType)
        {
            var selectedProtocols = new List<int>(Protocols){(int)protocolType};
            // Appends the number and then sorts, so adding 3 to protocols 7 and 1 yields "1,3,7".
            ProtocolStr = string.Join(",", selectedProtocols.OrderBy(x => x).Select(x => x.ToString()));
        }
    }
}
