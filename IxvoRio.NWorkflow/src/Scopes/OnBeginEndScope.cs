/*
 * Records an ordered list of start-up actions and replays them under the workflow rules' SyncRoot
 * lock. EnterStep queues a transition to the first step and may succeed once. Start queues
 * launching an activity, and Ensure queues a check that throws WorkflowException when it returns
 * false; each returns a ThenScope whose Then leads back here. Started activities are tracked until
 * their controller reports completion, and Stop cancels whatever is still tracked.
 */
using System;
using System.Collections.Generic;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Steps.Gates;

namespace IxvoRio.NWorkflow.Scopes
{
    public class OnBeginEndScope<T>
    {
        private readonly List<Action> _actions = new List<Action>();
        private readonly List<IActivity> _runningActivities = new List<IActivity>();
        private readonly IWorkflowRules _workflowRules;
        private string _initialStep;

        public OnBeginEndScope(IWorkflowRules workflowRules)
        {
            _workflowRules = workflowRules;
        }

        /// <summary>
        /// Read when an activity is actually started during Run, not when Start is called, so it
        /// must be set before Run.
        /// </summary>
        public IActivityListener<T> Runner { get; set; }

        public object SyncRoot
        {
            get { return _workflowRules.SyncRoot; }
        }

        public ThenScope<OnBeginEndScope<T>> EnterStep(string stepName)
        {
            // A second EnterStep throws; a null or empty name leaves _initialStep unset, so
            // another call is still allowed.
            if (!string.IsNullOrEmpty(_initialStep))
            {
                throw new WorkflowConfigurationException();
            }
            _initialStep = stepName;
            _actions.Add(() => _workflowRules.TransitionTo(stepName));
            return new ThenScope<OnBeginEndScope<T>>(this);
        }

        public ThenScope<OnBeginEndScope<T>> Start(IActivity<T> activity)
        {
            _actions.Add(() => StartActivity(activity));
            return new ThenScope<OnBeginEndScope<T>>(this);
        }

        private void StartActivity(IActivity<T> activity)
        {
            lock (SyncRoot)
            {
                _runningActivities.Add(activity);
                // The activity is tracked before Begin, so a completion reported from inside Begin
                // finds it to remove.
                activity.Begin(new ActivityLifecycleController<T>(activity, this, Runner));
            }
        }

        private void EnsureCondition(Func<bool> condition)
        {
            if (!condition())
            {
                throw new WorkflowException("Pre/post condition failed.");
            }
        }

        public void Run()
        {
            lock (SyncRoot)
            {
                // The whole replay holds the lock, so completion callbacks from other threads wait
                // until every action has run.
                foreach (Action action in _actions)
                {
                    action();
                }
            }
        }

        public void Stop()
        {
            lock (SyncRoot)
            {
                // Iterates a copy, since cancelling may lead OnCompleted to remove entries from
                // _runningActivities on this same thread.
                var runningActivities = new List<IActivity>(_runningActivities);
                foreach (IActivity activity in runningActivities)
                {
                    activity.Cancel();
                }
            }
        }

        public ThenScope<OnBeginEndScope<T>> Ensure(Func<bool> condition)
        {
            _actions.Add(() => EnsureCondition(condition));
            return new ThenScope<OnBeginEndScope<T>>(this);
        }

        /// <summary>
        /// Wraps the Runner listener for one activity: it forwards progress unchanged and removes
        /// the activity from the running list before forwarding completion.
        /// </summary>
        private class ActivityLifecycleController<T2> : IActivityListener<T2>, IStepProgressListener
        {
            private readonly IActivity _activity;
            private readonly IActivityListener<T2> _listener;
            private readonly OnBeginEndScope<T2> _onBeginScope;

            public ActivityLifecycleController(IActivity activity, OnBeginEndScope<T2> onBeginScope, IActivityListener<T2> listener)
            {
                _activity = activity;
                _onBeginScope = onBeginScope;
                _listener = listener;
            }

            /// <summary>
            /// Casts the listener to IStepProgressListener, so a Runner without that interface
            /// makes this throw InvalidCastException.
            /// </summary>
            public void OnProgress(string stepName, IProgress progress)
            {
                ((IStepProgressListener)_listener).OnProgress(stepName, progress);
            }

            public void OnProgress(IActivityProgress progress)
            {
                _listener.OnProgress(progress);
            }

            public void OnCompleted(IActivity<T2> activity)
            {
                lock (_onBeginScope.SyncRoot)
                {
                    _onBeginScope._runningActivities.Remove(_activity);
                }
                _listener.OnCompleted(activity);
            }
        }

        /// <summary>
        /// Validation rule that passes only once EnterStep has set a non-empty initial step; the
        /// rules argument is ignored.
        /// </summary>
        internal class HasInitialStepValidationRule : IValidationRule
        {
            private readonly OnBeginEndScope<T> _onBeginScope;

            public HasInitialStepValidationRule(OnBeginEndScope<T> onBeginScope)
            {
                _onBeginScope = onBeginScope;
            }

            public bool Validate<TResult>(WorkflowRules<TResult> rules)
            {
                return !string.IsNullOrEmpty(_onBeginScope._initialStep);
            }
        }
    }
}
