using IxvoRio.NWorkflow;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;

namespace RtuAdmin.App.Downloading.Workflows.Updater
{
    /// <summary>
    /// Follows the updater's status file until it reports completion, then confirms that the RTU
    /// rebooted. When the feedback stops, or the reboot cannot be confirmed, the workflow ends with
    /// the job's outcome for an RTU that cannot be reached again.
    /// </summary>
    public partial class MonitorUpdaterWithFeedbackWorkFlow
    {
        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            var updater = _cp30DeviceInfo.Updater;

            OnBegin.EnterStep(UpdatingStep);

            using (var step = AddStep<Outcome>(UpdatingStep))
            {
                // Each status change restarts the timer, so the step only gives up when the
                // updater goes quiet for longer than the feedback limit.
                step.OnEntry.StartTimer(updater.ProgressFeedbackDetectTimeLimit)
                    .Then.StartActivity<MonitorUpdaterForCompletedSignalActivity>();
                step.OnProgress(0.01).StartTimer(updater.ProgressFeedbackDetectTimeLimit);
                step.OnResult(Outcome.Continue).TransitionTo(ConfirmRTURebootedStep);
                step.OnResult(Outcome.Aborted).Exit(Outcome.Aborted);
                step.OnTimeout.TransitionTo(InconclusiveWaitStep);
                step.OnAnyUnhandledResult.Exit(Outcome.Failure);
                step.Duration.IsExpectedToBe(updater.RunTimeTypical.TotalSeconds);
            }

            using (Progress.AlternativeFlows)
            {
                using (var step = AddStep<Outcome>(ConfirmRTURebootedStep))
                {
                    step.OnEntry.StartTimer(updater.ConfirmRebootTimeLimit)
                        .Then.StartActivity<MonitorForRtuRebootedActivity>();
                    step.OnResult(Outcome.Success).Exit(Outcome.Success);
                    step.OnTimeout.Exit(_downloadJobDescriptor.OutcomeOnUnableToReconnect);
                    step.OnAnyUnhandledResult.Exit(_downloadJobDescriptor.OutcomeOnUnableToReconnect);
                    step.Duration.IsExpectedToBe(updater.ConfirmRebootTimeTypical.TotalSeconds);
                }

                using (var step = AddStep<Outcome>(InconclusiveWaitStep))
                {
                    step.OnEntry.StartTimer(updater.RunAndRebootTimeTypical);
                    step.OnTimeout.Exit(_downloadJobDescriptor.OutcomeOnUnableToReconnect);
                    step.Duration.IsExpectedToBe(updater.RunAndRebootTimeTypical.TotalSeconds);
                }
            }
        }
    }
}
