using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.DotNetInterop;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Xunit;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// Workflows built from the workflow library's own rules, steps and scopes, run with step
    /// timers the test fires.
    /// </summary>
    public class WorkflowTests
    {
        [Fact]
        public void WorkflowRunsItsStepsToTheirOutcome()
        {
            var read = new ScriptedActivity(Outcome.Success);
            var write = new ScriptedActivity(Outcome.Success);

            var result = Run(new ReadWriteRules(read, write), new TestTimerFactory());

            Assert.Equal(Outcome.Succeeded, result);
            Assert.True(read.Begun);
            Assert.True(write.Begun);
        }

        [Fact]
        public void FailingStepTakesTheFailurePath()
        {
            var read = new ScriptedActivity(Outcome.Failure);
            var write = new ScriptedActivity(Outcome.Success);

            var result = Run(new ReadWriteRules(read, write), new TestTimerFactory());

            Assert.Equal(Outcome.Failed, result);
            Assert.False(write.Begun);
        }

        [Fact]
        public void StepTimeLimitRunsOnTheFactorysTimer()
        {
            var read = new ScriptedActivity(Outcome.Success);
            var write = new ScriptedActivity(null);
            var timers = new TestTimerFactory();
            var listener = new CompletionListener();
            var workflow = new ReadWriteRules(read, write).CreateWorkflow("Test", timers);

            workflow.Begin(listener);
            Assert.False(listener.Completed);
            timers.Fire("Write");

            Assert.True(listener.Completed);
            Assert.Equal(Outcome.TimedOut, workflow.End());
            Assert.True(write.Cancelled);
        }

        [Fact]
        public void ActivityOutcomesMoveStepsThatWaitForTheirSynonyms()
        {
            // The connect workflow's preconnect step waits for WaitForever and ends on Ok, while
            // its activities end with Completed or Warning.
            Assert.Equal(Outcome.Succeeded, Run(new PreconnectRules(new ScriptedActivity(Outcome.Completed)), new TestTimerFactory()));
            Assert.Equal(Outcome.Inconclusive, Run(new PreconnectRules(new ScriptedActivity(Outcome.Warning)), new TestTimerFactory()));
            Assert.Equal(Outcome.Cancelled, Run(new PreconnectRules(new ScriptedActivity(Outcome.Aborted)), new TestTimerFactory()));
        }

        [Fact]
        public void RulesRunAgainAsASecondWorkflow()
        {
            var rules = new ReadWriteRules(new ScriptedActivity(Outcome.Success), new ScriptedActivity(Outcome.Success));

            Assert.Equal(Outcome.Succeeded, Run(rules, new TestTimerFactory()));
            Assert.Equal(Outcome.Succeeded, Run(rules, new TestTimerFactory()));
        }

        private static Outcome Run(WorkflowRules<Outcome> rules, ITimerFactory timers)
        {
            var listener = new CompletionListener();
            var workflow = rules.CreateWorkflow("Test", timers);
            workflow.Begin(listener);
            Assert.True(listener.Completed, "The workflow did not finish.");
            return workflow.End();
        }

        private class ReadWriteRules : WorkflowRules<Outcome>
        {
            private readonly IActivity<Outcome> _read;
            private readonly IActivity<Outcome> _write;

            public ReadWriteRules(IActivity<Outcome> read, IActivity<Outcome> write) : base("Read and write")
            {
                _read = read;
                _write = write;
            }

            protected override void BuildWorkflow()
            {
                OnBegin.EnterStep("Read");

                using (var step = AddStep<Outcome>("Read"))
                {
                    step.OnEntry.Start(_read);
                    step.OnResult(Outcome.Success).TransitionTo("Write");
                    step.OnAnyUnhandledResult.Exit(Outcome.Failed);
                }

                using (var step = AddStep<Outcome>("Write"))
                {
                    step.OnEntry.StartTimer(TimeSpan.FromMinutes(1)).Then.Start(_write);
                    step.OnResult(Outcome.Success).Exit(Outcome.Succeeded);
                    step.OnTimeout.Exit(Outcome.TimedOut);
                    step.OnAnyUnhandledResult.Exit(Outcome.Failed);
                }
            }
        }

        private class PreconnectRules : WorkflowRules<Outcome>
        {
            private readonly IActivity<Outcome> _preconnect;

            public PreconnectRules(IActivity<Outcome> preconnect) : base("Preconnect")
            {
                _preconnect = preconnect;
            }

            protected override void BuildWorkflow()
            {
                OnBegin.EnterStep("Check");

                using (var step = AddStep<Outcome>("Check"))
                {
                    step.OnEntry.Start(_preconnect);
                    step.OnResult(Outcome.WaitForever).Exit(Outcome.Succeeded);
                    step.OnResult(Outcome.Terminate).Exit(Outcome.Halted);
                    step.OnResult(Outcome.Redo).Exit(Outcome.Failed);
                    step.OnResult(Outcome.Failed).Exit(Outcome.Inconclusive);
                    step.OnResult(Outcome.Ok).Exit(Outcome.Inconclusive);
                    step.OnResult(Outcome.Cancelled).Exit(Outcome.Cancelled);
                }
            }
        }

        /// <summary>
        /// Ends with its result as soon as it is begun; with no result it runs until cancelled.
        /// </summary>
        private class ScriptedActivity : IActivity<Outcome>
        {
            private readonly Outcome? _result;

            public ScriptedActivity(Outcome? result)
            {
                _result = result;
                SyncRoot = new object();
            }

            public bool Begun { get; private set; }
            public bool Cancelled { get; private set; }
            public object SyncRoot { get; private set; }

            public void Begin(IActivityListener<Outcome> listener)
            {
                Begun = true;
                if (_result.HasValue)
                {
                    listener.OnCompleted(this);
                }
            }

            public Outcome End()
            {
                return _result ?? Outcome.Unknown;
            }

            public void Cancel()
            {
                Cancelled = true;
            }

            public void OnEvent(object value)
            {
            }
        }

        private class CompletionListener : IActivityListener<Outcome>
        {
            public bool Completed { get; private set; }

            public void OnProgress(IActivityProgress progress)
            {
            }

            public void OnProgress(string stepName, IProgress progress)
            {
            }

            public void OnCompleted(IActivity<Outcome> activity)
            {
                Completed = true;
            }
        }

        /// <summary>
        /// Hands out timers that only elapse when the test fires them.
        /// </summary>
        private class TestTimerFactory : ITimerFactory
        {
            private readonly List<KeyValuePair<string, TestTimer>> _timers = new List<KeyValuePair<string, TestTimer>>();

            public ITimer Create(string stepName)
            {
                var timer = new TestTimer();
                _timers.Add(new KeyValuePair<string, TestTimer>(stepName, timer));
                return timer;
            }

            public void Fire(string stepName)
            {
                var running = _timers.Where(t => t.Key == stepName && t.Value.Enabled).Select(t => t.Value).ToList();
                Assert.NotEmpty(running);
                running.ForEach(timer => timer.Fire());
            }
        }

        private class TestTimer : ITimer
        {
            public bool AutoReset { get; set; }
            public bool Enabled { get; set; }
            public double Interval { get; set; }
            public ISynchronizeInvoke SynchronizingObject { get; set; }

            public event EventHandler Disposed;
            public event ElapsedEventHandler Elapsed;

            public void Fire()
            {
                Enabled = AutoReset;
                Elapsed?.Invoke(this, null);
            }

            public void Dispose()
            {
                Enabled = false;
                Disposed?.Invoke(this, EventArgs.Empty);
            }

            public void BeginInit()
            {
            }

            public void Close()
            {
                Dispose();
            }

            public void EndInit()
            {
            }

            public void Start()
            {
                Enabled = true;
            }

            public void Stop()
            {
                Enabled = false;
            }
        }
    }
}
