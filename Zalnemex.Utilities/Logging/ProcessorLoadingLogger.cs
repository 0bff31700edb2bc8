using System;
using System.Diagnostics;

namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// Makes scopes that log when the work inside them takes longer than a limit in milliseconds.
    /// </summary>
    public class ProcessorLoadingLogger
    {
        private readonly ILogger _logger;

        public ProcessorLoadingLogger(ILogger logger)
        {
            _logger = logger;
        }

        public Scope Debug(string what, int limitMilliseconds)
        {
            return new Scope(_logger.Debug, what, limitMilliseconds);
        }

        public class Scope
        {
            private readonly Action<string, object[]> _logMethod;
            private readonly string _what;
            private readonly int _limitMilliseconds;

            public Scope(Action<string, object[]> logMethod, string what, int limitMilliseconds)
            {
                _logMethod = logMethod;
                _what = what;
                _limitMilliseconds = limitMilliseconds;
            }

            public IDisposable Enter()
            {
                return new Timing(this);
            }

            private class Timing : IDisposable
            {
                private readonly Scope _scope;
                private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

                public Timing(Scope scope)
                {
                    _scope = scope;
                }

                public void Dispose()
                {
                    _stopwatch.Stop();
                    if (_stopwatch.ElapsedMilliseconds > _scope._limitMilliseconds)
                        _scope._logMethod("{0} took {1} ms (limit {2} ms).",
                            new object[] {_scope._what, _stopwatch.ElapsedMilliseconds, _scope._limitMilliseconds});
                }
            }
        }
    }
}
