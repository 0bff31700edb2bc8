/*
 * Fluent builder for what a step does. Each method wraps one operation in a callback and passes it
 * to the addAction delegate supplied by the caller, so nothing runs while the definition is being
 * built. The queued callbacks later act on the workflow rules or the runner's current step.
 * Starting an activity also registers the activity runner's OnEvent and Cancel with the step
 * rules, so events reach the activity and leaving the step cancels it. Most methods return a
 * ThenScope for chaining; the Invoke overloads return an InvokeThenScope tied to the gate they
 * created.
 */
using System;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.Steps.Gates;

namespace IxvoRio.NWorkflow.Scopes
{
    public class ActionScope<TResult, TStepResult>
    {
        private readonly Action<Action> _addAction;
        private readonly IStepRules<TStepResult> _rules;
        private readonly ISystemDefinition _system;
        private readonly IWorkflowRules<TResult> _workflowRules;
        private readonly IWorkflowRunner<TResult> _workflowRunner;
        /// <summary>
        /// The cap is Int32.MaxValue milliseconds, about 24.8 days, and StartTimer checks against
        /// it.
        /// </summary>
        private readonly TimeSpan _maximumTimeSpan = TimeSpan.FromMilliseconds(Int32.MaxValue);

        public ActionScope(IWorkflowRules<TResult> workflowRules, IStepRules<TStepResult> rules, Action<Action> addAction,
            IWorkflowRunner<TResult> workflowRunner, ISystemDefinition system)
        {
            _workflowRules = workflowRules;
            _rules = rules;
            _addAction = addAction;
            _workflowRunner = workflowRunner;
            _system = system;
        }

        /// <summary>
        /// The destination name is captured now and is resolved only when the queued action runs.
        /// </summary>
        public ThenScope<ActionScope<TResult, TStepResult>> TransitionTo(string destinationStep)
        {
            _addAction(() => _workflowRules.TransitionTo(destinationStep));

            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }

        public ThenScope<ActionScope<TResult, TStepResult>> Exit(TResult result)
        {
            _addAction(() => _workflowRules.Exit(result));

            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }

        /// <summary>
        /// One ActivityRunner is created per call. Its Start is queued, while OnEvent and Cancel
        /// are registered on the step rules right away. The same activity instance is therefore
        /// reused each time the step is entered.
        /// </summary>
        public ThenScope<ActionScope<TResult, TStepResult>> Start(IActivity<TStepResult> activity)
        {
            var activityRunner = new ActivityRunner<TResult, TStepResult>(activity, _workflowRunner);

            _addAction(activityRunner.Start);
            _rules.AddOnAnyEventAction(activityRunner.OnEvent);
            _rules.AddOnLeavingAction(activityRunner.Cancel);

            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }

        /// <summary>
        /// The activity is resolved once, at build time, so that one instance serves every entry
        /// into the step.
        /// </summary>
        public ThenScope<ActionScope<TResult, TStepResult>> StartActivity<T>()
            where T : IActivity<TStepResult>
        {
            return Start(_system.Get<T>());
        }

        /// <summary>
        /// Unlike StartActivity, this resolves the rules type and builds a new inner workflow each
        /// time the activity begins.
        /// </summary>
        public ThenScope<ActionScope<TResult, TStepResult>> StartInnerWorkflow<T>()
            where T : IWorkflowRules<TStepResult>
        {
            return Start(new DelayedActivityBuildActivity<T>(_system));
        }

        /// <summary>
        /// Defers building the inner workflow until Begin. End, Cancel and OnEvent rely on Begin
        /// having created it.
        /// </summary>
        private class DelayedActivityBuildActivity<T> : IActivity<TStepResult> where T : IWorkflowRules<TStepResult>
        {
            /// <summary>
            /// The static counter is shared by all instances of the same closed generic type. Its
            /// ids appear only in debug output.
            /// </summary>
            private static int NextId = 1;
            private readonly ISystemDefinition _system;
            private IWorkflow<TStepResult> _inner;
            private int _myId;
            private object _syncRoot;

            public DelayedActivityBuildActivity(ISystemDefinition system)
            {
                _system = system;
                _syncRoot = new object();
                _myId = NextId++;
            }

            public TStepResult End()
            {
                return _inner.End();
            }

            public object SyncRoot
            {
                get { return _syncRoot; }
                private set { _syncRoot = value; }
            }

            public void Begin(IActivityListener<TStepResult> listener)
            {
                System.Diagnostics.Debug.WriteLine($">> {_myId} - Begin");

                // Each Begin builds a fresh workflow from a newly resolved rules object, replacing
                // any earlier one.
                _inner = _system.Get<T>().CreateWorkflow("Name");
                _inner.Begin(listener);
            }

