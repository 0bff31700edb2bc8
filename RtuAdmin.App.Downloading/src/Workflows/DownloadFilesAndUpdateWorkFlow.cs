/*
 * Runs the firmware download as a chain of per-file steps. The outer workflow registers its inner
 * workflow at construction, starts it in a single "_Inner" step and passes each of the five inner
 * outcomes straight out. The inner workflow checks the files first. It then walks one composite
 * step per file, each built by its own DownloadFileAndUpdateWorkflowBuilder, or it falls into the
 * "No files to download" step. The job descriptor must hold its files before the inner workflow is
 * built, because the step names and step count come from it.
 */
using System;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.Steps;
using RtuAdmin.App.Downloading.Exceptions;
using RtuAdmin.App.Downloading.Workflows.Updater;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Files;


namespace RtuAdmin.App.Downloading.Workflows
{
    public class DownloadFilesAndUpdateWorkFlow : WorkflowRules<Outcome>
    {
        private readonly ISystemDefinition _system;

        public DownloadFilesAndUpdateWorkFlow(ISystemDefinition system) : base("Download Files", system)
        {
            _system = system;
            // Registered here, at construction, so the inner workflow is available before
            // BuildWorkflow starts it in the "_Inner" step.
            _system.HasSingleton<InnerDownloadFirmwareFilesWorkFlow>().Provides<InnerDownloadFirmwareFilesWorkFlow>();
        }


        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            OnBegin.EnterStep("_Inner");

            using (var innerStep = AddStep<Outcome>("_Inner"))
            {
                innerStep.OnEntry.StartInnerWorkflow<InnerDownloadFirmwareFilesWorkFlow>();
                innerStep.OnResult(Outcome.Rejected).Exit(Outcome.Rejected);
                innerStep.OnResult(Outcome.Failure).Exit(Outcome.Failure);
                innerStep.OnResult(Outcome.FileMismatch).Exit(Outcome.FileMismatch);
                innerStep.OnResult(Outcome.Success).Exit(Outcome.Success);
                innerStep.OnResult(Outcome.InProgress).Exit(Outcome.InProgress);

                innerStep.Duration.IsExpectedToBe(100);
            }
        }

        public class InnerDownloadFirmwareFilesWorkFlow : WorkflowRules<Outcome>
        {
            private readonly DownloadJobDescriptor _downloadJobDescriptor;

            public InnerDownloadFirmwareFilesWorkFlow(ISystemDefinition system, DownloadJobDescriptor downloadJobDescriptor) : base("", system)
            {
                _downloadJobDescriptor = downloadJobDescriptor;
            }


            protected override void BuildWorkflow()
            {
                base.BuildWorkflow();

                OnBegin.EnterStep("_Precondition");

                using (var step = AddStep<Outcome>("_Precondition"))
                {
                    step.OnEntry.InvokeFunction(ValidateAllFilesAreAvailable);
                    // Success jumps to the first file's step. The count check only guards the
                    // index, because an empty list already yields Failure from
                    // ValidateAllFilesAreAvailable.
                    step.OnResult(Outcome.Success).TransitionTo(_downloadJobDescriptor.Files.Count > 0 ? GetStepName(_downloadJobDescriptor.Files[0]) : "No files to download");
                    step.OnResult(Outcome.Failure).TransitionTo("No files to download");
                    step.OnResult(Outcome.InProgress).Exit(Outcome.Failure);

                    step.ProgressAvailable = false;
                }

                using (Progress.AlternativeFlows)
                {
                    using (var stepWithNoFilesToDownload = AddCompositeStep<NoFilesToDownloadErrorWorkflow, Outcome>("No files to download"))
                    {
                        stepWithNoFilesToDownload.OnEntry.Exit(Outcome.Failure);
                    }

                    // ProgressAvailable picks the monitoring workflow, but
                    // AddFileDownloadAndUpdateSteps applies it only to the last file's step.
                    if (_downloadJobDescriptor.ProgressAvailable)
                    {
                        AddFileDownloadAndUpdateSteps<MonitorUpdaterWithFeedbackWorkFlow>();
                    }
                    else
                    {
                        AddFileDownloadAndUpdateSteps<MonitorUpdaterWithoutFeedbackWorkFlow>();
                    }
                }
            }

            private void AddFileDownloadAndUpdateSteps<T>() where T : WorkflowRules<Outcome>
            {
                if (_downloadJobDescriptor.Files.Count == 0)
                {
                    return;
                }

                using (Progress.Sequence)
                {
                    // Builds a step for each file except the last and chains its success to the
                    // next file's step. With files A, B and C, the loop adds A→B and B→C, and the
                    // step for C is added after the loop; with one file the loop does nothing.
                    // These earlier steps always use the feedback monitor, whatever T is.
                    for (int i = 1; i < _downloadJobDescriptor.Files.Count; i++)
                    {
                        using (var step = AddCompositeStep<DownloadNextFileAndUpdateWorkFlow<MonitorUpdaterWithFeedbackWorkFlow>, Outcome>(GetStepName(_downloadJobDescriptor.Files[i - 1]), new DownloadFileAndUpdateWorkflowBuilder<MonitorUpdaterWithFeedbackWorkFlow>(_downloadJobDescriptor.Files[i - 1])))
                        {
                            step.OnResult(Outcome.Success).TransitionTo(GetStepName(_downloadJobDescriptor.Files[i]));
                            step.OnAnyUnhandledResult.Exit(Outcome.Failure);
                            // A Rejected event from inside a per-file workflow ends the whole job
                            // as Rejected rather than Failure.
                            step.OnEvent(WorkflowResult.Rejected).Exit(Outcome.Rejected);
                        }
                    }
                    using (
                        var step =
                            AddCompositeStep<DownloadNextFileAndUpdateWorkFlow<T>, Outcome>(
                                GetStepName(_downloadJobDescriptor.Files[_downloadJobDescriptor.Files.Count - 1]), new DownloadFileAndUpdateWorkflowBuilder<T>(_downloadJobDescriptor.Files[_downloadJobDescriptor.Files.Count - 1])))
                    {
                        step.OnResult(Outcome.Success).Exit(Outcome.Success);
                        // Only the last file's step maps FileMismatch; in earlier steps that
                        // result falls to the unhandled branch and becomes Failure.
                        step.OnResult(Outcome.FileMismatch).Exit(Outcome.FileMismatch);
                        step.OnAnyUnhandledResult.Exit(Outcome.Failure);
                        step.OnEvent(WorkflowResult.Rejected).Exit(Outcome.Rejected);
                    }
                }
            }

            private static string GetStepName(IFile file)
            {
                // Example: the description " File 2 " gives "_Downloading file 2". Files whose
                // descriptions match after trimming and lower-casing get the same step name.
                return $"_Downloading {file.Description.Trim().ToLower()}";
            }

            private Outcome ValidateAllFilesAreAvailable()
            {
                // Failure here routes the precondition step to "No files to download".
                if (_downloadJobDescriptor.Files.Count == 0)
                {
                    return Outcome.Failure;
                }

                foreach (var file in _downloadJobDescriptor.Files)
                {
                    if (!file.Exists)
                    {
                        // A missing file throws instead of returning Failure, and the message
                        // names the file through its ToString.
                        throw new RtuAdminDownloaderException($"File '{file}' does not exist.");
                    }
                }

                return Outcome.Success;
            }
        }
    }
}
