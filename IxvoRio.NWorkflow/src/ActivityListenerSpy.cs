/*
 * Wraps an activity so that a second "spy" listener receives the same progress and completion
 * callbacks as the listener given to Begin. Begin stores the caller's listener and registers the
 * wrapper itself with the inner activity, so each callback passes through here and goes to the spy
 * first, then to the stored listener. End, Cancel, OnEvent and SyncRoot pass straight to the inner
 * activity. Begin must run before any callback arrives, because _listener stays null until then.
 */
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    public class ActivityListenerSpy<T> : IActivity<T>, IActivity, IActivityListener<T>, IStepProgressListener
    {
        private readonly IActivity<T> _inner;
        private readonly IActivityListener<T> _spyListener;
        /// <summary>
        /// Set by Begin. Callbacks forward to it after the spy.
        /// </summary>
        private IActivityListener<T> _listener;

        public ActivityListenerSpy(IActivity<T> inner, IActivityListener<T> spyListener)
        {
            _inner = inner;
            _spyListener = spyListener;
        }

        public T End()
        {
            return _inner.End();
        }

        public object SyncRoot => _inner.SyncRoot;

        public void Begin(IActivityListener<T> listener)
        {
            _listener = listener;
            // The wrapper registers itself in place of the caller's listener, which is what lets
            // it duplicate each callback.
            _inner.Begin(this);
        }

        public void Cancel()
        {
            _inner.Cancel();
        }

        public void OnEvent(object value)
        {
            _inner.OnEvent(value);
        }

        public void OnProgress(IActivityProgress progress)
        {
            _spyListener.OnProgress(progress);
            _listener.OnProgress(progress);
        }

        /// <summary>
        /// Both listeners are cast at call time, so each must also implement IStepProgressListener
        /// or an InvalidCastException is thrown.
        /// </summary>
        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            ((IStepProgressListener)_spyListener).OnProgress(stepName, progress);
            ((IStepProgressListener)_listener).OnProgress(stepName, progress);
        }

        void IActivityListener<T>.OnCompleted(IActivity<T> activity)
        {
            _spyListener.OnCompleted(activity);
            _listener.OnCompleted(activity);
        }
    }
}
