/*
 * Holds a display name, a value name and a map from protocol type to a flag. Protocols stays null
 * until it is assigned, and ToString shows the display name.
 */
#region

using System.Collections.Generic;
using RtuAdmin.App.Framework.ModelLayer;

#endregion

namespace RtuAdmin.App.Ports
{
    public class PortProtocolInfo
    {
        public string DisplayName;
        public Dictionary<RtuProtocolType, bool> Protocols;
        public string ValueName;

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
