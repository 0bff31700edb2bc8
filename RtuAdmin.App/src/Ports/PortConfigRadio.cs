/*
 * Radio port settings built on the serial settings. Static lookups map a radio port type to a baud
 * rate string, and a port type plus point mode to a modem init string. GetPointMode works the
 * other way: it reads the instance's InitString and derives and stores the point mode.
 */
#region U2003 - using

using RtuAdmin.App.Framework.ModelLayer;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Ports
{
    public class PortConfigRadio : PortConfigSerial
    {
        /// <summary>
        /// Index 0 corresponds to POINTTOPOINT and index 1 to POINTTOMULTIPOINT, which is how
        /// GetInitString indexes these arrays.
        /// </summary>
        private static readonly string[] AusUsStrs = {"ATAT2,BT0,CF2,PL4,BR0,MD5,AM,MT0", "ATAT2,BT0,CF2,PL4,BR0,MD5,MT2"};
        private static readonly string[] InterStrs = {"ATAT2,BT0,RR10,MD3,AM", "ATAT2,BT0,RR10,MD3,AM"};

        public static int POINTTOMULTIPOINT = 1;
        public static int POINTTOPOINT = 0;
        public int DestinationAdd;
        public int HoppingPattern;
        public int PointMode;
        public int VendorId = (int)RadioPortVendorType.Pacom;

        public PortConfigRadio(ILogger logger) : base(logger)
        {
        }

        public static string GetBaud(RTUPortType portType)
        {
            // Port types other than the three radio types listed below return this default
            // unchanged.
            var baud = "123";

            switch (portType)
            {
                case RTUPortType.ASmallRadio:
                case RTUPortType.USmallRadio:
                    baud = "9600";
                    break;

                case RTUPortType.IntermediateRadio:
                    baud = "19200";
                    break;
            }

            return baud;
        }

        public static string GetInitString(RTUPortType portType, int pointMode)
        {
            var initStr = "???";

            // Any mode outside 0..1 falls back to index 0; for example, pointMode 5 selects the
            // first string.
            if (pointMode < 0 || pointMode > 1)
            {
                pointMode = 0;
            }

            switch (portType)
            {
                case RTUPortType.ASmallRadio:
                case RTUPortType.USmallRadio:
                    initStr = AusUsStrs[pointMode];
                    break;

                case RTUPortType.IntermediateRadio:
                    initStr = InterStrs[pointMode];
                    break;
            }

            return initStr;
        }

        public int GetPointMode()
        {
            // Only an exact match with a point-to-point string counts as point-to-point; any other
            // text, including an empty InitString, gives point-to-multipoint. The result is also
            // stored in PointMode.
            if (InitString == AusUsStrs[(int)RadioMode.PointToPoint] ||
                InitString == InterStrs[(int)RadioMode.PointToPoint])
            {
                PointMode = (int)RadioMode.PointToPoint;
            }
            else
            {
                PointMode = (int)RadioMode.PointToMultiPoint;
            }
            return PointMode;
        }
    }
}
