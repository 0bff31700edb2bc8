using System;
using System.Diagnostics;

namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// Logs how long a using-scope took, through the log method given, e.g.
    /// <c>using (new ScopeTimeLogger(_logger.Debug, "Loading"))</c>.
    /// </summary>
    public class ScopeTimeLogger : IDisposable
    {
        private readonly Action<string, object[]> _logMethod;
        private readonly string _what;
        private readonly Stopwatch _stopwatch;

        public ScopeTimeLogger(Action<string, object[]> logMethod, string what)
        {
            _logMethod = logMethod;
            _what = what;
            _stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            _logMethod("{0} took {1} ms.", new object[] {_what, _stopwatch.ElapsedMilliseconds});
        }
    }
}
