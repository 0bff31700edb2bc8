/*
 * Talks to one Kingfisher RTU over TCP port 473, using one background thread per connection.
 * OpenPort pings the address, connects and restarts that thread. The thread sends the pending
 * message (_msgToProcess) whenever one is set, waits for reply bytes and passes them to
 * ProcessMessage or ProcessUnpromptedMessage from KfComm. Each send arms a one-shot timer whose
 * callback, TimeoutCatcher, counts retries and reports failure after _maxRetries. The caller, the
 * thread and the timer callback all use _stream, _tcp, _running and _retries, and no lock in this
 * class guards them.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher.Tcp {
    public class TcpConnection : KfComm {
        #region Constructors

        /// <summary>
        /// Only stores settings and binds the timer callback; no socket or thread exists until
        /// OpenPort.
        /// </summary>
        public TcpConnection(string ipAddress, int timeout, int maxRetries, int repeatRate,
                             int systemID, int initRTU, int targetRTU, int viaRTU, ILogger logger)
            : base(timeout, maxRetries, repeatRate, systemID, initRTU, targetRTU, viaRTU, logger) {
            _ipAddress = ipAddress;
            _timeoutCallback = TimeoutCatcher;
        }

        #endregion

        #region Fields

        /// <summary>
        /// One receive buffer is reused for every reply, and Receive asks for at most its 300 bytes
        /// per read.
        /// </summary>
        private readonly byte[] _buffer = new byte[300];
        private readonly string _ipAddress;
        private readonly TimerCallback _timeoutCallback;
        private int PORT = 473;
        /// <summary>
        /// Counts timeouts for the current message; it goes back to 0 on a reply or after the final
        /// failure.
        /// </summary>
        private int _retries;
        /// <summary>
        /// Loop flag for CommThread; it is cleared by ClosePort, by CloseCommThread or by a
        /// timed-out Wait.
        /// </summary>
        private bool _running;

        private NetworkStream _stream;
        private TcpClient _tcp;
        private Timer _timeoutTimer;
        private bool TimedOut = false;
        private EndPoint _endPoint = new IPEndPoint(0L, 0);

        #endregion

        #region Properties

        /// <summary>
        /// True only while a stream exists and the socket has unread bytes; Wait polls it.
        /// </summary>
        private bool DataAvailable {
            get { return _stream != null && _stream.DataAvailable; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stops the comm thread before closing the stream so the thread stops using it;
        /// _commInitialized is cleared in every case and the result is always true.
        /// </summary>
        public override bool ClosePort() {
            // ReSharper disable EmptyGeneralCatchClause
            CloseCommThread();
            // A client that is not connected stays in _tcp; OpenPort replaces it because it checks
            // Connected.
            if (_tcp != null && _tcp.Connected && _stream != null) {
                _running = false;
                _stream.Close();
                _stream.Dispose();
                _tcp.Close();
                _stream = null;
                _tcp = null;
            }
            _commInitialized = false;
            return true;
            // ReSharper restore EmptyGeneralCatchClause
        }

        /// <summary>
        /// Stops and deletes the Timeout Timer without calling its callback.
        /// </summary>
        public void DisposeTimeoutTimer() {
            if (_timeoutTimer != null) {
                _timeoutTimer.Dispose();
            }
            _timeoutTimer = null;
        }

        /// <summary>
        /// Connects only after a ping succeeds and reuses a client that is still connected. The old
        /// thread is stopped before a new one starts. An exception is only written to Debug and
        /// leaves _commInitialized unchanged, and that flag is what is returned.
        /// </summary>
        public override bool OpenPort() {
            try {
                if (IpUtils.Ping(_ipAddress, 1000, 3)) {
                    if (_tcp == null || !_tcp.Connected) {
                        _tcp = new TcpClient(_ipAddress, PORT);
                        // Both socket timeouts take the KfComm _timeout in milliseconds, so a
                        // blocked read or write throws instead of hanging.
                        _tcp.ReceiveTimeout = (_timeout);
                        _tcp.SendTimeout = (_timeout);
                        _stream = _tcp.GetStream();
                    }
                    if (_tcp != null) {
                        CloseCommThread();
                        StartCommThread();
                        _commInitialized = _tcp.Connected;
                    }
                    else {
                        _commInitialized = false;
                    }
                }
                else {
                    ClosePort();
                }
            }
                // ReSharper disable EmptyGeneralCatchClause
            catch (Exception ex) {
                Debug.WriteLine(ex.Message);
                Debug.WriteLine(ex.StackTrace);
            }
            return _commInitialized;
            // ReSharper restore EmptyGeneralCatchClause
        }

        public override bool SendMessage(KFFuncCodes funcCode, byte[] msgData) {
            return base.SendMessage(funcCode, msgData);
        }

        /// <summary>
        /// This is the Timeout Timer callback routine, so it is called from a background thread.
        /// </summary>
        /// <param name="nuthin">A null, because we're not using this.</param>
        public void TimeoutCatcher(object nuthin) {
            // Just in case this is called without ConnectionTimedOut() (which dispose it itself), ensure
            // that the Timer for this KF is Stopped and Deleted.
            DisposeTimeoutTimer();
            // Below the limit it only counts the retry. The message stays in _msgToProcess, so the
            // thread's next Send writes it again and rearms the timer. Example: with _maxRetries
            // 3, the fourth timeout reports failure.
            if (_retries < _maxRetries) // Resend the current message
            {
                Debug.WriteLine("> Timeout Retry " + _retries + " connection " + KeyNumber
                                + "  Target RTU " + TargetRtu + "  " +
                                DateTime.Now.ToLongTimeString());
                _retries++;
            }
            else {
                Debug.WriteLine("> Time out.  Run out of retries, so we fail. connection " + KeyNumber
                                + "  Target RTU " + TargetRtu + "  " +
                                DateTime.Now.ToLongTimeString());
                // The counter is reset before failure is reported with no buffer, so the next
                // message starts from zero retries.
                _retries = 0;
                ProcessMessage(false, _msgToProcess.MsgNumber, null, 0);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Each pass sends the pending message, waits for reply bytes if something was sent, then
        /// reads whatever has arrived.
        /// </summary>
        protected void CommThread() {
            _running = true;
            bool sent = false;
            bool received = false;

            // The _commThread comparison lets a thread that has been replaced or released by
            // CloseCommThread leave the loop even if _running is set again.
            while (_running && _commThread == Thread.CurrentThread) {
                if (_stream != null) {
                    TimedOut = false;
                    sent = Send();
                    if (sent) {
                        _running = Wait() && _running;
                    }
                    if (_running) {
                        received = Receive();
                    }
                }
                // Idle passes sleep 100 ms. Passes that sent or received sleep 10 ms, so the next
                // pass comes sooner.
                if (_running && !sent && !received) {
                    Thread.Sleep(100);
                }
                else {
                    Thread.Sleep(10);
                }
            }
            // Clears _commThread only if no newer thread has taken over.
            if (_commThread == Thread.CurrentThread) {
                _running = false;
                _commThread = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Polls every 100 ms, up to 100 times (about 10 s), for the thread to clear _commThread,
        /// and then forgets it in either case. When called from the comm thread itself (Wait calls
        /// ClosePort), it does not wait.
        /// </summary>
        private void CloseCommThread() {
            int retries = 0;
            while (_commThread != null && _commThread != Thread.CurrentThread && retries < 100) {
                _running = false;
                Thread.Sleep(100);
                retries++;
            }
            _running = false;
            _commThread = null;
        }

        private bool Receive() {
            bool bResult = false;
            if (DataAvailable)
            {
                // ReSharper disable EmptyGeneralCatchClause
                try {
                    int bytesReceived = _stream.Read(_buffer, 0, 300);
                    var funcCode = (int)_buffer[6];
                    int msgNumber = (_buffer[5] & 0xF0) >> 4;
                    if (msgNumber == 0) {
                        msgNumber = _buffer[5] & 0x0F;
                    }
                    // Bytes whose function code is not a KFFuncCodes value are discarded and the
                    // timeout timer keeps running, so a retry can still fire.
                    if (Enum.IsDefined(typeof(KFFuncCodes), funcCode)) {
                        var func = (KFFuncCodes)funcCode;
                        if (_stream != null) {
                            DisposeTimeoutTimer();
                            if (func == KFFuncCodes.KFUnpromptedMessage) {
                                ProcessUnpromptedMessage(_buffer, bytesReceived);
                                bResult = true;
                            }
                            else {
                                // Any known code other than unprompted is taken as the reply to
                                // the one outstanding message and is paired with that message's
                                // own number.
                                if (_msgToProcess != null) {
                                    _retries = 0;
                                    ProcessMessage(true, _msgToProcess.MsgNumber, _buffer, bytesReceived);
                                    bResult = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    Debug.WriteLine(ex.Message);
                    bResult = false;
                }
                // ReSharper restore EmptyGeneralCatchClause
            }
            return (bResult);
        }

        /// <summary>
        /// Writes the whole prepared packet, then arms the timer. Any exception is logged to Debug
        /// and counts as nothing sent.
        /// </summary>
        private bool Send() {
            bool b = false;
            try
            {
                // Don't send a message if we don't have one or the tcp client is not connected!
                if (_msgToProcess != null && _tcp != null && _stream != null && _tcp.Connected) {
                    byte[] msg = PrepareMessage();
                    _stream.Write(msg, 0, msg.Length);
                    StartTimeoutTimer();
                    b = true;
                }
            }
                // ReSharper disable EmptyGeneralCatchClause
            catch (Exception ex) {
                b = false;
                Debug.WriteLine(ex.Message);
            }
            // ReSharper restore EmptyGeneralCatchClause
            return b;
        }

        private void StartCommThread() {
            _commThread = new Thread(CommThread) { Name = "TcpConnection.CommThread" };
            _commThread.Start();
        }

        //start watchdog timer on an individual connection
        internal void StartTimeoutTimer() {
            // A period of -1 makes the timer fire once, Timeout milliseconds after the send.
            _timeoutTimer = new Timer(_timeoutCallback, null, Timeout, -1);
        }

        /// <summary>
        /// Polls every 10 ms for up to 1000 passes (about 10 s), separately from the Timeout timer.
        /// Reaching the limit closes the port and returns false. A stop request returns true, and
        /// the caller's _running check ends the loop.
        /// </summary>
        private bool Wait() {
            int i = 0;
            while (i < 1000 && !DataAvailable && !TimedOut && _running) {
                Thread.Sleep(10);
                i++;
            }
            bool timeout = i >= 1000 || TimedOut;
            if (timeout) {
                ClosePort();
            }
            return (!timeout);
        }

        #endregion
    }
}
