/*
 * A serial port config that marks itself as having a modem when constructed.
 */
#region U2003 - using

using RtuAdmin.App.Framework.ModelLayer;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Ports
{
    public class PortConfigModem : PortConfigSerial
    {
        public PortConfigModem(ILogger logger) : base(logger)
        {
            HasModem = true;
        }
    }
}
