/*
 * Models one workflow step as lists of actions that the runner triggers: Enter runs the entry
 * actions, SetResult runs the result actions, OnEventFired runs the event actions, and Leave runs
 * the leaving actions. The builder scopes (OnEntry, OnResult, OnTimeout and the rest) each wrap
 * one Add method, so configuring a step only appends actions. Two timers run alongside. One is a
 * one-shot timeout timer from the runner's factory. The other is a 500 ms progress tick that
 * estimates completion from elapsed time, treating StepRuleProgress.Total as seconds. The flags
 * _timeoutArmed and _progressTicking are read and written under _syncRoot, so a timer callback
 * that arrives after StopTimers does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using NDependencyInjection.interfaces;
using NLog;
using IxvoRio.NWorkflow.DotNetInterop;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Scopes;
using Timer = System.Timers.Timer;

namespace IxvoRio.NWorkflow.Steps
{
    public class Step<TResult, TStepResult> : IStep, IStepRules<TStepResult>, IStepRules, IStepRulesScope<TResult, TStepResult>, ICompositeStepRulesScope<TResult, TStepResult>, IDisposable
    {
        /// <summary>
        /// Guards the timer flags and the timer restarts. It is separate from the runner's
        /// SyncRoot, which OnStepTimeout takes first.
        /// </summary>
        private readonly object _syncRoot = new object();
        internal readonly Logger _logger;
        private readonly ITimer _timer;
        /// <summary>
        /// Measures time since the last Enter. It drives the timed progress estimate and the
        /// duration logged on Leave.
        /// </summary>
        private readonly Stopwatch _diagnosticsTimer;
        private readonly Timer _progressTickTimer;
        protected readonly ISystemDefinition System;
        private bool _progressAvailable;
        private bool _progressTicking;
        /// <summary>
        /// True from StartTimer until the timeout fires or StopTimers runs. OnStepTimeout uses it
        /// to drop stale or repeated elapsed events.
        /// </summary>
        private bool _timeoutArmed;
        private TStepResult _currentResult;
        private readonly ActionsList OnEntryActions = new ActionsList();
        private readonly ActionsList OnLeavingActions = new ActionsList();
        private readonly ActionsList OnProgressActions = new ActionsList();
        private readonly ActionsList OnTimeoutActions = new ActionsList();
        private readonly List<Action<Object>> _onAnyEventActions = new List<Action<Object>>();
        private readonly ActionsDictionary<Object> _onEventActions = new ActionsDictionary<object>();
        private readonly ActionsList _onReturnActions = new ActionsList();
        /// <summary>
        /// Run only for a result that has no action of its own; see GetOnResultActions.
        /// </summary>
        private readonly ActionsList _defaultActions = new ActionsList();
        private readonly ActionsDictionary<TStepResult> _resultActions = new ActionsDictionary<TStepResult>();
        private IProgress _progress;
        private readonly IWorkflowRules<TResult> _workflowRules;
        private readonly IWorkflowRunner<TResult> _workflowRunner;
        private string _stepName;
        private IProgress _stepRuleProgress;

        public Step(IWorkflowRunner<TResult> workflowRunner, IWorkflowRules<TResult> workflowRules, string name, ISystemDefinition system)
        {
            _workflowRules = workflowRules;
            _workflowRunner = workflowRunner;
            System = system;
            StepRulesName = name;
            // Assigning true leaves StepRuleProgress untouched. This matters because
            // StepRuleProgress is only assigned a few lines below, and the false branch of the
            // setter writes to it.
            ProgressAvailable = true;
            OnProgressPercentage = 0.01;
            _logger = LogManager.GetLogger(string.Format("NWorkflow.Step({0})".Replace(' ', '_'), StepRulesName));

            _currentResult = default(TStepResult);
            // Total 1 means a timed step reaches full progress after one second unless Total is
            // changed later.
            StepRuleProgress = new ProgressInfo() { Total = 1 };
            Progress = new StepProgressMonitor(StepRuleProgress, workflowRunner, this, StepRuleProgress.ProgressAvailable, _logger);
            // The timeout timer is created here but only started by StartTimer, and it fires at
            // most once per start.
            _timer = workflowRunner.TimerFactory.Create(name);
            _timer.AutoReset = false;
            _timer.Elapsed += OnStepTimeout;
            // Non-repeating on purpose: each tick restarts it under the lock, so ticks never
            // overlap and stop once the step is left.
            _progressTickTimer = new Timer() { Interval = 500, AutoReset = false };
            _progressTickTimer.Elapsed += ProgressTickTimerElapsed;
            _diagnosticsTimer = new Stopwatch();
        }

        private void ProgressTickTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // NaN marks "no estimate", which is the case when Total is zero or less. In that case
            // progress is not overwritten.
            double progress = double.NaN;
            lock (_syncRoot)
            {
                if (!_progressTicking)
                {
                    return;
                }
                // Total is set to 0 when ProgressAvailable becomes false, and this check also
                // avoids dividing by zero.
                if (StepRuleProgress.Total > 0)
                {
                    var elapsedSeconds = _diagnosticsTimer.Elapsed.TotalSeconds;
                    // Example: with Total 4 and 1.0 s elapsed, progress is 0.25; at 6 s it is
                    // capped at 1.0.
                    progress = Math.Min(1.0, elapsedSeconds/StepRuleProgress.Total);
                }
                // Restarting inside the lock means StopTimers, which takes the same lock, cannot
                // be followed by a late restart.
                _progressTickTimer.Start();
            }
            if (!Double.IsNaN(progress))
            {
                // Progress is written outside the lock, so the monitor's handlers run without
                // holding _syncRoot.
                StepRuleProgress.Completed = progress;
                Progress.Completed = progress;
            }
        }

        private TStepResult CurrentResult
        {
            get { return _currentResult; }
            set { _currentResult = value; }
        }

        #region IStep members

        public string Name
        {
            get { return StepRulesName; }
        }

        /// <summary>
        /// Resets timing and progress before the entry actions run, because those actions may start
        /// activities or move straight to another step.
        /// </summary>
        public void Enter()
        {
            _diagnosticsTimer.Reset();
            _diagnosticsTimer.Start();
            Progress.Completed = 0;
            if (TimedProgress)
            {
                lock (_syncRoot)
                {
                    _progressTicking = true;
                    _progressTickTimer.Start();
                }
            }
            RunActions(GetOnEntryActions());
        }

        /// <summary>
        /// Everything runs under the step lock, including the leaving actions, so a tick or timeout
        /// callback waits until the step is fully left.
        /// </summary>
        public void Leave()
        {
            lock (_syncRoot)
            {
                Progress.Completed = 1.0;
                StopTimers();
                _diagnosticsTimer.Stop();
                _logger.Debug("Step '{0}' ran for {1} seconds", Name, _diagnosticsTimer.Elapsed.TotalSeconds);
                RunActions(GetOnLeavingActions());
            }
        }

        public IProgress Progress
        {
            get { return _progress; }
            protected set { _progress = value; }
        }

        /// <summary>
        /// Stops the timers only. Unlike Leave, it does not set progress to 1 or run leaving
        /// actions.
        /// </summary>
        public void Abort()
        {
            StopTimers();
        }

        /// <summary>
        /// Calling this again replaces any running countdown: the timer is stopped, given the new
        /// interval, re-armed and restarted.
        /// </summary>
        public void StartTimer(TimeSpan timeLimit)
        {
            lock (_syncRoot)
            {
                if (_timer.Enabled)
                {
                    _timer.Stop();
                }
                _timer.Interval = timeLimit.TotalMilliseconds;
                _timeoutArmed = true;
                _timer.Start();
            }
        }

        /// <summary>
        /// The value is cast to the step's result type, so a value of another type throws
        /// InvalidCastException.
        /// </summary>
        public void SetResult(object result)
        {
            OnStepResult((TStepResult)result);
        }

        public void OnEventFired(object eventValue)
        {
            RunActions(GetOnEventActions(eventValue));
        }

        private void OnStepTimeout(object sender, ElapsedEventArgs e)
        {
            // The workflow's lock is taken first, as transitions take it before leaving a step.
            lock (_workflowRunner.SyncRoot)
            lock (_syncRoot)
            {
                // A timeout that was already queued when StopTimers cleared the flag ends here, so
                // timeout actions run at most once per StartTimer.
                if (!_timeoutArmed)
                {
                    return;
                }
                _timeoutArmed = false;
                Action[] actions = GetOnTimeoutActions();
                _logger.Debug("Timeout.");
                RunActions(actions);
            }
        }

        /// <summary>
        /// The result is stored before any action runs. The specific or default result actions then
        /// run, followed by the return actions, which run for every result. None of this takes the
        /// step lock.
        /// </summary>
        private void OnStepResult(TStepResult result)
        {
            _logger.Trace("On result {0}", result);
            CurrentResult = result;
            Action[] actions = GetOnResultActions(result);
            foreach (var action in actions)
            {
                action();
            }

            actions = GetOnReturnActions();
            foreach (var action in actions)
            {
                action();
            }
        }

        private void RunActions(Action[] actions)
        {
            foreach (var action in actions)
            {
                action();
            }
        }

        /// <summary>
        /// Only enabled timers are stopped; a timer that has already fired and not
        /// restarted is left as it is.
        /// </summary>
        private void StopTimers()
        {
            // Clearing both flags first makes any callback already in flight return on its flag
            // check, even if its timer can no longer be stopped.
            lock (_syncRoot)
            {
                _timeoutArmed = false;
                _progressTicking = false;
                if (_timer.Enabled)
                {
                    _timer.Stop();
                }
                if (_progressTickTimer.Enabled)
                {
                    _progressTickTimer.Stop();
                }
            }
        }

        #endregion

        public DurationScope Duration
        {
            // Each access builds a fresh scope bound to this step.
            get { return new DurationScope(this); }
        }

        public bool ProgressAvailable
        {
            get { return _progressAvailable; }
            // Setting false zeroes Total, which turns off the timed estimate. Setting true again
            // does not restore Total.
            set
            {
                _progressAvailable = value;
                if (!_progressAvailable)
                {
                    StepRuleProgress.Total = 0;
                }
            }
        }

        /// <summary>
        /// Empty, so the `using` blocks around AddStep only mark where a step's configuration ends.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        public string StepRulesName
        {
            get { return _stepName; }
            private set { _stepName = value; }
        }

        /// <summary>
        /// Actions registered for this exact event value come first, then each any-event action,
        /// wrapped so it receives the event value.
        /// </summary>
        public Action[] GetOnEventActions(object eventType)
        {
            var actions = new List<Action>(_onEventActions[eventType].ToArray());

            foreach (var action in _onAnyEventActions)
            {
                actions.Add(() => action(eventType));
            }

            return actions.ToArray();
        }

        public Action[] GetOnEntryActions()
        {
            return OnEntryActions.Actions;
        }

        public Action[] GetOnLeavingActions()
        {
            return OnLeavingActions.Actions;
        }

        public Action[] GetOnTimeoutActions()
        {
            return OnTimeoutActions.Actions;
        }

        public Action[] GetOnReturnActions()
        {
            return _onReturnActions.Actions;
        }

        public IProgress StepRuleProgress
        {
            get { return _stepRuleProgress; }
            protected set { _stepRuleProgress = value; }
        }

        public void AddOnLeavingAction(Action action)
        {
            OnLeavingActions.Add(action);
        }

        public Action OnProgressAction { get; private set; }

        /// <summary>
        /// Defaults to 0.01 from the constructor. It is replaced together with OnProgressAction by
        /// the two-argument AddOnProgressAction.
        /// </summary>
        public double OnProgressPercentage { get; private set; }

        public bool TimedProgress { get; set; }

        public void AddOnReturnAction(Action action)
        {
            _onReturnActions.Add(action);
        }

        public void AddOnEntryAction(Action action)
        {
            OnEntryActions.Add(action);
        }

        public void AddOnTimeoutAction(Action action)
        {
            OnTimeoutActions.Add(action);
        }

        public void AddOnProgressAction(Action action)
        {
            OnProgressActions.Add(action);
        }

        /// <summary>
        /// Unlike the one-argument overload, which appends to a list, this keeps a single action
        /// with its delta; a second call throws.
        /// </summary>
        public void AddOnProgressAction(double percentageDelta, Action action)
        {
            if (OnProgressAction != null)
            {
                throw new WorkflowConfigurationException("Only one on progress action may be configured for each step.");
            }
            OnProgressPercentage = percentageDelta;
            OnProgressAction = action;
        }

        public void AddOnEventAction<TEvent>(object eventValue, Action action)
        {
            _onEventActions[eventValue].Add(action);
        }

        public void AddOnAnyEventAction(Action<Object> action)
        {
            _onAnyEventActions.Add(action);
        }

        /// <summary>
        /// Falls back to the default actions only when no action matches. Example: with OnResult(A)
        /// configured and result B arriving, only the OnAnyUnhandledResult actions run.
        /// </summary>
        public Action[] GetOnResultActions(TStepResult result)
        {
            var actions = new List<Action>(_resultActions[result]);
            if (actions.Count == 0)
            {
                actions.AddRange(_defaultActions.Actions);
            }
            return actions.ToArray();
        }

        /// <summary>
        /// Each builder scope receives the Add method it should call, so one ActionScope type can
        /// configure entry, leaving, timeout, result, progress and event actions.
        /// </summary>
        public ActionScope<TResult, TStepResult> OnEntry
        {
            get { return new ActionScope<TResult, TStepResult>(_workflowRules, this, AddOnEntryAction, _workflowRunner, System); }
        }

        public ActionScope<TResult, TStepResult> OnLeaving
        {
            get { return new ActionScope<TResult, TStepResult>(_workflowRules, this, AddOnLeavingAction, _workflowRunner, System); }
        }

        public ActionScope<TResult, TStepResult> OnTimeout
        {
            get { return new ActionScope<TResult, TStepResult>(_workflowRules, this, AddOnTimeoutAction, _workflowRunner, System); }
        }

        public ActionScope<TResult, TStepResult> OnResult(TStepResult result)
        {
            return new ActionScope<TResult, TStepResult>(_workflowRules, this, (x) => AddResultAction(result, x), _workflowRunner, System);
        }

        /// <summary>
        /// The constraint lets each enum value be cast both to the step result and to the workflow
        /// result; the IsEnum check rejects non-enum T when the workflow is built.
        /// </summary>
        public void ExitWithAnyResult<T>() where T : TStepResult, TResult
        {
            if (!typeof(T).IsEnum)
            {
                throw new WorkflowConfigurationException("To use ExitWithAnyResult the step and workflow result types must both be the same enums.");
            }
            // Synonyms share a value: each value is mapped once.
            var results = Enum.GetValues(typeof (T)).Cast<object>().Distinct();
            foreach (var result in results)
            {
                OnResult((TStepResult)result).Exit((TResult)result);
            }
        }

        public ActionScope<TResult, TStepResult> OnProgress(double percentageDelta)
        {
            return new ActionScope<TResult, TStepResult>(_workflowRules, this, (action) => AddOnProgressAction(percentageDelta, action), _workflowRunner, System);
        }

        /// <summary>
        /// Actions added through this scope run for any result that has no OnResult action of its
        /// own.
        /// </summary>
        public ActionScope<TResult, TStepResult> OnAnyUnhandledResult
        {
            get { return new ActionScope<TResult, TStepResult>(_workflowRules, this, AddDefaultResultAction, _workflowRunner, System); }
        }

        public ActionScope<TResult, TStepResult> OnEvent<TEvent>(TEvent eventValue)
        {
            return new ActionScope<TResult, TStepResult>(_workflowRules, this, (action) => AddOnEventAction<TEvent>(eventValue, action), _workflowRunner, System);
        }

        public void AddResultAction(TStepResult result, Action action)
        {
            _resultActions[result].Add(action);
        }

        public void AddDefaultResultAction(Action action)
        {
            _defaultActions.Add(action);
        }
    }
}
