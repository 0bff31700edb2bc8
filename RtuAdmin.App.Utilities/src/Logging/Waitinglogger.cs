using Zalnemex.Utilities.Logging;
using System;
using System.Diagnostics;

namespace RtuAdmin.App.Utilities.Logging
{
    /// <summary>
    /// Logs "Waiting for &lt;scope&gt;" at most once per period. Call Tick from a wait loop.
    /// </summary>
    public class WaitingLogger : IDisposable
    {
        private readonly TimeSpan _reportPeriod;
        private readonly string _scope;
        private readonly ILogger _logger;
        private readonly Stopwatch _stopwatch;

        public WaitingLogger(TimeSpan reportPeriod, string scope, ILogger logger)
        {
            _reportPeriod = reportPeriod;
            _scope = scope;
            _logger = logger;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }
        public void Dispose()
        {
            _stopwatch.Stop();
        }

        public void Tick()
        {
            // Tick must be called; no message is logged on its own, however long the wait.
            if (_stopwatch.Elapsed >= _reportPeriod)
            {
                _logger.Debug("Waiting for {0}", _scope );
                _stopwatch.Restart();
            }

        }

    }
}
