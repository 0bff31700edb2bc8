/*
 * Runs a firmware updater as three steps in order: reset the updater's status file, tell the RTU
 * to start the updater, then run the nested workflow T that monitors the update. Each step runs
 * under a time limit taken from Cp30UpdaterInfo, and a timeout in any step ends the whole run as
 * Failure.
 */
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework.ModelLayer;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Downloading.Workflows.Updater
{
    /// <summary>
    /// T is nested as the final step, and its outcome sets the run's result.
    /// </summary>
    public class RunUpdaterWorkFlow<T> : WorkflowRules<Outcome> where T: WorkflowRules<Outcome>
    {
        private const string ResetUpdaterStatusFileStep = "Resetting the updater's status file";
        private const string _RunUpdaterStep = "Telling the RTU to update using the downloaded file";
        private const string _UpdaterRunningStep = "_UpdaterRunning";

        private readonly Cp30UpdaterInfo _updaterInfo;

        public RunUpdaterWorkFlow(Cp30UpdaterInfo updaterInfo, ISystemDefinition system)
            : base("Run updater", system)
        {
            _updaterInfo = updaterInfo;
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            OnBegin.EnterStep(ResetUpdaterStatusFileStep);

            using (var step = AddStep<Outcome>(ResetUpdaterStatusFileStep))
            {
                // The reset uses the feedback-detect time limit. Any result from it, success or
                // not, moves on to starting the updater.
                step.OnEntry.StartTimer(_updaterInfo.ProgressFeedbackDetectTimeLimit)
                    .Then.StartActivity<ResetStatusFileActivity>();
                step.OnAnyUnhandledResult.TransitionTo(_RunUpdaterStep);
                step.OnTimeout.Exit(Outcome.Failure);
                step.Duration.IsExpectedToBe(1.0);
            }

            using (var step = AddStep<Outcome>(_RunUpdaterStep))
            {
                step.OnEntry.StartTimer(_updaterInfo.StartTimeLimit)
                    .Then.StartActivity<StartUpdaterActivity>();
                // Only Success goes on to monitoring; any other result from the start activity
                // fails the run.
                step.OnResult(Outcome.Success).TransitionTo(_UpdaterRunningStep);
                step.OnAnyUnhandledResult.Exit(Outcome.Failure);
                step.OnTimeout.Exit(Outcome.Failure);
                step.Duration.IsExpectedToBe(7.0);
            }

            using (var step = AddCompositeStep<T, Outcome>(_UpdaterRunningStep))
            {
                // This timer covers the whole of T; if T has not finished in time, the run fails.
                step.OnEntry.StartTimer(_updaterInfo.RunAndRebootTimeLimit);
                step.OnResult(Outcome.Success).Exit(Outcome.Success);
                // The no-feedback monitor always reports Unknown, so Unknown counts as success
                // here.
                step.OnResult(Outcome.Unknown).Exit(Outcome.Success);
                step.OnResult(Outcome.Cancelled).Exit(Outcome.Cancelled);
                step.OnAnyUnhandledResult.Exit(Outcome.Failure);
                step.OnTimeout.Exit(Outcome.Failure);
            }
        }
    }
}
