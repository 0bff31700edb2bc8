/*
 * Serves as the base for workflow definitions: a subclass overrides BuildWorkflow to add named
 * steps and begin/end actions. CreateWorkflow clears earlier state, creates a Workflow<TResult>
 * that becomes the runner, and only then calls BuildWorkflow. This order is required because every
 * step is constructed with the runner. At run time, TransitionTo, Exit, SetStepResult and
 * OnEventFired forward to the runner or its current step. Composite steps nest another rules
 * object's workflow, resolved from the system definition or from a subsystem built for it.
 */
using System;
using System.Collections.Generic;
using NDependencyInjection.interfaces;
using NLog;
using IxvoRio.NWorkflow.DotNetInterop;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Scopes;
using IxvoRio.NWorkflow.Steps;
using IxvoRio.NWorkflow.Validation;

namespace IxvoRio.NWorkflow
{
    public class WorkflowRules<TResult> : IWorkflowRules<TResult>, IWorkflowRules
    {
        private readonly Logger _logger;
        private readonly ISystemDefinition _system;
        private IWorkflowRunner<TResult> _runner;
        /// <summary>
        /// Step names are unique keys. A duplicate name makes Dictionary.Add throw, and AddStep
        /// reports that as a WorkflowConfigurationException.
        /// </summary>
        private readonly Dictionary<string, IStepRules> _stepsByName = new Dictionary<string, IStepRules>();
        private IWorkflow<TResult> _workflow;

        /// <summary>
        /// Only this constructor sets _system, which AddVariable, AddStep's steps and the
        /// composite-step overloads use.
        /// </summary>
        protected WorkflowRules(string name, ISystemDefinition system) : this(name)
        {
            this._system = system;
        }

        protected WorkflowRules(string name)
        {
            Name = name;
            SyncRoot = new object();
            Progress = new ProgressData();
            _logger = LogManager.GetLogger("NWorkflow");

            // These scopes get no runner here; CreateWorkflow replaces them before setting Runner.
            OnBegin = new OnBeginEndScope<TResult>(this);
            OnEnd = new OnBeginEndScope<TResult>(this);
        }

        private IWorkflowRunner<TResult> Runner
        {
            get { return _runner; }
            // Setting the runner also hands it to the begin and end scopes, which must already
            // exist when this runs.
            set
            {
                _runner = value;
                OnBegin.Runner = Runner;
                OnEnd.Runner = Runner;
            }
        }

        protected IWorkflow<TResult> Workflow
        {
            get { return _workflow; }
            private set { _workflow = value; }
        }

        /// <summary>
        /// A missing name surfaces as a WorkflowConfigurationException that wraps the original
        /// lookup exception.
        /// </summary>
        public IStepRules this[string stepName]
        {
            get
            {
                try
                {
                    return _stepsByName[stepName];
                }
                catch (Exception e)
                {
                    var message = string.Format("Exception while resolving step '{0}'.", stepName);
                    throw new WorkflowConfigurationException(message, e);
                }
            }
        }

        public IWorkflow<TResult> CreateWorkflow(string name)
        {
            return CreateWorkflow(name, new DotNetTimerFactory());
        }

        public IWorkflow<TResult> CreateWorkflow(string name, ITimerFactory timerFactory)
        {
            // BuildWorkflow adds the steps and begin actions again, so a second call starts empty.
            _stepsByName.Clear();
            Progress = new ProgressData();
            OnBegin = new OnBeginEndScope<TResult>(this);
            OnEnd = new OnBeginEndScope<TResult>(this);
            var workflow = new Workflow<TResult>(name, this, timerFactory);
            // Runner must be set before BuildWorkflow, because each Step constructor reads the
            // runner's TimerFactory.
            Runner = workflow;
            Workflow = workflow;
            BuildWorkflow();
            return workflow;
        }

        public object SyncRoot { get; private set; }

        public ProgressData Progress { get; private set; }

        public OnBeginEndScope<TResult> OnBegin { get; private set; }
        public OnBeginEndScope<TResult> OnEnd { get; private set; }

        public void TransitionTo(string destinationStep)
        {
            _logger.Trace("Transitioning to step: {0}.", destinationStep);
            Runner.TransitionTo(destinationStep);
        }

        public void Exit(TResult result)
        {
            _logger.Debug("Exit with result {0}.", result);
            Runner.Exit(result);
        }

        /// <summary>
        /// Under SyncRoot, begin is stopped and the end actions run as one unit.
        /// </summary>
        public void Stop()
        {
            lock (SyncRoot)
            {
                OnBegin.Stop();
                OnEnd.Run();
            }
        }

        /// <summary>
        /// Registers the instance in the system definition as the provider of T.
        /// </summary>
        public void AddVariable<T>(T instance)
        {
            _system.HasInstance(instance).Provides<T>();
        }

        public string Name { get; protected set; }

        public void SetStepResult<TStepResult>(TStepResult result)
        {
            lock (SyncRoot)
            {
                Runner.CurrentStep.SetResult(result);
            }
        }

        /// <summary>
        /// If applying the result leaves the same step current, meaning no action moved to another
        /// step or exited, this throws.
        /// </summary>
        public void LeaveStep<TStepResult>(TStepResult result)
        {
            var leavingStep = Runner.CurrentStep;
            SetStepResult(result);
            if (ReferenceEquals(leavingStep, Runner.CurrentStep))
            {
                throw new WorkflowConfigurationException("Leaving a step that is not the current step.");
            }
        }