            public void Cancel()
            {
                System.Diagnostics.Debug.WriteLine($">> {_myId} - Cancel");

                _inner.Cancel();
            }

            public void OnEvent(object value)
            {
                _inner.OnEvent(value);
            }
        }

        /// <summary>
        /// Builds the inner workflow once, at definition time, using this runner's timer factory.
        /// </summary>
        public ThenScope<ActionScope<TResult, TStepResult>> Start(IWorkflowRules<TStepResult> rules)
        {
            var inner = rules.CreateWorkflow(rules.Name, _workflowRunner.TimerFactory);
            return Start(inner);
        }

        public ThenScope<ActionScope<TResult, TStepResult>> StartTimer(TimeSpan timeLimit)
        {
            // Example: TimeSpan.FromDays(30) exceeds the cap and throws at definition time. The
            // message reports the cap as 24 days, because the day count is truncated to an int.
            if (timeLimit > _maximumTimeSpan)
            {
                throw new WorkflowConfigurationException(String.Format("Maximum step time span is {0} days.", (int)_maximumTimeSpan.TotalDays));
            }
            // CurrentStep is read when the action runs, so the timer goes to whichever step is
            // active at that moment.
            _addAction(() => _workflowRunner.CurrentStep.StartTimer(timeLimit));
            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }

        public ThenScope<ActionScope<TResult, TStepResult>> Start(Func<System.Collections.Generic.IEnumerable<IWorkflow<Outcome>>> workflowsfactory)
        {
            // The result type is checked at run time because it cannot be constrained here. The
            // casts through object only restate types this check has shown to be equal.
            if (typeof(TStepResult) != typeof(Outcome))
            {
                throw new WorkflowConfigurationException(string.Format("A sequential run of workflows may only be started from a state with a {0} result type", typeof(Outcome).Name));
            }

            return Start((IActivity<TStepResult>)(object)new SequentialWorkflowsRunner((IStepRules<Outcome>)(object)_rules, workflowsfactory));
        }
        /// <summary>
        /// The function's value becomes the step result only if the same step is still current when
        /// the function returns.
        /// </summary>
        public ThenScope<ActionScope<TResult, TStepResult>> InvokeFunction(Func<TStepResult> func)
        {
            var stepSyncAction = new SynchronousFunctionGate<TResult, TStepResult>(func);
            _addAction(() => stepSyncAction.Invoke(_workflowRunner));

            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }

        /// <summary>
        /// The gate is passed on so that the returned scope can work with the same gate the queued
        /// action uses.
        /// </summary>
        public InvokeThenScope<TResult, TStepResult, ActionScope<TResult, TStepResult>> Invoke(Action action)
        {
            var stepSyncAction = new SynchronousActionGate<TResult>(action);
            _addAction(() => stepSyncAction.Invoke(_workflowRunner));

            return new InvokeThenScope<TResult, TStepResult, ActionScope<TResult, TStepResult>>(_workflowRules, _rules, this, stepSyncAction, _workflowRunner, _system);
        }

        public InvokeThenScope<TResult, TStepResult, ActionScope<TResult, TStepResult>> Invoke<T1>(Action<T1> action, T1 arg)
        {
            // The arguments are captured when the scope is built, not when the action runs.
            var stepSyncAction = new SynchronousActionGate<TResult>(() => action(arg));
            _addAction(() => stepSyncAction.Invoke(_workflowRunner));

            return new InvokeThenScope<TResult, TStepResult, ActionScope<TResult, TStepResult>>(_workflowRules, _rules, this, stepSyncAction, _workflowRunner, _system);
        }

        public InvokeThenScope<TResult, TStepResult, ActionScope<TResult, TStepResult>> Invoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            var stepSyncAction = new SynchronousActionGate<TResult>(() => action(arg1, arg2));
            _addAction(() => stepSyncAction.Invoke(_workflowRunner));

            return new InvokeThenScope<TResult, TStepResult, ActionScope<TResult, TStepResult>>(_workflowRules, _rules, this, stepSyncAction, _workflowRunner, _system);
        }

        public ThenScope<ActionScope<TResult, TStepResult>> FireEvent<T>(T value)
        {
            _addAction(() => _workflowRules.OnEventFired(value));

            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }

        public ThenScope<ActionScope<TResult, TStepResult>> SetResult(TStepResult result)
        {
            _addAction(() => _workflowRules.SetStepResult(result));

            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }

        public ThenScope<ActionScope<TResult, TStepResult>> Leave(TStepResult result)
        {
            _addAction(() => _workflowRules.LeaveStep(result));

            return new ThenScope<ActionScope<TResult, TStepResult>>(this);
        }
    }
}
