/*
 * Serial port settings kept as public fields. The defaults are DataBits "8", Parity "N", StopBits
 * "1", transmit enabled, not master-only, and an empty init string. The copy constructor lets the
 * base copy its part and then copies every serial field, including HasModem and MasterOnly, from
 * the other instance.
 */
#region U2003 - using

using System.ComponentModel;
using RtuAdmin.App.Framework.ModelLayer;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Ports
{
    public class PortConfigSerial : PortConfig
    {
        public string BaudRate;
        public string DataBits = "8";
        public int DialTimeout;
        public int HangupAfter;

        /// <summary>
        /// Browsable(false) hides this from property grids that honour the attribute; derived types
        /// such as the modem config set it.
        /// </summary>
        [Browsable(false)]
        public bool HasModem { get; set; }

        public bool HasTx = true;
        public string InitString = "";
        public bool MasterOnly = false;
        public int OnlineInactivity;
        public string Parity = "N";
        public int PostTx;
        public int PreTx;
        public int QuietTime;
        public int Retries;
        public string StopBits = "1";

        public PortConfigSerial(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// other must not be null, since its fields are read directly.
        /// </summary>
        public PortConfigSerial(PortConfigSerial other, ILogger logger) : base(other, logger)
        {
            BaudRate = other.BaudRate;
            DataBits = other.DataBits;
            DialTimeout = other.DialTimeout;
            HangupAfter = other.HangupAfter;
            HasTx = other.HasTx;
            InitString = other.InitString;
            OnlineInactivity = other.OnlineInactivity;
            Parity = other.Parity;
            PostTx = other.PostTx;
            PreTx = other.PreTx;
            QuietTime = other.QuietTime;
            Retries = other.Retries;
            StopBits = other.StopBits;

            HasModem = other.HasModem;
            MasterOnly = other.MasterOnly;
        }
    }
}
