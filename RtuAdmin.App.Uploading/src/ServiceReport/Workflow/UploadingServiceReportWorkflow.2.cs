/*
 * Builds a four-step workflow that fetches a service report from the RTU. It creates the report on
 * the RTU, reads the report file over the data channel, writes it to the PC, then deletes it from
 * the RTU. Each step moves on only after its activity returns Success. A TimedOut outcome or a
 * Cancelled event ends the workflow as Cancelled, while any other result or an expired step timer
 * ends it as Failed. Step names also serve as transition targets, so a renamed step must be
 * renamed everywhere it is referenced.
 */
using System;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    public class UploadingServiceReportWorkflow : WorkflowRules<WorkflowResult>, IUploadServiceReportWorkflow
    {
        private readonly ISystemDefinition _system;
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        /// <summary>
        /// Longer timer used only in the create step once progress is seen, since generating the
        /// report can take a while.
        /// </summary>
        private TimeSpan readFileTimeout = TimeSpan.FromMinutes(20);

        public UploadingServiceReportWorkflow(ISystemDefinition system, ICp30DeviceInfo cp30DeviceInfo) : base("UploadWorkflow", system)
        {
            _system = system;
            _cp30DeviceInfo = cp30DeviceInfo;
        }

        protected override void BuildWorkflow()
        {
            // Called before registering activities, so anything the base set up is already in
            // place.
            base.BuildWorkflow();
            var channel = _system.Get<IDataChannel>();

            // Registered activities are later started by type in each step's OnEntry, so each type
            // appears once.
            AddVariable(new RtuReportFileCreateActivity(channel));
            var readReportActivity = new ReadFileOverDataChannelActivity(channel, @"/tmp/report.txt");
            AddVariable(readReportActivity);
            // Takes the same read activity instance, so the data read in step 2 is what step 3
            // writes.
            AddVariable(new WriteReportToPcActivity(readReportActivity, _system.Get<IServiceReportWriter>()));
            AddVariable(new RtuReportFileDeleteActivity(channel));

            // Must match the first step's name exactly or the workflow has no entry step.
            OnBegin.EnterStep("Creating service report on RTU (1/4)");

            using (var step = AddStep<Outcome>("Creating service report on RTU (1/4)"))
            {
                // The feedback time limit covers the wait before the first progress report; if it
                // expires, the workflow fails.
                step.OnEntry.StartTimer(_cp30DeviceInfo.Updater.ProgressFeedbackDetectTimeLimit).Then.StartActivity<RtuReportFileCreateActivity>();
                step.OnResult(Outcome.Success).TransitionTo("Reading service report from RTU (2/4)");
                // An activity that reports TimedOut counts as a cancellation, unlike the step
                // timer expiring (OnTimeout), which counts as a failure.
                step.OnResult(Outcome.TimedOut).Exit(WorkflowResult.Cancelled);
                step.OnAnyUnhandledResult.Exit(WorkflowResult.Failed);
                step.OnEvent(WorkflowResult.Cancelled).Exit(WorkflowResult.Cancelled);
                // Progress at the 0.00001 threshold restarts the timer with the 20-minute limit
                // instead of the feedback limit.
                step.OnProgress(0.00001).StartTimer(readFileTimeout);
                step.OnTimeout.Exit(WorkflowResult.Failed);
                step.ProgressAvailable = false;
            }
            using (var step = AddStep<Outcome>("Reading service report from RTU (2/4)"))
            {
                step.OnEntry.StartActivity<ReadFileOverDataChannelActivity>();
                step.OnResult(Outcome.Success).TransitionTo("Writing service report to PC (3/4)");
                step.OnResult(Outcome.TimedOut).Exit(WorkflowResult.Cancelled);
                step.OnAnyUnhandledResult.Exit(WorkflowResult.Failed);
                step.OnEvent(WorkflowResult.Cancelled).Exit(WorkflowResult.Cancelled);
                // Reading and later steps restart the timer with the shorter feedback limit on
                // progress.
                step.OnProgress(0.00001).StartTimer(_cp30DeviceInfo.Updater.ProgressFeedbackDetectTimeLimit);
                step.OnTimeout.Exit(WorkflowResult.Failed);
                step.ProgressAvailable = false;
            }
            using (var step = AddStep<Outcome>("Writing service report to PC (3/4)"))
            {
                step.OnEntry.StartActivity<WriteReportToPcActivity>();
                step.OnResult(Outcome.Success).TransitionTo("Removing service report from RTU (4/4)");
                step.OnResult(Outcome.TimedOut).Exit(WorkflowResult.Cancelled);
                step.OnAnyUnhandledResult.Exit(WorkflowResult.Failed);
                step.OnEvent(WorkflowResult.Cancelled).Exit(WorkflowResult.Cancelled);
                step.OnProgress(0.00001).StartTimer(_cp30DeviceInfo.Updater.ProgressFeedbackDetectTimeLimit);
                step.OnTimeout.Exit(WorkflowResult.Failed);
                step.ProgressAvailable = false;
            }
            using (var step = AddStep<Outcome>("Removing service report from RTU (4/4)"))
            {
                step.OnEntry.StartActivity<RtuReportFileDeleteActivity>();
                // Only a successful delete yields Completed; a failed delete fails the whole
                // workflow even though the report was already written.
                step.OnResult(Outcome.Success).Exit(WorkflowResult.Completed);
                step.OnResult(Outcome.TimedOut).Exit(WorkflowResult.Cancelled);
                step.OnAnyUnhandledResult.Exit(WorkflowResult.Failed);
                step.OnEvent(WorkflowResult.Cancelled).Exit(WorkflowResult.Cancelled);
                step.OnProgress(0.00001).StartTimer(_cp30DeviceInfo.Updater.ProgressFeedbackDetectTimeLimit);
                step.OnTimeout.Exit(WorkflowResult.Failed);
                step.ProgressAvailable = false;
            }
        }
    }
}
