/*
 * USB port settings: adds one flag for external storage use to the base port config.
 */
#region U2003 - using

using RtuAdmin.App.Framework.ModelLayer;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Ports
{
    public class PortConfigUsb : PortConfig
    {
        public bool UseExternalStorage;

        public PortConfigUsb(ILogger logger) : base(logger)
        {
        }
    }
}
