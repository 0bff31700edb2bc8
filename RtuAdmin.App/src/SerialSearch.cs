/*
 * Probes serial ports for a responding RTU, giving each port its own thread that tries one baud
 * rate after another. MultiSearch and SoloSearch pass port names to DoSearch, which creates a
 * searcher per port, attaches the caller's callbacks and starts it. The thread calls Test for each
 * rate until a valid status reply arrives or Cancel stops it. It reports each attempt through
 * TellTestPort and the final outcome through TellFoundPort. Test and Cancel share the current
 * initialiser and requester, so a cancel can interrupt an attempt in progress.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.Kingfisher.Requests;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    public class SerialSearch
    {
        /// <summary>
        /// Trial order; every search starts with index 0, and FindTimeout pairs each rate with
        /// _timeout by index.
        /// </summary>
        private static readonly int[] _bps = new[]
        {
            9600, 19200, 57600, 115200, 38400, 4800, 2400, 1200
        };

        /// <summary>
        /// Milliseconds, e.g. 57600 is at index 2 so it gets 500.
        /// </summary>
        private static readonly int[] _timeout = new[]
        {
            1000, 1000, 500, 500, 1000, 1000, 1000, 2000, 4000
        };

        private readonly ILogger _logger;
        private bool _cancel;
        private string _com;
        private int _foundRtuAddress;
        /// <summary>
        /// Set only while Test runs, so Cancel called from another thread can reach the live
        /// attempt.
        /// </summary>
        private KfInitialiser _kf;
        private KfStatusRequest _requester;
        private int _startbps;
        private bool IsSearching;

        private SerialSearch(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A null collection counts as none searching.
        /// </summary>
        public static bool IsMultiSearching(IEnumerable<SerialSearch> searchers)
        {
            var result = false;
            if (searchers != null)
            {
                foreach (var searcher in searchers)
                {
                    if (searcher.IsSearching)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        public static void KillMultiSearch(IEnumerable<SerialSearch> searchers)
        {
            if (searchers != null)
            {
                foreach (var searcher in searchers)
                {
                    if (searcher.IsSearching)
                    {
                        searcher.Cancel();
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once with the started searchers; results come later on the search threads.
        /// </summary>
        public static List<SerialSearch> MultiSearch(SearchItem searchedDeleg, FoundItem foundDeleg, ILogger logger)
        {
            var ports = SerialPort.GetPortNames();
            return DoSearch(ports, searchedDeleg, foundDeleg, logger);
        }

        public static List<SerialSearch> SoloSearch(string port, SearchItem searchedDeleg, FoundItem foundDeleg,
            ILogger logger)
        {
            var ports = new[] {port};
            ports[0] = port;
            return DoSearch(ports, searchedDeleg, foundDeleg, logger);
        }

        /// <summary>
        /// Closing the port ends the attempt in progress, and _cancel stops the loop before another
        /// rate.
        /// </summary>
        private void Cancel()
        {
            if (_requester != null)
            {
                _requester.Cancel = true;
            }

            if (_kf != null)
            {
                _kf.ClosePort();
            }

            _cancel = true;
        }

        private static List<SerialSearch> DoSearch(IEnumerable<string> ports, SearchItem searchedDeleg,
            FoundItem foundDeleg, ILogger logger)
        {
            var result = new List<SerialSearch>();
            foreach (var port in ports)
            {
                var searcher = new SerialSearch(logger);
                searcher.TellFoundPort += foundDeleg;
                searcher.TellTestPort += searchedDeleg;
                // Every port starts at _bps[0], which SearchThread then skips in its loop.
                searcher.Search(port, _bps[0]);
                result.Add(searcher);
            }

            return result;
        }

        /// <summary>
        /// Unlisted rates get 2000 ms, e.g. 300 gives IndexOf -1.
        /// </summary>
        private int FindTimeout(int bps)
        {
            var timeOut = 2000;
            var index = Array.IndexOf(_bps, bps);
            if (index >= 0)
            {
                timeOut = _timeout[index];
            }

            return timeOut;
        }

        private void Search(string com, int startBps)
        {
            _com = com;
            _startbps = startBps;
            _cancel = false;
            new Thread(SearchThread) {Name = "SerialSearch.SearchTread"}.Start();
        }

        private void SearchThread()
        {
            IsSearching = true;

            var com = _com;
            var bps = _startbps;
            // Example: starting at 9600, failures lead to 19200, 57600, 115200, 38400, 4800, 2400
            // and 1200 in order, stopping at the first success or a cancel; bps then holds the
            // rate that answered.
            var found = Test(com, bps);

            for (var i = 0; i < _bps.Length && !found && !_cancel; ++i)
            {
                bps = _bps[i];
                if (bps != _startbps)
                {
                    found = Test(com, bps);
                }
            }

            // Without a listener nothing is reported; a null port and zeros signal that no rate
            // answered.
            if (TellFoundPort != null)
            {
                IsSearching = false;

                if (found)
                {
                    TellFoundPort(this, _foundRtuAddress, com, bps);
                }
                else
                {
                    TellFoundPort(this, 0, null, 0);
                }
            }

            IsSearching = false;
        }

        /// <summary>
        /// Opens the port at this rate, sends one status request with no retries and passes only on
        /// a valid response, recording the replying RTU address.
        /// </summary>
        private bool Test(string com, int bps)
        {
            var pass = false;

            var initParams = new KFInitParams();
            initParams.Bps = bps;
            initParams.ComPort = com;
            initParams.ConnType = ConnectionSetupType.SerialCOM;
            initParams.Timeout = FindTimeout(bps);
            initParams.ViaRTU = 0;
            initParams.TargetRTU = 0;
            initParams.SystemID = 174;
            initParams.RepeatRate = 0;
            initParams.InitRTU = 65535;
            initParams.Retries = 0;

            // Any exception, including one from Cancel closing the port, counts as no response.
            try
            {
                if (TellTestPort != null)
                {
                    TellTestPort(this, com, bps);
                }

                _kf = KfInitialiser.InitKF(initParams, ZenmezoLogger.GetRootLogger("Static.Protocols.KF"), true);

                if (_kf.Comm.Initialized)
                {
                    _requester = new KfStatusRequest(_kf.KFProt, _logger);
                    var args = _requester.GetArgs();

                    if (args != null &&
                        args.CommResult == global::Zalnemex.Protocols.Kf.KFPackets.RxResult.Valid_Response)
                    {
                        _foundRtuAddress = args.InitiatingRTU;
                        pass = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing here frees the port before the next rate reopens it.
                _requester = null;

                if (_kf != null)
                {
                    _kf.ClosePort();
                }

                _kf = null;
            }

            return pass;
        }

        public event FoundItem TellFoundPort;
        public event SearchItem TellTestPort;

        public delegate void FoundItem(SerialSearch searcher, int rtuAddress, string com, int bps);

        public delegate void SearchItem(SerialSearch searcher, string com, int bps);
    }
}
