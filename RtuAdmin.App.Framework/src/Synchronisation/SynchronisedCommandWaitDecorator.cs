/*
 * Decorates a command so another thread can block until it has executed. Every member except Wait
 * forwards to the inner command; Execute also signals an event that Wait blocks on.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Synchronisation
{
    public class SynchronisedCommandWaitDecorator : ISynchronisedCommand, IQueuedOperation
    {
        readonly ISynchronisedCommand _inner;
        /// <summary>
        /// A manual-reset event stays signalled once set, so any Wait after execution returns at
        /// once.
        /// </summary>
        readonly ManualResetEvent _semaphore = new ManualResetEvent(false);
        readonly ILogger _logger;

        public SynchronisedCommandWaitDecorator(ISynchronisedCommand inner, ILogger logger)
        {
            _inner = inner;
            _logger = logger;
        }

        public override string ToString() {
            return _inner.ToString();
        }

        public void Wait()
        {
            var sw = new Stopwatch();
            sw.Start();
            // Never times out: every 5 minutes without completion it logs a warning with the
            // elapsed minutes and the current stack trace, then waits again.
            while (!_semaphore.WaitOne(TimeSpan.FromMinutes(5)))
            {
                _logger.Warn("Waiting {0} minutes for command to complete. {1}", (int) sw.Elapsed.TotalMinutes, Environment.StackTrace);
            }
            sw.Stop();
        }

        public CommandQueuePriority Priority {
            get { return _inner.Priority; }
        }

        public bool CanExecute {
            get { return _inner.CanExecute; }
        }

        public void Execute() {
            try
            {
                _inner.Execute();
            }
            finally
            {
                // Signals in finally so waiters are released even when the inner command throws.
                _semaphore.Set();
            }
        }

        public bool TokenEquals(object other) {
            return _inner.TokenEquals(other);
        }

        public override int GetHashCode() {
            // Delegates to the inner command so the decorator hashes the same as what it wraps.
            return _inner != null ? _inner.GetHashCode() : 0;
        }
    }
}
