/*
 * Supplies timers backed by System.Timers.Timer. The factory wraps a fresh timer on each call. The
 * Timer class passes every member, including event subscriptions, straight through to the wrapped
 * instance.
 */
using System.Timers;

namespace IxvoRio.NWorkflow.DotNetInterop
{
    public class DotNetTimerFactory : ITimerFactory
    {
        /// <summary>
        /// stepName is not used. Each call returns a new, unstarted timer with default settings.
        /// </summary>
        public ITimer Create(string stepName)
        {
            return new Timer(new System.Timers.Timer());
        }
    }

    public class Timer : ITimer
    {
        private readonly System.Timers.Timer _inner;

        public Timer(System.Timers.Timer inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// Disposing the wrapper disposes the inner timer, which only this wrapper holds.
        /// </summary>
        public void Dispose()
        {
            _inner.Dispose();
        }

        public event System.EventHandler Disposed
        {
            // Handlers are attached to the inner timer, so the sender they receive is the inner
            // System.Timers.Timer, not this wrapper; the same holds for Elapsed.
            add { _inner.Disposed += value; }
            remove { _inner.Disposed -= value; }
        }

        public void BeginInit()
        {
            _inner.BeginInit();
        }

        public void Close()
        {
            _inner.Close();
        }

        public void EndInit()
        {
            _inner.EndInit();
        }

        public void Start()
        {
            _inner.Start();
        }

        public void Stop()
        {
            _inner.Stop();
        }

        public bool AutoReset
        {
            get { return _inner.AutoReset; }
            set { _inner.AutoReset = value; }
        }

        public bool Enabled
        {
            get { return _inner.Enabled; }
            set { _inner.Enabled = value; }
        }

        /// <summary>
        /// Interval is in milliseconds, as System.Timers.Timer defines it.
        /// </summary>
        public double Interval
        {
            get { return _inner.Interval; }
            set { _inner.Interval = value; }
        }

        public System.ComponentModel.ISynchronizeInvoke SynchronizingObject
        {
            get { return _inner.SynchronizingObject; }
            set { _inner.SynchronizingObject = value; }
        }

        public event ElapsedEventHandler Elapsed
        {
            add { _inner.Elapsed += value; }
            remove { _inner.Elapsed -= value; }
        }
    }
}
