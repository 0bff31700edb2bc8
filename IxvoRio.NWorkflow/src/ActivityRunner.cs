/*
 * Connects one activity to the workflow runner. Start records the runner's current step and begins
 * the activity with this object as its listener. OnCompleted passes the activity's result to that
 * step only if the runner is still on it. Progress callbacks are forwarded to the runner, and
 * events go straight to the activity. The running flag stops a second Start and makes a completion
 * after Cancel do nothing.
 */
using System;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Steps;

namespace IxvoRio.NWorkflow
{
    public class ActivityRunner<T, TResult> : IActivityListener<TResult>, IStepProgressListener
    {
        private readonly IActivity<TResult> _activity;
        private readonly IWorkflowRunner<T> _workflowRunner;
        private bool _running;
        /// <summary>
        /// This is the step that was current when Start ran. A completion that arrives after a
        /// transition is dropped, because the runner's current step no longer matches it.
        /// </summary>
        private IStep _step;

        public ActivityRunner(IActivity<TResult> activity, IWorkflowRunner<T> workflowRunner)
        {
            _activity = activity;
            _workflowRunner = workflowRunner;
        }

        private object SyncRoot
        {
            get { return _activity.SyncRoot; }
        }

        /// <summary>
        /// Forwards to the runner, which must also implement IActivityListener&lt;T&gt; or the cast
        /// throws.
        /// </summary>
        public void OnProgress(IActivityProgress progress)
        {
            ((IActivityListener<T>) _workflowRunner).OnProgress(progress);
        }
        void IActivityListener<TResult>.OnCompleted(IActivity<TResult> activity)
        {
            lock (SyncRoot)
            {
                // A completion after Cancel, or a repeated completion, is ignored.
                if (!_running)
                {
                    return;
                }
                _running = false;
                if (ReferenceEquals(_workflowRunner.CurrentStep, _step))
                {
                    _step.SetResult(_activity.End());
                }
            }
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            ((IStepProgressListener) _workflowRunner).OnProgress(stepName, progress);
        }

        public void Start()
        {
            lock (SyncRoot)
            {
                if (_running)
                {
                    throw new WorkflowException("Attempt to start an activity that is currently running.");
                }
                _running = true;
                _step = _workflowRunner.CurrentStep;
                _activity.Begin(this);
            }
        }

        public void Cancel()
        {
            // Cancel on a runner that is not running does nothing. Clearing the flag before
            // cancelling makes any later completion callback a no-op.
            if (!_running)
            {
                return;
            }
            _running = false;
            _activity.Cancel();
        }

        public void OnEvent(object obj)
        {
            _activity.OnEvent(obj);
        }
    }
}
