using System;
using System.Collections.Generic;
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    /// <summary>
    /// Runs the workflows the factory gives, one after another, as a single activity. The run
    /// stops at the first workflow that does not succeed and ends with its outcome; when all
    /// succeed it ends Succeeded. The rules are those of the step that starts the run.
    /// </summary>
    public class SequentialWorkflowsRunner : IActivity<Outcome>, IActivityListener<Outcome>
    {
        private readonly Func<IEnumerable<IWorkflow<Outcome>>> _workflowsFactory;
        private IEnumerator<IWorkflow<Outcome>> _workflows;
        private IWorkflow<Outcome> _current;
        private IActivityListener<Outcome> _listener;
        private Outcome _result;

        public SequentialWorkflowsRunner(IStepRules<Outcome> rules, Func<IEnumerable<IWorkflow<Outcome>>> workflowsFactory)
        {
            _workflowsFactory = workflowsFactory;
            SyncRoot = new object();
        }

        public object SyncRoot { get; private set; }

        /// <summary>
        /// The factory is called on every Begin, so each run gets fresh workflows.
        /// </summary>
        public void Begin(IActivityListener<Outcome> listener)
        {
            lock (SyncRoot)
            {
                _listener = listener;
                _result = Outcome.Succeeded;
                _workflows = _workflowsFactory().GetEnumerator();
            }
            BeginNext();
        }

        public void Cancel()
        {
            IWorkflow<Outcome> current;
            lock (SyncRoot)
            {
                current = _current;
                _current = null;
                _result = Outcome.Cancelled;
            }
            if (current != null)
            {
                current.Cancel();
            }
        }

        public void OnEvent(object value)
        {
            var current = _current;
            if (current != null)
            {
                current.OnEvent(value);
            }
        }

        public Outcome End()
        {
            return _result;
        }

        void IActivityListener<Outcome>.OnCompleted(IActivity<Outcome> activity)
        {
            lock (SyncRoot)
            {
                // A workflow that finishes after a Cancel no longer counts.
                if (!ReferenceEquals(activity, _current))
                {
                    return;
                }
                _result = activity.End();
            }
            if (_result == Outcome.Succeeded)
            {
                BeginNext();
                return;
            }
            Complete();
        }

        void IActivityListener<Outcome>.OnProgress(IActivityProgress progress)
        {
            _listener.OnProgress(progress);
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            _listener.OnProgress(stepName, progress);
        }

        private void BeginNext()
        {
            IWorkflow<Outcome> next;
            lock (SyncRoot)
            {
                _current = next = _workflows.MoveNext() ? _workflows.Current : null;
            }
            if (next == null)
            {
                Complete();
                return;
            }
            next.Begin(this);
        }

        private void Complete()
        {
            lock (SyncRoot)
            {
                _current = null;
            }
            _listener.OnCompleted(this);
        }
    }
}
