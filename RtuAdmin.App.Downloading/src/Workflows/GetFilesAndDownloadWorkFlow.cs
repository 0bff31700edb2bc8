/*
 * Top-level download workflow, yielding a WorkflowResult. It reads device information, checks
 * whether the target RTU matches, and asks the user before downloading to a different RTU. It then
 * runs TDownloadWorkflow as a composite step and maps that step's Outcome to a WorkflowResult.
 */
using NDependencyInjection.Attributes;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Workflows.Activities;


namespace RtuAdmin.App.Downloading.Workflows
{
    public class GetFilesAndDownloadWorkFlow<TDownloadWorkflow> : WorkflowRules<WorkflowResult>
        where TDownloadWorkflow : IWorkflowRules<Outcome>
    {
        private readonly DownloadJobDescriptor _downloadJobDescriptor;

        public GetFilesAndDownloadWorkFlow(ISystemDefinition system, DownloadJobDescriptor downloadJobDescriptor)
            : base("", system)
        {
            _downloadJobDescriptor = downloadJobDescriptor;
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            // Makes the job's file list available to the workflow's steps as a workflow variable.
            AddVariable(_downloadJobDescriptor.Files);

            OnBegin.EnterStep("Reading RTU information");

            using (var step = AddStep<Outcome>("Reading RTU information"))
            {
                step.OnEntry.StartActivity<GetDeviceInfoActivity>();

                // A hardware failure while reading device information stops the workflow before
                // any transfer starts.
                step.OnResult(Outcome.HardwareFailed).Exit(WorkflowResult.CommunicationFailed);
                // Every result other than HardwareFailed goes on to the target check.
                step.OnAnyUnhandledResult.TransitionTo("_TestRtuMatch");

                step.Duration.IsExpectedToBe(3.0);
            }

            using (var step = AddStep<RtuAddressMatchOutcome>("_TestRtuMatch"))
            {
                step.OnEntry.StartActivity<TestTargetRtuMatchActivity>();
                step.OnResult(RtuAddressMatchOutcome.Matches).TransitionTo("_Downloading");
                step.OnResult(RtuAddressMatchOutcome.Different).TransitionTo("_DifferentRtuNumbers");
                // The device info read above carries no RTU number, so Unknown is the usual result
                // and goes on without asking.
                step.OnAnyUnhandledResult.TransitionTo("_Downloading");
                step.Duration.IsExpectedToBe(0.0);
            }

            // Steps declared inside this scope are grouped as alternative flows for progress
            // monitoring, apart from the main path.
            using (Progress.AlternativeFlows)
            {
                using (var step = AddStep<PermissionOutcome>("_DifferentRtuNumbers"))
                {
                    step.OnEntry.StartActivity<ConfirmDownloadToDifferentRtuNumberUserActivity>();
                    step.OnResult(PermissionOutcome.Allowed).TransitionTo("_Downloading");
                    // Declining, or any other answer, ends the workflow as CommunicationFailed.
                    step.OnAnyUnhandledResult.Exit(WorkflowResult.CommunicationFailed);
                    step.Duration.IsExpectedToBe(0.0);
                }

                using (var step = AddStep<PermissionOutcome>("_UnknownRtuNumber"))
                {
                    step.OnEntry.StartActivity<ConfirmDownloadToUnknownRtuNumberUserActivity>();
                    step.OnResult(PermissionOutcome.Allowed).TransitionTo("_Downloading");
                    step.OnAnyUnhandledResult.Exit(WorkflowResult.CommunicationFailed);
                    step.Duration.IsExpectedToBe(0.0);
                }
            }

            // For example, Halted from the download workflow, which comes from a read-only
            // channel, ends as LogicErrorDecline. Repeat or Aborted falls through to Other.
            using (var step = AddCompositeStep<TDownloadWorkflow, Outcome>("_Downloading"))
            {
                step.OnResult(Outcome.Continue).Exit(WorkflowResult.Completed);
                step.OnResult(Outcome.Halted).Exit(WorkflowResult.LogicErrorDecline);
                step.OnResult(Outcome.HardwareFailed).Exit(WorkflowResult.CommunicationFailed);

                step.OnAnyUnhandledResult.Exit(WorkflowResult.Other);
            }
        }
    }
}
