/*
 * Runs a state machine of steps defined by workflow rules. Begin validates the rules, lays out
 * progress weights, stores the listener and runs the rules' OnBegin actions. TransitionTo leaves
 * the current step and enters a new one built by the rules with its own timer. Exit leaves the
 * step, stores the result and notifies the listener. CurrentStep holds a NullStep whenever the
 * workflow is idle, which is how Begin detects a second start. SyncRoot serialises step changes,
 * and step progress is rolled up into a workflow-wide fraction before being passed to the
 * listener.
 */
using System;
using NLog;
using IxvoRio.NWorkflow.DotNetInterop;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Steps;

namespace IxvoRio.NWorkflow
{
    internal class Workflow<T> : IWorkflowRunner<T>, IActivityListener<T>, IStepProgressListener, IWorkflow<T>
    {
        private readonly Logger _logger;
        private readonly WorkflowProgressMonitor<T> _workflowProgress;
        /// <summary>
        /// A reference comparison of CurrentStep with this instance tells whether the workflow is
        /// running.
        /// </summary>
        private readonly NullStep _nullStep = new NullStep();
        private readonly string _name;
        private readonly IWorkflowRules<T> _rules;
        private IActivityListener<T> _listener;

        public Workflow(string name, IWorkflowRules<T> rules, ITimerFactory timerFactory = null)
        {
            _name = name;
            _rules = rules;
            // Without a factory, timers are real System.Timers.Timer instances.
            TimerFactory = timerFactory ?? new DotNetTimerFactory();
            SyncRoot = new object();
            CurrentStep = _nullStep;
            _workflowProgress = new WorkflowProgressMonitor<T>(_rules.Progress);
            // Spaces in the name become underscores in the logger name.
            _logger = LogManager.GetLogger(string.Format("NWorkflow.Workflow({0})", _name.Replace(' ', '_')));
        }

        public T Result { get; private set; }

        /// <summary>
        /// This takes no lock, so the event goes to whichever step is current when the property is
        /// read.
        /// </summary>
        public void FireEvent(object eventValue)
        {
            CurrentStep.OnEventFired(eventValue);
        }

        public void Begin(IActivityListener<T> listener)
        {
            lock (SyncRoot)
            {
                if (!ReferenceEquals(_nullStep, CurrentStep))
                {
                    throw new WorkflowAlreadyStartedException();
                }
                // Validation comes first, so invalid rules throw before weights are laid out or
                // the listener is stored.
                _rules.Validate();
                Progress.UpdateWeights(Progress.StartingWeight);
                _listener = listener;
                // OnBegin runs inside the lock. Because Monitor locks are re-entrant, its actions
                // can call TransitionTo or Exit on the same thread.
                _rules.OnBegin.Run();
            }
        }

        public void Cancel()
        {
            lock (SyncRoot)
            {
                // The rules are stopped first, then the step is aborted. Returning to the idle
                // step lets Begin be called again.
                _rules.Stop();
                CurrentStep.Abort();
                CurrentStep = _nullStep;
            }
        }

        public void OnEvent(object value)
        {
            FireEvent(value);
        }

        public IWorkflow<T> AddPrecondition<TCondition>(IActivity<TCondition> activity, TCondition grantValue, T onDeniedValue)
        {
            return new ConditionalRunWorkFlowRules<TCondition, T>(activity, this, grantValue, onDeniedValue).CreateWorkflow("", TimerFactory);
        }

        public IWorkflow<T> DecorateWith(IActivity<T> activity, IActivityListener<T> listener)
        {
            return new WorkFlowRulesActivityDecorator<T>(activity, this, listener).CreateWorkflow("", TimerFactory);
        }

        /// <summary>
        /// End cancels first, so a running step is aborted. Result holds the value from the last
        /// Exit, or default(T) if Exit never ran.
        /// </summary>
        public T End()
        {
            Cancel();
            return Result;
        }

        public IProgress Progress
        {
            get
            {
                return _workflowProgress;
            }
        }

        public ITimerFactory TimerFactory { get; private set; }

        public object SyncRoot { get; private set; }

        public void Exit(T result)
        {
            lock (SyncRoot)
            {
                CurrentStep.Leave();
                CurrentStep = _nullStep;
                Result = result;
            }
            // The listener is notified after the lock is released, and Exit relies on Begin having
            // stored it.
            _listener.OnCompleted(this);
        }

        public void TransitionTo(string destinationStep)
        {
            _logger.Debug("Transition to '{0}'.", destinationStep);
            IStep newStep = null;
            lock (SyncRoot)
            {
                CurrentStep.Leave();
                // Each entry into a step gets a fresh step object and a fresh timer, both created
                // by name. Workflow progress is pointed at the new step's progress while still
                // under the lock.
                newStep = CurrentStep = _rules.GetStep(destinationStep, TimerFactory.Create(destinationStep));
                Progress.Inner = CurrentStep.Progress;
            }
            // Enter runs outside the lock, after CurrentStep already points to the new step, so
            // actions run on entry see it as current.
            newStep.Enter();
        }

        void IActivityListener<T>.OnProgress(IActivityProgress progress)
        {
            var progressInfo = new ProgressInfo
                               {
                                   Completed = progress.Completed,
                                   Message = progress.Message
                               };
            // The activity's report is stored as a snapshot under the current step. Setting
            // Completed then runs the step monitor's delta filter and trigger logic.
            CurrentStep.Progress.Inner = progressInfo;
            CurrentStep.Progress.Completed = progress.Completed;
        }

        void IActivityListener<T>.OnCompleted(IActivity<T> activity)
        {
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress stepProgress)
        {
            // When the reporting name differs from the current step's, the report is nested under
            // the current step's progress and copied into its Completed. That copy can produce a
            // further report for the current step. Otherwise the report becomes the workflow's
            // inner progress directly.
            if (!string.Equals(CurrentStep.Name, stepName, StringComparison.InvariantCulture))
            {
                _workflowProgress.Inner = CurrentStep.Progress;
                CurrentStep.Progress.Inner = stepProgress;
                CurrentStep.Progress.Completed = stepProgress.Completed;
            }
            else
            {
                _workflowProgress.Inner = stepProgress;
            }
            var totalCompleted = _rules.Progress.TotalCompleted;
            // Example: 3 completed out of a workflow Total of 12 gives 0.25. A total completed of
            // zero or less leaves the previous fraction unchanged.
            if (totalCompleted > 0)
            {
                _workflowProgress.Completed = totalCompleted / Progress.Total;
            }
            ((IStepProgressListener) _listener).OnProgress(stepName, _workflowProgress);
        }

        public IStep CurrentStep { get; set; }
    }

    namespace Exceptions
    {
        public class WorkflowAlreadyStartedException : WorkflowException
        {
            public WorkflowAlreadyStartedException()
            {
            }
        }
    }
}
