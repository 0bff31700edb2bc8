/*
 * Workflow for one file, yielding an Outcome. It first checks that a file is available, then sends
 * it to the RTU, then sends the audit file, then runs the updater workflow for T. Each transfer
 * step starts a timer on entry and restarts it on progress, so the step exits Aborted only when no
 * progress arrives within ProgressFeedbackDetectTimeLimit. The final composite step passes
 * Continue, Halted and Repeat straight through. Every other result becomes Aborted.
 */
using NDependencyInjection.Attributes;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Steps;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Updater;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Workflows.Activities;


namespace RtuAdmin.App.Downloading.Workflows
{
    public class DownloadNextFileAndUpdateWorkFlow<T> : WorkflowRules<Outcome> 
        where T : WorkflowRules<Outcome>
    {
        private readonly string _downloadStepName;
        private readonly ISystemDefinition _system;
        private readonly Cp30UpdaterInfo _updaterInfo;

        public DownloadNextFileAndUpdateWorkFlow(Cp30UpdaterInfo updaterInfo, IFile file, ISystemDefinition system)
            : base("Next file", system)
        {
            _updaterInfo = updaterInfo;
            _system = system;
            // The name is computed once because the same string is both the download step's name
            // and the precondition step's transition target, and the two must match exactly.
            _downloadStepName = GetStepName(file);
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            OnBegin.EnterStep("_Precondition");

            using (var step = AddStep<Outcome>("_Precondition"))
            {
                // The check resolves an IFile from the system definition rather than using the
                // file given to the constructor.
                step.OnEntry.InvokeFunction(FileAvailable);
                step.OnResult(Outcome.Continue).TransitionTo(_downloadStepName);
                // FileAvailable returns Aborted for a missing file, and no step handles that
                // result. So a missing file makes the workflow exit with Repeat, not Aborted.
                step.OnAnyUnhandledResult.Exit(Outcome.Repeat);
                // Expected durations are in seconds, as the TimeSpan.TotalSeconds value passed
                // further down shows.
                step.Duration.IsExpectedToBe(0.1);
            }

            using (var step = AddStep<Outcome>(_downloadStepName))
            {
                step.OnEntry
                    .StartTimer(_updaterInfo.ProgressFeedbackDetectTimeLimit)
                    .Then.StartActivity<DownloadUsrTgzFileActivity>();

                // Each progress report restarts the watchdog timer, so a long download survives as
                // long as progress keeps arriving.
                step.OnProgress(0.0002).StartTimer(_updaterInfo.ProgressFeedbackDetectTimeLimit);

                step.OnAnyUnhandledResult.Exit(Outcome.Aborted);
                // If the channel becomes read-only during the download, the result is Halted
                // rather than Aborted, so the caller can tell the two apart.
                step.OnEvent<ChannelState>(ChannelState.ReadOnly).Exit(Outcome.Halted);
                step.OnTimeout.Exit(Outcome.Aborted);
                step.OnResult(Outcome.Continue).TransitionTo("_DowloadingAuditFile");

                step.Duration.IsExpectedToBe(_updaterInfo.FileDownloadTimeTypical.TotalSeconds);
            }

            using (var step = AddStep<Outcome>("_DowloadingAuditFile"))
            {
                step.OnEntry.StartTimer(_updaterInfo.ProgressFeedbackDetectTimeLimit)
                    .Then.StartActivity<SendAuditFilesActivity>();

                step.OnProgress(0.01).StartTimer(_updaterInfo.ProgressFeedbackDetectTimeLimit);

                step.OnAnyUnhandledResult.Exit(Outcome.Aborted);
                step.OnTimeout.Exit(Outcome.Aborted);
                // Unlike the download step, a MustDisconnect channel state here ends the workflow
                // with Aborted.
                step.OnEvent<ChannelState>(ChannelState.MustDisconnect).Exit(Outcome.Aborted);
                step.OnResult(Outcome.Continue).TransitionTo("_RunUpdater");

                step.Duration.IsExpectedToBe(1.0);
            }

            using (var step = AddCompositeStep<RunUpdaterWorkFlow<T>, Outcome>("_RunUpdater"))
            {
                step.OnResult(Outcome.Continue).Exit(Outcome.Continue);
                step.OnResult(Outcome.Halted).Exit(Outcome.Halted);
                step.OnResult(Outcome.Repeat).Exit(Outcome.Repeat);

                step.OnAnyUnhandledResult.Exit(Outcome.Aborted);
            }
        }

        /// <summary>
        /// Returns Continue when the resolved file exists, otherwise Aborted.
        /// </summary>
        private Outcome FileAvailable()
        {
            if (!_system.Get<IFile>().Exists)
            {
                return Outcome.Aborted;
            }
            return Outcome.Continue;
        }

        /// <summary>
        /// Trims and lower-cases the description, so a description of " USR Archive " gives the
        /// step name "Downloading usr archive".
        /// </summary>
        private static string GetStepName(IFile file)
        {
            return string.Format("Downloading {0}", file.Description.Trim().ToLower());
        }
    }
}