        /// <summary>
        /// Every stored step rules object is cast to IStep, and the list is copied to an array for
        /// the caller.
        /// </summary>
        internal IEnumerable<IStep> GetSteps()
        {
            var steps = new List<IStep>();
            foreach (var step in _stepsByName.Values)
            {
                steps.Add((IStep)step);
            }
            return steps.ToArray();
        }

        /// <summary>
        /// A missing name is wrapped in a WorkflowConfigurationException, just as in the indexer.
        /// </summary>
        public IStep GetStep(string stepName, ITimer timer)
        {
            try
            {
                return (IStep)_stepsByName[stepName];
            }
            catch (Exception e)
            {
                throw new WorkflowConfigurationException(string.Format("Problem finding step '{0}'.", stepName), e);
            }
        }

        public void OnEventFired(object eventValue)
        {
            _logger.Debug("Event fired: {0}.", eventValue);
            Runner.CurrentStep.OnEventFired(eventValue);
        }

        /// <summary>
        /// Rules are checked in order: the workflow must have steps, then OnBegin must name an
        /// initial step. The first failure throws.
        /// </summary>
        public void Validate()
        {
            IValidationRule[] rules = new IValidationRule[] { new HasStepsValidationRule(_stepsByName), new OnBeginEndScope<TResult>.HasInitialStepValidationRule(OnBegin) };
            foreach (var rule in rules)
            {
                if (!rule.Validate(this))
                {
                    throw new WorkflowConfigurationException();
                }
            }
        }

        protected virtual void BuildWorkflow()
        {
        }

        /// <summary>
        /// Looks up an existing step without wrapping errors. A missing name throws
        /// KeyNotFoundException and a different result type throws InvalidCastException. The step
        /// is passed to Progress.AddStep on each call.
        /// </summary>
        public Step<TResult, TStepResult> Step<TStepResult>(string stepName)
        {
            var rules = (Step<TResult, TStepResult>)_stepsByName[stepName];
            Progress.AddStep(rules);
            return rules;
        }

        public Step<TResult, TStepResult> AddStep<TStepResult>(string stepName)
        {
            try
            {
                var stepRules = new Step<TResult, TStepResult>(Runner, this, stepName, _system);
                return AddStepRules(stepName, stepRules);
            }
            catch (Exception e)
            {
                var message = string.Format("Exception while adding step '{0}'.", stepName);
                throw new WorkflowConfigurationException(message, e);
            }
        }

        private Step<TResult, TStepResult> AddStepRules<TStepResult>(string stepName, Step<TResult, TStepResult> stepRules)
        {
            // Add throws on a duplicate before Progress.AddStep, so a rejected step never reaches
            // the progress data.
            _stepsByName.Add(stepName, stepRules);
            Progress.AddStep(stepRules);
            return stepRules;
        }

        /// <summary>
        /// The hook records the subsystem when its Build runs, and Subsystem is read right after
        /// HasSubsystem, so Build must have run by then. The caller's builder then configures that
        /// subsystem, and the inner rules and the composite step both use it instead of _system.
        /// </summary>
        protected ICompositeStepRulesScope<TResult, TStepResult> AddCompositeStep<TWorkflowRules, TStepResult>(string stepName, ISubsystemBuilder subsystemBuilder)
            where TWorkflowRules : IWorkflowRules<TStepResult>
        {
            SubscopeHook hook = new SubscopeHook();
            _system.HasSubsystem(hook);
            subsystemBuilder.Build(hook.Subsystem);
            return AddCompositeStep(stepName, hook.Subsystem.Get<TWorkflowRules>(), hook.Subsystem);
        }

        protected ICompositeStepRulesScope<TResult, TStepResult> AddCompositeStep<TWorkflowRules, TStepResult>(string stepName)
            where TWorkflowRules : IWorkflowRules<TStepResult>
        {
            // Resolves the inner rules from this workflow's own system definition.
            return AddCompositeStep(stepName, _system.Get<TWorkflowRules>());
        }

        private ICompositeStepRulesScope<TResult, TStepResult> AddCompositeStep<TStepResult>(string stepName, IWorkflowRules<TStepResult> innerWorkflowRules, ISystemDefinition system)
        {
            try
            {
                var stepRules = new CompositeStepRules<TResult, TStepResult>(Runner, this, stepName, innerWorkflowRules, system);
                return AddStepRules(stepName, stepRules);
            }
            catch (Exception e)
            {
                var message = string.Format("Exception while adding workflow '{0}'.", stepName);
                throw new WorkflowConfigurationException(message, e);
            }
        }

        protected ICompositeStepRulesScope<TResult, TStepResult> AddCompositeStep<TStepResult>(string stepName, IWorkflowRules<TStepResult> innerWorkflowRules)
        {
            return AddCompositeStep(stepName, innerWorkflowRules, _system);
        }

        /// <summary>
        /// Captures the subsystem passed to Build and registers that subsystem as its own
        /// ISystemDefinition, so code resolved inside it receives the subsystem.
        /// </summary>
        private class SubscopeHook : ISubsystemBuilder
        {
            public ISystemDefinition Subsystem { get; private set; }

            public void Build(ISystemDefinition system)
            {
                Subsystem = system;
                system.HasInstance(system).Provides<ISystemDefinition>();
            }
        }
    }
}
