/*
 * Runs the request and reply conversation with an RTU over a local serial port. OpenPort checks
 * that the named port exists, opens it and starts one background CommThread, where each exchange
 * is sent and read. Each exchange sends the message prepared by the base class and waits for a
 * reply that starts with the system ID byte. It reads the reply to the length given in its own
 * header, retries on timeouts and hands the outcome to ProcessMessage. Between exchanges the
 * thread also picks up unsolicited error replies. ClosePort raises a stop flag, waits for the loop
 * and then releases the port.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Diagnostics;


using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    public class KfSerialComm : KfComm
	{
		#region member variables

		protected string _comPort;
		protected int _speed;
        /// <summary>
        /// Set by ClosePort to end the CommThread loop after its current pass; OpenPort clears it
        /// again so a reopened port gets a running loop.
        /// </summary>
        private bool _stopCommThread;

        /// <summary>
        /// Size of the single reply buffer CommThread reuses for every exchange; ReadMessage
        /// reports at most 256 bytes, one length byte plus one, though the header read may place up
        /// to 14.
        /// </summary>
        private const int ResponseBufferLength = 1024;
        private readonly ILogger _logger; 

		protected SerialPort _serPort;

		#endregion //End member variables
		
		#region properties

		public string ComPort
		{
			get { return _comPort; }
			set { _comPort = value; }
		}
		public int Speed
		{
			get { return _speed; }
			set { _speed = value; }
		}

        public override string CannotConnectMessage
        {
            get { return "Cannot Connect to RTU at " + _comPort + ", " + _speed; }
        }
		
		#endregion //End properties	
	
		#region constructors

		public KfSerialComm(string comPort, int speed, int timeout, int maxRetries, int repeatRate, 
							int systemID, int initRTU, int targetRTU, int viaRTU, ILogger logger)
            : base(timeout, maxRetries, repeatRate, systemID, initRTU, targetRTU, viaRTU, logger)
		{
			_comPort = comPort;
			_speed = speed;
            _logger = logger;
		}
		
		#endregion //End Constructors
		
		#region open/close methods

		public override bool ClosePort()
		{
            _logger.Debug("Closing serial port {0}.", _comPort);
            if (_commThread != null)
            {
                _stopCommThread = true;
                // The stop flag is checked only at the top of each pass, so this waits out an
                // exchange in progress, retries included, for up to one minute; the thread
                // reference is dropped whether or not it ended.
                _commThread.Join(TimeSpan.FromMinutes(1)); // let the loop cease
                _commThread = null;
            }
            else
            {
                _logger.Warn("Attempt to close port when comm thread not running.");
            }	

			// Only an open port is drained and released; failures are logged, and the method still
			// returns true and marks the link uninitialized.
			try
			{
				if (_serPort != null)
				{
					if (_serPort.IsOpen)
					{
						_serPort.DiscardInBuffer();
						_serPort.DiscardOutBuffer();
                        if (_serPort.BaseStream != null)
                        {
                            _serPort.BaseStream.Close(); // close upper stream
                        }
						_serPort.Close();
                        _serPort.Dispose();
                        _serPort = null;
                        _logger.Debug("Closed {0}   {1}", _comPort, _speed);
                    }
				}
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while closing serial port.", ex);
            }

			_commInitialized = false;
			return true;
		}

        public override bool OpenPort()
        {
            _serPort = null;

            // Probe if the port exists.
            string[] ports = SerialPort.GetPortNames();
            // Array.IndexOf compares strings exactly, so the name must match a GetPortNames entry
            // character for character; a missing port returns false without an exception or log
            // entry.
            if (Array.IndexOf(ports, _comPort) < 0)
            {
                return false;
            }
            else
            {
                _serPort = new SerialPort(_comPort, _speed)
                {
                    ReadTimeout = _timeout,
                    WriteTimeout = _timeout
                };

                try
                {
                    _logger.Debug("Opening serial port {0}   {1}", _comPort, _speed);
                    _serPort.Open();
                }
                catch (Exception ex)
                {
                    _logger.ErrorException(string.Format("Exception while opening port {0}.", _comPort), ex);
                    _serPort.Dispose();
                    _serPort = null;
                    return false;
                }

                // Cleared before the thread starts, because a previous ClosePort left it set and
                // the new loop would otherwise exit on its first check.
                _stopCommThread = false;
                _commThread = new Thread(CommThread) { Name = "KfSerialComm.CommThread" };
                _commThread.Start();

                _commInitialized = true;
                _logger.Debug("Succeeded opening {0}   {1}", _comPort, _speed);
                return true;
            }
        }

		#endregion //End open/close methods

		#region Serial calls

        protected void CommThread()
        {
            // The outer catch absorbs ThreadAbortException, which is how KfModemComm stops this
            // loop.
            try
            {
                var responseBuffer = new byte[ResponseBufferLength];

                while (!_stopCommThread)
                {
                    /////////// Normal retry attempt //////////////////////////////////
                    if (HasMessageToProcess)
                    {
                        // keep track of how many attempts have been processed
                        var retries = 0;
                        var bytesReceived = 0;
                        var receivedResponse = false;
                        // Prepared once; the same bytes are resent on every retry.
                        var bufferToProcess = PrepareMessage();

                        do
                        {
                            var transmitMessageOk = false;
                            receivedResponse = false;

                            try
                            {
                                //send the message
                                transmitMessageOk = TransmitMessage(bufferToProcess);
                                // The system ID byte goes to index 0 because ReadMessage starts
                                // filling the buffer at index 1.
                                responseBuffer[0] = WaitForFirstReplyByte();
                                bytesReceived = ReadMessage(responseBuffer);
                                receivedResponse = bytesReceived > 0;
                            }
                            catch (TimeoutException)
                            {
                                // Only timeouts count toward the retry limit; any other exception
                                // jumps straight to the limit and ends the retries for this
                                // message.
                                retries++;
                            }
                            catch (Exception ex)
                            {
                                _logger.ErrorException("Exception while reading/writing serial port", ex);
                                retries = _maxRetries;
                            }

                            UpdateStats(transmitMessageOk, receivedResponse);
                        }
                        while (!(receivedResponse || retries >= _maxRetries || null == _serPort || !_serPort.IsOpen));
                        
                        // Runs once per message even when every attempt failed, with
                        // receivedResponse false, so the reply handler also learns of failures.
                        ProcessMessage(receivedResponse, _msgToProcess.MsgNumber, responseBuffer, bytesReceived);
                        
                        Thread.Sleep(_repeatRate == 0 ? 10 : _repeatRate);
                    }
                    else if (_serPort.BytesToRead > 0)
                    {
                        // Not in the middle of a conversation.
                        try
                        {
                            WaitForFirstReplyByte();
                            var bytesReceived = ReadMessage(responseBuffer);
                            int responseCode = 0;
                            if (bytesReceived >= 6)
                            {
                                responseCode = responseBuffer[6];
                            }

                            // Test for errors.  This could fail if the specific device is 
                            // unsupported.
                            if (Enum.IsDefined(typeof(KFFuncCodes), responseCode))
                            {
                                var errorCode = (KFFuncCodes) responseCode;
                                // Unsolicited messages with any other code are read and dropped;
                                // an Error reply is passed on with message number 0, as no pending
                                // request is waiting for it.
                                if (errorCode == KFFuncCodes.Error)
                                {
                                    ProcessMessage(true, 0, responseBuffer, bytesReceived);
									UpdateReceivedStats(true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.ErrorException("Exception while reading/writing serial port", ex);
							UpdateReceivedStats(false);
                        }
                    }
                    else
                    {
                        // Give this thread a breather.
                        Thread.Sleep(20);
                    }
                }
            }
            catch (ThreadAbortException)
            {   
            }
        }

        protected override KFRxEventArgs FillInRxEventArgs(bool receivedResponse, int msgNumber, byte[] responseBuffer, int bytesReceived)
        {
            var args = base.FillInRxEventArgs(receivedResponse, msgNumber, responseBuffer, bytesReceived);
            args.Com = _comPort;
            return args;
        }

        /// <summary>
        /// Reads up to count bytes into buffer at offset. With all set it first polls every 10 ms
        /// until count bytes are waiting, throwing TimeoutException once _timeout ms pass or the
        /// port closes; without it SerialPort.Read may return fewer bytes than asked. A count of
        /// zero or less reads nothing and returns 0.
        /// </summary>
        private int Read(byte[] buffer, int offset, int count, bool all) {
            if (count > 0) {
                if (all) {
                    // Try to read all the bytes - throws an exception upon timeout.
                    DateTime startTime = DateTime.Now;
                    while (_serPort.BytesToRead < count) {
                        if ((DateTime.Now - startTime).TotalMilliseconds > _timeout || !_serPort.IsOpen) {
                            throw (new TimeoutException(String.Format(
                                "Timeout reading from serial port. Expected {0} bytes, {1} bytes in port buffer.",
                                count, _serPort.BytesToRead)));
                        }

                        System.Threading.Thread.Sleep(10);
                    }
                }

                int bytesObtained = _serPort.Read(buffer, offset, count);
                // The logged span starts at index 0, so it shows the whole message read so far,
                // not only this chunk.
                _logger.LogBuffer(buffer, bytesObtained + offset).Trace("Received");
                return bytesObtained;
            }
            return 0;
        }

        /// <summary>
		/// Reads the rest of a message whose first byte is already in the buffer.
		/// Returns the total length of the message, or 0 if nothing could be read.
		/// </summary>
		/// <returns> int </returns>
		private int ReadMessage(byte[] buffer)
		{
            int totalBytesRecvd = 0;

            try {
                if (_serPort != null) {
                    int actualRecvd = 1; // First byte is already known to be there.

                    // Read the header.
                    actualRecvd += Read(buffer, actualRecvd, 13, all: false);

                    // Read the rest of the message if the header is long enough to tell us how many
                    // more bytes there are.
                    if (actualRecvd > 2) {
                        // Byte 2 holds the message length less one: if it is 20 the message is 21
                        // bytes, and with 14 already read the next Read waits for the last 7.
                        totalBytesRecvd = buffer[2] + 1;
                    }

                    // Read the remainder of the message.
                    Read(buffer, actualRecvd, totalBytesRecvd - actualRecvd, all: true);
                }
            } catch (Exception ex) {
                _logger.ErrorException("Exception while reading from serial port.", ex);
                throw;
            }

            return totalBytesRecvd;
        }

        private bool TransmitMessage(byte[] message)
        {
            bool success = false;

            try
            {
                if (_serPort != null && _serPort.IsOpen && message != null)
                {
                    // Stale bytes from an earlier exchange are dropped first so they cannot be
                    // taken for the reply to this message.
                    _serPort.DiscardInBuffer();
                    _serPort.DiscardOutBuffer();
                    _logger.LogBuffer(message).Trace("Sending");
                    _serPort.Write(message, 0, message.Length);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while writing to serial port", ex);
                throw;
            }

            return success;
        }
        
		/// <summary>
        /// This function is used for read operations. It first waits for the system ID byte that
        /// starts a reply, then waits until at least two more bytes are available, and returns
        /// the system ID byte.
        /// </summary>
        private byte WaitForFirstReplyByte()
        {
            // One deadline, measured from here, covers both waits: with a 1000 ms timeout and the
            // ID byte arriving at 900 ms, only 100 ms remain for the next two bytes.
            DateTime start = DateTime.Now;
            bool gotSystemID = false;
            byte firstByteOfReply = 0;

            // First wait for the system ID byte.
            while (!gotSystemID)
            {
                // Bytes before the system ID are read and dropped; this loop spins without
                // sleeping.
                if (_serPort.BytesToRead > 0)
                {
                    firstByteOfReply = (byte) _serPort.ReadByte();
                }

                if (firstByteOfReply == _systemID)
                {
                    gotSystemID = true;
                }

                if ((DateTime.Now - start).TotalMilliseconds > _timeout || !_serPort.IsOpen)
                {
                    throw new TimeoutException();
                }
            }

            // Once we've got the system ID byte, wait for the next bytes. 
            while (_serPort.BytesToRead < 2)
            {
                // Two more bytes must be waiting so that ReadMessage's header read can reach byte
                // 2, the length byte.
                if ((DateTime.Now - start).TotalMilliseconds > _timeout || !_serPort.IsOpen)
                {
                    throw new TimeoutException();
                }
            }

            return firstByteOfReply;
        }
        #endregion //End Serial calls
    }//End of KfSerialComm class
}
