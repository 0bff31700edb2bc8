/*
 * Defines the step sequence that copies the device's configuration files to a local temporary
 * folder and then creates a project and RTU from them. Control runs from Preparing, which empties
 * the folder, through one upload step per path in ConfigurationFilesToUpload. Each of those steps
 * moves the cursor on as it is left. Next comes a step that calls the RTU uploader on the UI
 * dispatcher, and then a short final step that exits with Pass. Outcomes produced outside an
 * activity, from folder preparation and from the uploader callback, come back through
 * OnEventFired.
 */
using System;
using System.IO;
using System.Linq;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.Steps;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading.Configuration.Workflow
{
    public class UploadConfigurationWorkflow : WorkflowRules<WorkflowResult>, IUploadConfigurationWorkflow,
                                               ICompletedListener<Outcome>
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly IFactory<IRtuUploader> _rtuUploaderFactory;
        private readonly IOwningWindow _parent;
        private readonly ILogger _logger;

        public UploadConfigurationWorkflow(ISystemDefinition system, ICp30DeviceInfo cp30DeviceInfo,
                                           IFactory<IRtuUploader> rtuUploaderFactory, IOwningWindow parent,
                                           ILogger logger)
            : base("UploadWorkflow", system)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _rtuUploaderFactory = rtuUploaderFactory;
            _parent = parent;
            _logger = logger;
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            // One cursor instance serves all upload steps. It is added as a workflow variable, and
            // its Next is wired to each step's leaving, so the cursor follows the step order.
            var filesToUpload = new ConfigurationFilesToUpload();
            AddVariable(filesToUpload);

            OnBegin.EnterStep("Preparing");
            using (Step<WorkflowResult, Outcome> prepareStep = AddStep<Outcome>("Preparing"))
            {
                prepareStep.OnEntry.Invoke(PrepareUploadFolder);
                // The first upload step is found by name, e.g. Uploading /usr/config/project.zip,
                // so every step name must come from GetStepName.
                prepareStep.OnEvent(Outcome.Success).TransitionTo(GetStepName(filesToUpload.Files.First()));
                prepareStep.OnEvent(Outcome.Failed).Exit(WorkflowResult.Failed);
                prepareStep.OnEvent(WorkflowResult.Cancelled).Exit(WorkflowResult.Cancelled);
                // Results not matched above end the workflow as Failed.
                prepareStep.OnAnyUnhandledResult.Exit(WorkflowResult.Failed);
                prepareStep.Duration.IsExpectedToBe(1d);
            }

            // Each path gets a step that hands over to the next path's step, and the last path,
            // /usr/config/termservroute.txt, hands over to project creation; six paths give six
            // steps.
            for (int i = 0; i < filesToUpload.Files.Length; i++)
            {
                var stepName = GetStepName(filesToUpload.Files[i]);
                var nextStepName = i < filesToUpload.Files.Length - 1
                                       ? GetStepName(filesToUpload.Files[i + 1])
                                       : "Create project and RTU";
                AddFileUploadStep(stepName, nextStepName, filesToUpload);
            }

            using (Step<WorkflowResult, Outcome> finalStep = AddStep<Outcome>("Create project and RTU"))
            {
                // BeginInvoke queues the uploader call on the owning window's dispatcher and
                // returns at once. Entry therefore finishes, and the step waits for Success or
                // Failed through OnCompleted.
                finalStep.OnEntry.Invoke(
                    () => { _parent.Dispatcher.BeginInvoke((Action) CreateProjectAndRtu); });
                finalStep.OnEvent(Outcome.Success).TransitionTo("_done");
                finalStep.OnEvent(Outcome.Failed).Exit(WorkflowResult.Failed);
                // No timer is started on entry here, so the shared timeout rule applies only after
                // progress starts the timer.
                AddCancelAndFailedRules(finalStep);
                finalStep.Duration.IsExpectedToBe(5d);
            }

            using (Step<WorkflowResult, WorkflowResult> doneStep = AddStep<WorkflowResult>("_done"))
            {
                // The step exits with Pass when the 1 ms timer fires, not during entry.
                doneStep.OnEntry.StartTimer(TimeSpan.FromMilliseconds(1d));
                doneStep.OnTimeout.Exit(WorkflowResult.Pass);
                doneStep.Duration.IsExpectedToBe(1d);
            }
        }

        private void CreateProjectAndRtu()
        {
            // The uploader is created with a null argument and given this workflow as its
            // completion listener, which routes its Outcome into OnEventFired.
            IRtuUploader uploader = _rtuUploaderFactory.Create(null);
            uploader.CreateImportedRTU("PASSWORD", this);
        }

        private void PrepareUploadFolder()
        {
            // The same temporary folder that the file activity writes into.
            string folder = new ApplicationFolders().UploadConfigurationTempFolder;
            try
            {
                // Only the contents are removed, not the folder itself. A missing folder makes
                // GetFiles throw DirectoryNotFoundException, which is caught below and fails the
                // step.
                var directory = new DirectoryInfo(folder);
                foreach (FileInfo file in directory.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo subDirectory in directory.GetDirectories())
                {
                    // true deletes each subdirectory together with everything inside it.
                    subDirectory.Delete(true);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while preparing upload folder.", ex);
                // The step sees Failed and the workflow exits as Failed; the return keeps Success
                // from also being fired.
                OnEventFired(Outcome.Failed);
                return;
            }

            OnEventFired(Outcome.Success);
        }

        private void AddCancelAndFailedRules(Step<WorkflowResult, Outcome> x)
        {
            // A Cancelled result and a Cancelled event both exit as Cancelled, and all other
            // unmatched results exit as Failed.
            x.OnResult(Outcome.Cancelled).Exit(WorkflowResult.Cancelled);
            x.OnAnyUnhandledResult.Exit(WorkflowResult.Failed);
            x.OnEvent(WorkflowResult.Cancelled).Exit(WorkflowResult.Cancelled);
            // Progress reports, filtered by the 0.00001 argument, restart the timer with the
            // device's feedback limit. A step therefore reaches the timeout below only when no
            // progress arrives within that limit.
            x.OnProgress(0.00001).StartTimer(_cp30DeviceInfo.Updater.ProgressFeedbackDetectTimeLimit);

            x.OnTimeout.Exit(WorkflowResult.Failed);
        }

        private static string GetStepName(string fileName)
        {
            // Example: /usr/config/info.txt gives Uploading /usr/config/info.txt.
            return string.Format("Uploading {0}", fileName);
        }

        private void AddFileUploadStep(string stepName, string nextStepName, ConfigurationFilesToUpload filesToUpload)
        {
            using (Step<WorkflowResult, Outcome> step = AddStep<Outcome>(stepName))
            {
                // The timer starts before the activity, so a read that reports no progress within
                // ProgressFeedbackDetectTimeLimit times out and fails the step.
                step.OnEntry.StartTimer(_cp30DeviceInfo.Updater.ProgressFeedbackDetectTimeLimit).Then.
                    StartActivity<UploadConfigurationFileActivity>();
                step.OnResult(Outcome.Success).TransitionTo(nextStepName);
                AddCancelAndFailedRules(step);
                // Next runs as the step is left, moving CurrentFile to the path the following step
                // will read.
                step.OnLeaving.Invoke(filesToUpload.Next);
                step.Duration.IsExpectedToBe(5d);
            }
        }

        #region ICompletedListener Members

        void ICompletedListener<Outcome>.OnCompleted(Outcome result)
        {
            // Carries the uploader's outcome from the final step: Success moves to _done, and
            // Failed exits as Failed.
            OnEventFired(result);
        }

        #endregion
    }
}
