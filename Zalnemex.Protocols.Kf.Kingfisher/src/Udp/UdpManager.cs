/*
 * Owns the UDP sockets and the single background thread shared by every UdpConnection, as a lazily
 * created singleton. Connections queue UdpMessage items through AddMessage. On each pass the
 * thread sends one queued message from the socket whose index matches the connection's preferred
 * remote port, waits up to about 10 s for any socket to hold data, then reads every socket and
 * routes each packet to a connection by source address and function code. While running there are
 * two sockets on OS-chosen local ports, plus a third on local port 473 that is opened or closed
 * when a comms-analyser response is queued. Removing the last connection closes all sockets and
 * stops the thread; the next AddMessage opens them again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher.Udp {
    public class UdpManager {
        /// <summary>
        /// PortNums index 0 (4058) and index 1 (473) each have their own sending socket; index
        /// BASENUMPORTS is the optional local-473 receive socket.
        /// </summary>
        public const int BASENUMPORTS = 2;
        public static int[] PortNums = new[] { 4058, 473 };

        /// <summary>
        /// How many sockets DataAvailable and Receive scan: 2, or 3 while the 473 receive socket is
        /// open.
        /// </summary>
        public static int NumPorts = BASENUMPORTS;
        /// <summary>
        /// Used as ReceiveTimeout, where 0 means no timeout; ReceiveFrom is only called after
        /// HasData has seen queued bytes.
        /// </summary>
        private const int _timeout = 0;
        private readonly byte[] _buffer = new byte[1024];
        private readonly List<UdpConnection> _connections = new List<UdpConnection>();
        private readonly ILogger _logger;
        /// <summary>
        /// Keyed by the connection's IpAddress string. It holds the connection that last sent to
        /// that address and is used when no function-code match is found.
        /// </summary>
        private readonly Dictionary<string, UdpConnection> _lastSender = new Dictionary<string, UdpConnection>();
        private readonly Queue<UdpMessage> _messages = new Queue<UdpMessage>();
        /// <summary>
        /// Per-address PortNums index; only successful probes are stored here.
        /// </summary>
        private readonly Dictionary<string, int> _preferredPortIndex = new Dictionary<string, int>();
        private Thread _commThread;

        private EndPoint[] _localEndPoints;

        private bool _running;
        private Socket[] _sockets;
        public bool TimedOut = false;
        /// <summary>
        /// Each ReceiveFrom overwrites it with the sender's endpoint.
        /// </summary>
        private EndPoint _endPoint = new IPEndPoint(0L, 0);

        private static UdpManager _manager;
        /// <summary>
        /// Private, so instances come only from NewUdpManager; creating one opens the sockets and
        /// starts the thread.
        /// </summary>
        private UdpManager(ILogger logger) {
            _logger = logger.GetChild("UDP.Manager");
            StartCommThread();
        }

        #region Public Methods

        /// <summary>
        /// Closes the port that receives responses from ...xxx473 connections.
        /// </summary>
        public void Close473Port() {
            // NumPorts is reset first, so the scans stop using index BASENUMPORTS before that
            // socket is closed.
            NumPorts = BASENUMPORTS;
            if (_sockets != null && _sockets[BASENUMPORTS] != null
                && _localEndPoints[BASENUMPORTS] != null && _sockets[BASENUMPORTS].IsBound) {
                _sockets[BASENUMPORTS].Close();
                _sockets[BASENUMPORTS] = null;
            }
        }

        public static void CloseAll() {
            if (_manager != null) {
                _manager.ClosePorts();
            }
        }

        /// <summary>
        /// A failed probe (-1) is not stored, so each later call probes again with blocking TCP
        /// connects. This can hold up the caller, including the comm thread in Send.
        /// </summary>
        public int GetPreferredPortIndex(UdpConnection conn) {
            int result = 0;
            if (_preferredPortIndex.ContainsKey(conn.IpAddress)) {
                result = _preferredPortIndex[conn.IpAddress];
            }
            else {
                result = conn.FindOpenPortIndex();
                if (result >= 0) {
                    _preferredPortIndex.Add(conn.IpAddress, result);
                }
            }
            return result;
        }

        public static UdpManager NewUdpManager(ILogger logger) {
            if (_manager == null) {
                _manager = new UdpManager(logger);
            }
            return _manager;
        }

        /// <summary>
        /// Determines associated connection from IP Endpoint and KFFuncCodes.
        /// </summary>
        /// <param name="endPoint">IP endpoint of source of packet.</param>
        /// <param name="funcCode">KFFuncCodes of packet.</param>
        /// <returns>Associated connection; null if not found.</returns>
        protected UdpConnection FindConnection(EndPoint endPoint, KFFuncCodes funcCode, int messageNumber) {
            UdpConnection rc = null;
            var epi = endPoint as IPEndPoint;
            string ip = epi.Address.ToString();
            lock (_connections) {
                foreach (UdpConnection conn in _connections) {
                    IPEndPoint remote = conn.RemoteIPEndPoint;
                    // The first connection whose MonitoringFuncCode equals the packet's code and
                    // whose remote address equals the sender's wins. Otherwise the last connection
                    // that sent to that address gets the packet, so with several connections to
                    // one RTU a reply can go to whichever sent most recently.
                    if (conn.MonitoringFuncCode == funcCode && remote != null && remote.Address.Equals(epi.Address)) {
                        /* This will determine sender by Function Code.  In very desperate
                         * search for a way to figure out sender by sequence number I came across this
                         * idea.
                         */
                        return conn;
                    }
                }
                if (_lastSender.ContainsKey(ip)) {
                    rc = _lastSender[ip];
                    return rc;
                }
                return null;
            }
        }

        #endregion

        #region Internal Methods

        internal void AddMessage(UdpMessage message, KFFuncCodes funcCode) {
            // Restarts the thread after ClosePorts has stopped it. This also reopens the sockets,
            // which Open473Port needs.
            if (!_running) {
                StartCommThread();
            }
            // A queued KFAnalRK237_Resp message is parsed as KfSetCommsAnalyserArgs, and the local
            // 473 socket is opened or closed to match AnalyserOn.
            if (funcCode == KFFuncCodes.KFAnalRK237_Resp) {
                // Return comms  analyser mode
                var args = new KfSetCommsAnalyserArgs();
                args.FromBytes(message.Message);
                if (args.AnalyserOn) {
                    _manager.Open473Port();
                }
                else {
                    _manager.Close473Port();
                }
            }

            // A connection is registered with its first message, and again after ClearConnections
            // has emptied the list.
            lock (_connections) {
                if (!_connections.Contains(message.Connection)) {
                    _connections.Add(message.Connection);
                    WriteConnections();
                }
            }
            lock (_messages) {
                _messages.Enqueue(message);
            }
        }

        #endregion

        #region Private Methods

        private void ClearConnections() {
            lock (_connections) {
                _connections.Clear();
                _lastSender.Clear();
                WriteConnections();
            }
        }

        /// <summary>
        /// Closes the base sockets, then the 473 socket while _localEndPoints still exists, then
        /// spins in 1 ms steps until the thread leaves its loop and clears _commThread.
        /// </summary>
        private void ClosePorts() {
            _logger.Trace("Closing ports");
            _running = false;
            if (_sockets != null) {
                for (int i = 0; i < BASENUMPORTS; i++) {
                    _sockets[i].Close();
                    _sockets[i] = null;
                }
            }
            Close473Port();
            _localEndPoints = null;
            ClearConnections();
            _sockets = null;
            if (_commThread != null) {
                while (_commThread != null) {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// TimedOut is cleared at the start of each pass, so only a timeout during this pass ends
        /// the wait. A rethrown exception stays unhandled on this thread.
        /// </summary>
        private void CommThread() {
            try {
                _running = true;
                bool sent = false;

                while (_running) {
                    if (_sockets != null) {
                        TimedOut = false;
                        if (_running) {
                            sent = Send();
                        }

                        if (sent) {
                            Wait();
                        }

                        if (_running) {
                            Receive();
                        }
                    }
                    if (_running) {
                        // ie is running need to sleep wo losing cup
                        Thread.Sleep(10);
                    }
                }
                _commThread = null;
            }
            catch (Exception ex) {
                _logger.ErrorException("Exception in comm thread.", ex);
                throw;
            }
        }

        /// <summary>
        /// True when any of the first NumPorts sockets reports data; every socket is checked.
        /// </summary>
        private bool DataAvailable() {
            bool rc = false;
            if (_sockets != null) {
                for (int i = 0; i < NumPorts; i++) {
                    if (_sockets != null && _sockets[i] != null
                        && HasData(_sockets[i])
                        ) {
                        rc = true;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Needs more than 8 queued bytes; for example, a single pending 6-byte datagram reads as
        /// no data. A closed or disposed socket counts as empty because other threads close sockets
        /// while this one polls.
        /// </summary>
        private static bool HasData(Socket socket) {
            try {
                return socket != null && socket.Available > 8;
            }
            catch (ObjectDisposedException) {
                return false;
            }
            catch (SocketException) {
                return false;
            }
        }

        /// <summary>
        /// This opens the port that receives response packets from ...xxx473 connections.
        /// </summary>
        private void Open473Port() {
            // Binds only when the socket is missing or unbound, and relies on OpenPorts having
            // created both arrays.
            if (_sockets[BASENUMPORTS] == null || !_sockets[BASENUMPORTS].IsBound) {
                _localEndPoints[BASENUMPORTS] = new IPEndPoint(IPAddress.Any, 473);
                _sockets[BASENUMPORTS] = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                                                    ProtocolType.Udp);
                _sockets[BASENUMPORTS].Bind(_localEndPoints[BASENUMPORTS]);
                _sockets[BASENUMPORTS].ReceiveTimeout = _timeout;
                NumPorts = BASENUMPORTS + 1;
            }
        }

        /// <summary>
        /// Does nothing while _sockets exists. Any failure sets _sockets to null, which stops
        /// StartCommThread from starting the thread; the result reports whether the sockets exist.
        /// </summary>
        private bool OpenPorts() {
            try {
                if (_sockets == null) {
                    _sockets = new Socket[BASENUMPORTS + 1]; // last one is for 473 
                    _localEndPoints = new EndPoint[BASENUMPORTS + 1];
                    // note: Port NumPorts - 2 is the reply port, and port NumPorts - 1 is the port that
                    // receives responses for ...xxx473 comms analysers.
                    for (int i = 0; i < BASENUMPORTS; i++) {
                        _localEndPoints[i] = new IPEndPoint(IPAddress.Any, 0);
                        _sockets[i] = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                                                 ProtocolType.Udp);
                        _sockets[i].Bind(_localEndPoints[i]);
                        _sockets[i].ReceiveTimeout = _timeout;
                    }
                }
            }
            catch (Exception ex) {
                _sockets = null;
                _logger.ErrorException("Exception while opening ports.", ex);
            }
            return _sockets != null;
        }

        private bool Receive() {
            bool bResult = false;
            UdpConnection conn = null;
            for (int i = 0; i < NumPorts && _sockets != null && _sockets.Length >= NumPorts; i++) {
                Socket socket = _sockets[i];
                if (HasData(socket))
                {
                    try {
                        // Reads one datagram of up to 1024 bytes; byte 6 is taken as the function
                        // code.
                        int bytesReceived = socket.ReceiveFrom(_buffer, ref _endPoint);
                        var funcCode = (int)_buffer[6];
                        int msgNumber = (_buffer[5] & 0xF0) >> 4;
                        if (msgNumber == 0) {
                            msgNumber = _buffer[5] & 0x0F;
                        }
                        if (Enum.IsDefined(typeof(KFFuncCodes), funcCode)) {
                            var func = (KFFuncCodes)funcCode;
                            conn = FindConnection(_endPoint, func, msgNumber);
                            if (conn != null) {
                                // The timer is stopped before processing. If the connection does
                                // not accept the packet, the timer restarts with a full Timeout
                                // and the connection keeps waiting.
                                conn.DisposeTimeoutTimer();
                                if (func == KFFuncCodes.KFUnpromptedMessage) {
                                    bResult = conn.ProcessUnpromptedMessage(_buffer, bytesReceived);
                                }
                                else {
                                    // Replies are handed over with the connection's current
                                    // MessageNumber, not a number read from the packet.
                                    bResult = conn.ProcessMessage(true, conn.MessageNumber, _buffer,
                                                                  bytesReceived);
                                }
                                if (!bResult) {
                                    conn.StartTimeoutTimer();
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        _logger.ErrorException("Exception in receive.", ex);
                        bResult = false;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// The last-sender entry is removed only if it still points to this connection, because
        /// another connection to the same address may have sent since. Emptying the list closes all
        /// ports and stops the thread.
        /// </summary>
        internal void RemoveConnection(UdpConnection udpConnection) {
            lock (_connections) {
                if (_connections.Contains(udpConnection)) {
                    _connections.Remove(udpConnection);
                    WriteConnections();
                }
                if (_lastSender.ContainsKey(udpConnection.IpAddress)) {
                    UdpConnection tmp = _lastSender[udpConnection.IpAddress];
                    if (tmp == udpConnection) {
                        _lastSender.Remove(udpConnection.IpAddress);
                    }
                }
            }
            if (_connections.Count == 0) {
                ClosePorts();
            }
        }

        /// <summary>
        /// Sends at most one queued message per pass. GetPreferredPortIndex also chose the remote
        /// port in OpenPort, so socket 0 sends to 4058 targets and socket 1 to 473 targets. An
        /// index of -1 skips the send, and the dequeued message is dropped.
        /// </summary>
        private bool Send() {
            bool rc = false;
            UdpMessage msg = null;
            lock (_messages) {
                if (_messages.Count > 0) {
                    msg = _messages.Dequeue();
                }
            }
            if (msg != null) {
                UdpConnection conn = msg.Connection;

                try {
                    int index = GetPreferredPortIndex(conn);
                    if (index >= 0 && msg != null && msg.Message != null
                        && conn != null && conn.RemoteIPEndPoint != null) {
                        int bytesSent = _sockets[index].SendTo(
                            msg.Message, conn.RemoteIPEndPoint);
                        // The connection's timeout starts only after SendTo returns.
                        conn.StartTimeoutTimer();
                        UpdateLastSender(conn);
                        rc = true;
                    }
                }
                catch (Exception ex) {
                    _logger.ErrorException("Exception while sending.", ex);
                }
            }
            return rc;
        }

        /// <summary>
        /// Starts a thread only when the sockets are open and no thread is recorded.
        /// </summary>
        private void StartCommThread() {
            if (OpenPorts() && _commThread == null) {
                _commThread = new Thread(CommThread);
                _commThread.Start();
            }
        }

        /// <summary>
        /// Uses the _connections lock, which FindConnection also takes, so a lookup never sees the
        /// entry removed but not yet re-added.
        /// </summary>
        private void UpdateLastSender(UdpConnection conn) {
            string ip = conn.IpAddress;
            lock (_connections) {
                if (_lastSender.ContainsKey(ip)) {
                    _lastSender.Remove(ip);
                }
                _lastSender.Add(ip, conn);
            }
        }

        /// <summary>
        /// Waits up to 1000 × 10 ms (about 10 s). If that runs out, or a connection's
        /// TimeoutCatcher sets TimedOut, every connection and last-sender entry is forgotten;
        /// connections rejoin when they next queue a message.
        /// </summary>
        private void Wait() {
            int i = 0;
            while (i < 1000 && !TimedOut && !DataAvailable()) {
                Thread.Sleep(10);
                i++;
            }
            if (i >= 1000 || TimedOut) {
                ClearConnections();
            }
        }

        private void WriteConnections() {
            lock (_connections) {
                foreach (UdpConnection conn in _connections) {
                    conn.Write();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs prepared packet bytes with the connection whose remote endpoint receives them and
    /// whose timer starts after the send.
    /// </summary>
    public class UdpMessage {
        public UdpConnection Connection;
        public byte[] Message;
    }
}
