/*
 * Wraps a serial port in a wait-then-send exchange. WaitSend starts a 300 ms polling timer and a
 * one-shot timeout timer, then sleeps in 50 ms steps until a result flag is set. Each poll reads
 * up to 256 chars into a rolling buffer, echoes them to Displayer, and scans the buffer for error
 * texts first and then for wait keys. A match stops polling and reports through KeyFound, which
 * WaitSend points at KeyReceiver to fill the shared result fields. The send string is written only
 * when the outcome is OKAY; a timeout instead reports TIMEOUT against the first key.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Zalnemex.Utilities;

namespace RtuAdmin.App.Utilities
{
    public class SerialExchange : SerialPort
    {
        #region Constants

        /// <summary>
        /// Largest number of chars read in one poll, and also how many of the oldest chars are
        /// dropped when the buffer grows too long.
        /// </summary>
        const int HALFMAXBUFFER = 256;
        /// <summary>
        /// Once the buffer passes 512 chars, its first 256 are removed, so text older than roughly
        /// this many chars can no longer be matched.
        /// </summary>
        const int MAXBUFFERLENGTH = 512;

        #endregion

        #region Delegates

        /// <summary>
        /// Receives the reported key, the outcome code, and a message. The message is the paired
        /// text of a matched error, empty for a key match, or "Timeout". On an error match or a
        /// timeout the key is the first wait key.
        /// </summary>
        public delegate void KeyFoundDelegate(string key, SerialExchangeError err, string message);
        /// <summary>
        /// Receives the shared read array together with the offset and count of the chars that are
        /// valid from the latest read.
        /// </summary>
        public delegate void SerialTerminalDelegate(char[] chars, int start, int len);

        #endregion

        #region Fields

        public ICancelable Canceler;
        public SerialTerminalDelegate Displayer;
        /// <summary>
        /// Outcome of the current exchange. WaitSend sets it to ERROR at the start, and KeyReceiver
        /// or the timeout overwrites it.
        /// </summary>
        SerialExchangeError _errCode;
        /// <summary>
        /// Makes CheckForData return at once when a timer tick arrives while the previous tick is
        /// still running.
        /// </summary>
        bool _isChecking;
        KeyFoundDelegate _keyFound;
        bool _keyReceived;
        string[] _keys;
        string _message = "";
        Timer _pollingTimer;
        TimerCallback _pollingTimerDelegate;
        bool _timedOut;
        Timer _timeoutTimer;
        TimerCallback _timeoutTimerDelegate;
        long _millisecs = -1L;
        /// <summary>
        /// Read target reused by every poll; its size equals the per-read cap.
        /// </summary>
        readonly char[] _chars = new char[HALFMAXBUFFER];
        /// <summary>
        /// Collects received text across polls until a match clears it.
        /// </summary>
        StringBuilder _buffer = new StringBuilder();
        string _receivedKey = "";

        #endregion

        #region Constructors

        public SerialExchange()
        {
        }

        public SerialExchange(string com, int baudRate, Parity parity,
            int databits, StopBits stopBits) :
                base(com, baudRate, parity, databits, stopBits)
        {
        }

        #endregion

        #region Properties

        public Pair[] Errors { get; set; }

        public KeyFoundDelegate KeyFound
        {
            get { return _keyFound; }
            set { _keyFound = value; }
        }

        public string[] Keys
        {
            get { return _keys; }
            set { _keys = value; }
        }

        #endregion

        #region Public methods

        public bool Canceled()
        {
            // True only when a Canceler is set and reports cancellation. WaitSend checks this on
            // every pass of its wait loop.
            var cancelled = (Canceler != null) && (Canceler.Canceled());
            return cancelled;
        }

        public void ClearBuffer()
        {
            // A new builder replaces the old one, so text consumed by one match cannot satisfy the
            // next exchange.
            _buffer = new StringBuilder("");
        }

        public void StartTimeoutTimer(long millisecs)
        {
            // Disposes any earlier timeout timer so that only one can fire.
            StopTimeout();

            _millisecs = millisecs;
            // Sets the port's DataReceived threshold to one byte; the reading itself is done by
            // the polling timer.
            this.ReceivedBytesThreshold = 1;
            this._timeoutTimerDelegate = SerialPortTimedOut;

            // Zero means no practical limit: it becomes 9,999,999 ms, about 2.8 hours.
            if (millisecs == 0)
            {
                millisecs = 9999999;
            }

            // A period of -1 makes the timer fire once.
            this._timeoutTimer = new System.Threading.Timer(this._timeoutTimerDelegate, null, millisecs, -1);
        }

        public SerialExchangeError WaitSend(string[] waitStrs, string sendStr, long timeoutMillisecs, Pair[] errors,
            out string message)
        {
            try
            {
                lock (this)
                {
                    // Resets the per-call state. The outcome starts as ERROR, so a cancel ends
                    // with ERROR and nothing is written. Any KeyFound delegate set by a caller is
                    // replaced here.
                    _keyReceived = false;
                    _timedOut = false;
                    _errCode = SerialExchangeError.ERROR;
                    _keyFound = KeyReceiver;
                    this.Keys = waitStrs;
                    this.Errors = errors;
                    this.StartPolling();
                    this.StartTimeoutTimer(timeoutMillisecs);

                    // The loop ends on a match, a cancel or a timeout, whichever comes first.
                    while (!_keyReceived && !this.Canceled() && !_timedOut)
                    {
                        Thread.Sleep(50);
                    }

                    this.StopPolling();
                    // Waits for any bytes already queued for output to drain before deciding
                    // whether to write.
                    while (this.BytesToWrite > 0)
                    {
                        Thread.Sleep(50);
                    }

                    // ERROR (an error text matched, or a cancel) and TIMEOUT both skip the write.
                    if (_errCode == SerialExchangeError.OKAY)
                    {
                        this.Write(sendStr);
                    }

                    // Makes the method return only after the output buffer is empty.
                    while (this.BytesToWrite > 0)
                    {
                        Thread.Sleep(50);
                    }

                    this.StopTimeout();
                    // On a cancel, _message keeps whatever the last KeyReceiver call stored,
                    // because it is not reset at the start.
                    message = _message;
                }

                var returnCode = this._errCode;
                return returnCode;
            }
            catch
            {
                throw;
            }
        }

        public SerialExchangeError WaitSend(SerialExchangeRequest request, out string message)
        {
            // Only these fields of the request are used; ProgressStr is not passed on.
            var code = this.WaitSend(request.WaitStrs, request.SendStr, request.Timeout, request.Errors, out message);
            return code;
        }

        #endregion

        #region Methods

        protected void CheckForData(object state)
        {
            // Runs on a thread-pool timer thread every 300 ms while polling is active.
            if (!_isChecking)
            {
                _isChecking = true;
                try
                {
                    if (this.BytesToRead > 0)
                    {
                        bool enough = false;
                        var len = this.BytesToRead;
                        if (this.BytesToRead > HALFMAXBUFFER)
                        {
                            len = HALFMAXBUFFER;
                        }

                        // Read can return fewer chars than requested.
                        var count = this.Read(_chars, 0, len);
                        if (count > 0)
                        {
                            _buffer.Append(_chars, 0, count);
                            if (this.Displayer != null)
                            {
                                this.Displayer(_chars, 0, count);
                            }

                            // Example: 500 buffered chars plus 256 newly read make 756, which is
                            // over 512, so 256 are removed and 500 remain.
                            if (_buffer.Length > MAXBUFFERLENGTH)
                            {
                                _buffer.Remove(0, HALFMAXBUFFER);
                            }

                            if ((_keys != null) && (_keyFound != null))
                            {
                                var str = _buffer.ToString();
                                var n = -1;
                                var code = SerialExchangeError.OKAY;
                                var message = "";

                                // Error texts take priority over keys. The first pair, in array
                                // order, whose text appears anywhere in the buffer wins, even when
                                // a key also appears.
                                if (Errors != null)
                                {
                                    foreach (var p in Errors)
                                    {
                                        n = str.LastIndexOf((string)p.Src);
                                        if (n >= 0)
                                        {
                                            n += p.Src.ToString().Length;
                                            message = (string)p.Dest;
                                            code = SerialExchangeError.ERROR;
                                            enough = true;
                                            break;
                                        }
                                    }
                                }

                                var index = -1;
                                // Keys are searched only when no error matched. The first key, in
                                // array order, found anywhere in the buffer wins, whatever its
                                // position.
                                if (n < 0)
                                {
                                    for (var i = 0; (i < Keys.Length) && (n < 0); i++)
                                    {
                                        n = str.LastIndexOf(Keys[i]);
                                        if (n >= 0)
                                        {
                                            index = i;
                                        }
                                    }

                                    if (n >= 0)
                                    {
                                        n += Keys[index].Length;
                                        message = "";
                                        code = SerialExchangeError.OKAY;
                                        enough = true;
                                    }
                                }

                                if (enough)
                                {
                                    this.StopPolling();
                                    // An error match sets no key index, so the first key is
                                    // reported.
                                    if (index < 0)
                                    {
                                        index = 0;
                                    }

                                    _keyFound(Keys[index], code, message);
                                    this.ClearBuffer();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    this.StopPolling();
                }
                finally
                {
                    _isChecking = false;
                }
            }
        }

        void KeyReceiver(string key, SerialExchangeError err, string message)
        {
            // Stores the outcome in the fields that WaitSend reads after its wait loop. Setting
            // _keyReceived is what ends that loop.
            _receivedKey = key;
            _errCode = err;
            _keyReceived = true;
            _message = message;
        }

        //Called on timeout.
        protected void SerialPortTimedOut(object state)
        {
            // Sets _timedOut so that WaitSend's loop exits, disposes both timers, and reports the
            // first key with a "Timeout" message.
            _timedOut = true;
            this.StopPolling();
            this.StopTimeout();
            _errCode = SerialExchangeError.TIMEOUT;
            _keyFound(Keys[0], _errCode, "Timeout");
        }

        protected void StartPolling()
        {
            _pollingTimerDelegate = CheckForData;
            // The first check runs 300 ms after the start, then every 300 ms.
            _pollingTimer = new Timer(_pollingTimerDelegate, null, 300, 300);
        }

        void StopPolling()
        {
            // The null check lets the poll callback, the timeout and WaitSend each call this
            // without conflict.
            if (_pollingTimer != null)
            {
                _pollingTimer.Dispose();
                _pollingTimer = null;
            }
        }

        void StopTimeout()
        {
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Dispose();
                _timeoutTimer = null;
            }
        }

        #endregion
    }
}
