using System;
using System.Diagnostics;
using System.Threading;

namespace RtuAdmin.App.Framework.Files
{
    /// <summary>
    /// Waits for a condition, giving up once the time limit has passed.
    /// </summary>
    public class TimeLimiter
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(10);
        private readonly TimeSpan _limit;

        public TimeLimiter(TimeSpan limit)
        {
            _limit = limit;
        }

        /// <summary>
        /// Returns true once the condition holds, or false when the limit passes first.
        /// </summary>
        public bool RunTimerUntil(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed >= _limit)
                {
                    return false;
                }
                Thread.Sleep(PollInterval);
            }
            return true;
        }
    }
}
