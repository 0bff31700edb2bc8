/*
 * Represents one Kingfisher RTU reached over UDP. It keeps the address, remote endpoint and retry
 * state, while the sockets and the single send/receive thread belong to one UdpManager shared by
 * every instance. OpenPort resolves and pings the address, then takes the remote port (4058 or
 * 473) from the manager's per-address choice. SendMessage lets the KfComm base set the pending
 * message and queues its prepared bytes on the manager, which sends them, starts this connection's
 * timer and routes replies back through ProcessMessage. TimeoutCatcher queues the same message
 * again until _maxRetries is reached and then reports failure.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher.Udp {
    public class UdpConnection : KfComm {
        #region Constructors

        public UdpConnection(string ipAddress, int timeout, int maxRetries, int repeatRate,
                             int systemID, int initRTU, int targetRTU, int viaRTU, ILogger logger)
            : base(timeout, maxRetries, repeatRate, systemID, initRTU, targetRTU, viaRTU, logger) {
            // The first constructor creates the shared manager, which opens its sockets and starts
            // its thread; later instances reuse it.
            if (_manager == null) {
                _manager = UdpManager.NewUdpManager(logger);
            }
            _ipAddress = ipAddress;
            _logger = logger.GetChild("UDP");
            _timeoutCallback = TimeoutCatcher;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static, so only one UDP connection at a time can set up and queue a message.
        /// </summary>
        private static readonly object _sendMessageLock = new object();
        private static UdpManager _manager;
        private readonly ILogger _logger;
        private readonly TimerCallback _timeoutCallback;
        protected EndPoint _remoteEndPoint;
        private Timer _timeoutTimer;
        protected int _retries;

        protected string _ipAddress;
        /// <summary>
        /// Index into UdpManager.PortNums found by probing; it stays -1 until a probe succeeds.
        /// </summary>
        private int _foundIndex = -1;

        #endregion

        #region Properties

        public override string CannotConnectMessage {
            get { return "Cannot Connect to RTU at " + _ipAddress; }
        }

        public string IpAddress {
            get { return _ipAddress; }
        }

        /// <summary>
        /// Null until OpenPort has succeeded.
        /// </summary>
        public IPEndPoint RemoteIPEndPoint {
            get {
                if (_remoteEndPoint == null) {
                    return null;
                }
                return _remoteEndPoint as IPEndPoint;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// When the last connection is removed, the manager closes all sockets and stops its
        /// thread.
        /// </summary>
        public override bool ClosePort() {
            DisposeTimeoutTimer();
            _manager.RemoveConnection(this);
            return true;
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
        /// Only a success is cached. With no reachable port it returns -1 and probes again on the
        /// next call. Ports are tried in PortNums order, so 4058 wins when both accept.
        /// </summary>
        public int FindOpenPortIndex() {
            if (_foundIndex >= 0) {
                return _foundIndex;
            }

            int i = 0;
            while (i < UdpManager.BASENUMPORTS && _foundIndex < 0) {
                bool result = Probe(_ipAddress, UdpManager.PortNums[i]);
                if (result) {
                    _foundIndex = i;
                }
                i++;
            }

            return _foundIndex;
        }

        /// <summary>
        /// Calls PrepareMessage on every call, so a retry gets bytes built again from the current
        /// message.
        /// </summary>
        public UdpMessage GetMessage() {
            var um = new UdpMessage();
            um.Connection = this;
            um.Message = PrepareMessage();
            return um;
        }

        /// <summary>
        /// Uses the first resolved address and the manager's port index, and falls back to index 0
        /// (4058) when no probe succeeded. DNS exceptions are not caught here. The debug line shows
        /// _commInitialized before it is updated.
        /// </summary>
        public override bool OpenPort() {
            _logger.Debug("Opening port");
            Write();
            bool Result = false;
            IPAddress[] ipad = Dns.GetHostAddresses(_ipAddress);
            _logger.Trace("Dns.GetHostAddresses returned: ");
            if (ipad != null) {
                _logger.Trace("{0} addresses", ipad.Length);
                if (ipad.Length > 0) {
                    if (IpUtils.Ping(_ipAddress, 1000, 3)) {
                        _logger.Debug("Ping successfull...");
                        // Now determine Port 4058 or 473
                        int index = _manager.GetPreferredPortIndex(this);
                        if (index < 0) {
                            index = 0;
                        }
                        _remoteEndPoint = new IPEndPoint(ipad[0], UdpManager.PortNums[index]);
                        _logger.Trace("UdpConnection- set RemoteIPEndPoint: ");
                        Write();
                        Result = true;
                    }
                    else {
                        _logger.Info("Ping failed...");
                    }
                }
            }
            else {
                _logger.Error("(null)");
            }
            _logger.Debug("_commInitialized = " + _commInitialized);
            _commInitialized = Result;
            return Result;
        }

        /// <summary>
        /// A completed TCP connect counts as open and any exception as closed; the client is closed
        /// at once.
        /// </summary>
        public static bool Probe(string ipAddress, int port) {
            try {
                var tcp = new TcpClient(ipAddress, port);
                tcp.Close();
            }
                // ReSharper disable EmptyGeneralCatchClause
            catch (Exception) {
                return false;
            }
            // ReSharper restore EmptyGeneralCatchClause
            return true;
        }

        /// <summary>
        /// Waits up to 200 × 10 ms (2 s) for the previous message to clear, then drops it so
        /// base.SendMessage can set the new one. The bytes are queued only on success, and retries
        /// restart at 0 either way.
        /// </summary>
        public override bool SendMessage(KFFuncCodes funcCode, byte[] msgData) {
            _logger.LogBuffer(msgData).Trace("Sending KF command {0}", funcCode);
            bool result = false;
            lock (_sendMessageLock) {
                int i = 0;
                while (HasMessageToProcess && i < 200) {
                    i++;
                    Thread.Sleep(10);
                }
                if (HasMessageToProcess) {
                    _logger.Warn("Discarding prior message.");
                    _msgToProcess = null;
                }
                result = base.SendMessage(funcCode, msgData);
                _retries = 0;
                if (result) {
                    _manager.AddMessage(GetMessage(), funcCode);
                }
            }
            if (!result) {
                _logger.Warn("Message send failed.");
            }
            return result;
        }

        /// <summary>
        /// This is the Timeout Timer callback routine, so it is called from a background thread.
        /// </summary>
        /// <param name="nuthin">A null, because we're not using this.</param>
        public void TimeoutCatcher(object nuthin) {
            // Just in case this is called without ConnectionTimedOut() (which dispose it itself), ensure
            // that the Timer for this KF is Stopped and Deleted.
            DisposeTimeoutTimer();
            // Below the limit the same message is queued again. Example: _maxRetries 2 gives three
            // sends before failure is reported.
            if (_retries < _maxRetries) // Resend the current message
            {
                _logger.Debug("> Timeout Retry " + _retries + " connection " + KeyNumber
                              + "  Target RTU " + TargetRtu + "  " +
                              DateTime.Now.ToLongTimeString());
                _retries++;
                var msgToRetry = _msgToProcess;
                if (msgToRetry != null) {
                    _manager.AddMessage(GetMessage(), msgToRetry.FuncCode);
                }
            }
            else {
                _logger.Debug("> Time out.  Run out of retries, so we fail. connection " + KeyNumber
                              + "  Target RTU " + TargetRtu + "  " +
                              DateTime.Now.ToLongTimeString());

                // This will clear the currently waiting message, but not the other Connections.
                int messageNumber = 0;
                // Read once into a local because other threads also change _msgToProcess; with
                // none pending, failure is reported for number 0.
                var msgToFail = _msgToProcess;
                if (msgToFail != null) {
                    messageNumber = msgToFail.MsgNumber;
                }
                ProcessMessage(false, messageNumber, null, 0);
            }
            // Set after either outcome. If the manager is in Wait, that wait ends early and the
            // manager clears its connection list and last-sender map.
            _manager.TimedOut = true;
        }

        public void Write() {
            _logger.Debug(
                KeyNumber +
                ": _ipAddress = " + _ipAddress +
                ", _maxRetries = " + _maxRetries +
                ", _timeout = " + _timeout +
                ", _repeatRate = " + _repeatRate +
                ", KfMessageNumber = " + KfMessageNumber +
                ", MessageNumber = " + MessageNumber +
                ", " + (RemoteIPEndPoint == null
                            ? "(null)"
                            : RemoteIPEndPoint.Address + ":" + RemoteIPEndPoint.Port)
                );
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds the reply's source address from _remoteEndPoint, which OpenPort must already have
        /// set.
        /// </summary>
        protected override KFRxEventArgs FillInRxEventArgs(bool receivedResponse, int msgNumber,
                                                           byte[] responseBuffer, int bytesReceived) {
            KFRxEventArgs args = base.FillInRxEventArgs(receivedResponse, msgNumber, responseBuffer,
                                                        bytesReceived);
            args.Address = ((IPEndPoint)_remoteEndPoint).Address;
            return args;
        }

        //start watchdog timer on an individual connection
        internal void StartTimeoutTimer() {
            // One-shot (period -1); the manager starts it after each send and again when a
            // received packet is not accepted.
            _timeoutTimer = new Timer(_timeoutCallback, null, Timeout, -1);
        }

        #endregion
    }
}
