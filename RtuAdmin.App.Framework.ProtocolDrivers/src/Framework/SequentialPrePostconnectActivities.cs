/*
 * Runs a fixed list of activities one after another as a single pre- or post-connect activity. The
 * constructor queues them in order, and Begin and each successful completion dequeue and start the
 * next. The first outcome other than Succeeded stops the chain and is passed to the listener.
 * SetContext hands the data channel to each queued child that is a post-connect activity, so it
 * must run before Begin removes any from the queue.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework
{
    using System.Collections.Generic;
    using App.Framework.DataChannels;
    using App.Framework.DataChannels.Workflows;
    using IxvoRio.NWorkflow;
    using IxvoRio.NWorkflow.ProgressMonitoring;
    using global::Zalnemex.Utilities.Logging;


    public class SequentialPrePostconnectActivities : IPreconnectActivity,
        IActivityListener<Outcome>, IStepProgressListener, IPostconnectActivity
    {
        private readonly ILogger _logger;
        private readonly Queue<IActivity<Outcome>> _queue;
        private IActivity<Outcome> _inner;
        private IActivityListener<Outcome> _listener;
        private Outcome _result;

        public SequentialPrePostconnectActivities(string name, ILogger logger, params IActivity<Outcome>[] activities)
        {
            _logger = logger;
            Name = name;
            _queue = new Queue<IActivity<Outcome>>(activities);
            // The queue itself serves as the lock object exposed to callers.
            SyncRoot = _queue;
        }

        void IActivityListener<Outcome>.OnCompleted(IActivity<Outcome> activity)
        {
            // For example, with A, B and C queued: A succeeds, so B starts; B fails, so the
            // listener is told at once, C never starts and End returns B's outcome.
            _result = _inner.End();
            if (_result == Outcome.Succeeded)
            {
                BeginNext();
                return;
            }
            _listener.OnCompleted(this);
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            _listener.OnProgress(stepName, progress);
        }

        void IActivityListener<Outcome>.OnProgress(IActivityProgress progress)
        {
            _listener.OnProgress(progress);
        }

        #region Implementation of IPreconnectActivity and IPostconnectActivity

        public Outcome SetContext(IDataChannel dataChannel)
        {
            foreach (var activity in _queue)
            {
                var postconnectActivity = activity as IPostconnectActivity;
                if (postconnectActivity != null)
                {
                    postconnectActivity.SetContext(dataChannel);
                }
            }
            return Outcome.Succeeded;
        }

        #endregion

        #region Implementation of IActivity<Outcome>

        public void Begin(IActivityListener<Outcome> listener)
        {
            _listener = listener;
            BeginNext();
        }

        public void Cancel()
        {
            // Cancel and OnEvent go only to the activity currently running.
            _inner.Cancel();
        }

        public Outcome End()
        {
            return _result;
        }

        public string Name { get; private set; }

        public void OnEvent(dynamic value)
        {
            _inner.OnEvent(value);
        }

        public dynamic SyncRoot { get; private set; }

        #endregion

        private void BeginNext()
        {
            // An empty queue after the last success completes with that Succeeded outcome; with no
            // activities at all, Begin completes at once.
            if (_queue.Count > 0)
            {
                _inner = _queue.Dequeue();
                _inner.Begin(this);
                return;
            }
            _listener.OnCompleted(this);
        }
    }
}
