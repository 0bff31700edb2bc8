/*
 * Talks to an RTU over a dialed modem line instead of a directly attached serial port, reusing the
 * inherited serial message loop. OpenPort builds and opens a ModemPort from the stored
 * ModemSettings, and only if that succeeds starts CommThread and marks the link initialized.
 * ClosePort stops that thread and waits for it before it discards, closes and disposes the port.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;


using Zalnemex.Protocols.Kf.Kingfisher.Modems;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    public class KfModemComm : KfSerialComm
    {
		#region member variables
		/// <summary>
		/// Dialing and line settings read on each OpenPort; they must be set before the port is
		/// opened.
		/// </summary>
		protected ModemSettings _modem = null;
		#endregion //End member variables

		#region constructors
        public KfModemComm(string comPort, int speed, int timeout, int maxRetries, int repeatRate,
								ModemSettings modem, int systemID, int initRTU, int targetRTU, int viaRTU, ILogger logger)
            : base(comPort, speed, timeout, maxRetries, repeatRate, systemID, initRTU, targetRTU, viaRTU, logger)
		{
			_modem = modem;
		}
		#endregion //End Constructors

		#region open/close methods

		public override bool ClosePort()
		{
			if(null != _commThread)
            {
				// Abort raises ThreadAbortException inside the loop, which CommThread catches so
				// the thread ends quietly; Join waits for that before the port is released.
				_commThread.Abort();
				_commThread.Join();
				_commThread = null;
            }

            // Teardown errors are swallowed, so ClosePort still reports true and clears the
            // initialized flag even when there was no port to close.
            try
            {
                _serPort.DiscardInBuffer();
                _serPort.DiscardOutBuffer();
                _serPort.Close();
                _serPort.Dispose();
                _serPort = null;
            }
            catch (Exception) { }

			_commInitialized = false;
			return true;
		}

        public override bool OpenPort()
        {
			_serPort = new ModemPort(_modem.PhoneNumber, _comPort, _speed, _modem.ParityValue, _modem.DataBits, _modem.StopBitsValue, _modem.FlowControl, _modem.InitString, _modem.ConnectAttempts, _modem.WaitSeconds);
            _serPort.ReadTimeout = _timeout;
            _serPort.WriteTimeout = _timeout;
            try
            {
                ((ModemPort) _serPort).Open();
            }
            catch (Exception)
            {
                // On failure no thread is started and the initialized flag is left as it was.
                return false;
            }

			_commThread = new Thread(CommThread);
            _commThread.Name = "KfModemComm.CommThread";
            _commThread.Start();

            _commInitialized = true;

            return true;
        }
		#endregion // End open/close methods
	}//End of KfModemComm class
}
