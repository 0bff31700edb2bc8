using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Passes changes on to the inner broadcaster. While suspended the changes are held, and on the
    /// last Resume the latest held state is broadcast once.
    /// </summary>
    public class StateBroadcaster<T> : IStateBroadcaster<T>
    {
        private readonly IChangedBroadcaster<T> _inner;
        private int _suspendCount;
        private bool _changedWhileSuspended;
        private T _lastState;

        public StateBroadcaster(IChangedBroadcaster<T> inner)
        {
            _inner = inner;
        }

        public void OnChange(T state)
        {
            if (_suspendCount > 0)
            {
                _lastState = state;
                _changedWhileSuspended = true;
                return;
            }
            _inner.OnChange(state);
        }

        public void AddListener(IChangeListener<T> listener)
        {
            _inner.AddListener(listener);
        }

        public void RemoveListener(IChangeListener<T> listener)
        {
            _inner.RemoveListener(listener);
        }

        public void Close()
        {
            _inner.Close();
        }

        public void Suspend()
        {
            _suspendCount++;
        }

        public void Resume()
        {
            if (_suspendCount == 0 || --_suspendCount > 0 || !_changedWhileSuspended)
            {
                return;
            }

            var state = _lastState;
            _changedWhileSuspended = false;
            _lastState = default(T);
            _inner.OnChange(state);
        }
    }
}
