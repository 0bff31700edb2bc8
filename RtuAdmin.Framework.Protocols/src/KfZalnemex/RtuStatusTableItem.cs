/*
 * Holds one RTU's address and connection settings and turns them into display strings plus a
 * shared 16x16 icon. ConnectAddress picks the IP address first, then the serial port with its baud
 * rate, and otherwise returns "Unknown".
 */
using System.Net;
using System.Drawing;

namespace RtuAdmin.Framework.Protocols.KfZalnemex
{
    public class RtuStatusTableItem
    {
        
        public RtuStatusTableItem()
        {
        }

        /// <summary>
        /// The icon is built once for the type, and RtuImage returns this same instance for every
        /// item.
        /// </summary>
        static readonly Icon _rtu30 = new Icon(Resource1.cp30, new Size(16, 16));

        public Icon RtuImage
        {
            get
            {
                return _rtu30;
            }
        }

        public string RtuAddressStr
        {
            get
            {
                return RtuAddress.ToString();
            }
        }

        public string ConnectAddress
        {
            get
            {
                // An IP address takes precedence even if Com is also set; with a null IpAddress,
                // Com "COM1" and Bps 9600 give "COM1, 9600bps".
                if (IpAddress != null)
                    return IpAddress.ToString();
                else if (Com != null)
                    return Com + ", " + Bps + "bps";
                else
                    return "Unknown";
            }
        }

        public IPAddress IpAddress;
        public int RtuAddress;
        public string Com;
        public int Bps;
    }
}
