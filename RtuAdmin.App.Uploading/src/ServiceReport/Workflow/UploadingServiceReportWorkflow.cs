/*
 * Rules for the connected upload. The workflow begins at "_ReadFile", which runs, in order,
 * creating the report on the RTU, reading it and deleting it. A successful read moves to
 * "Completed", where the report is written to the PC and the workflow exits with the writer's
 * outcome.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.WorkflowRules;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.EventAggregatorMessages;
using RtuAdmin.App.Uploading.ServiceReport.Views;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    /// <summary>
    /// Marker interface that gives these rules a type of their own for registration and for
    /// ConnectAndRunDependentWorkflowBuilder.
    /// </summary>
    public interface IUploadServiceReportWorkflow : IDataChannelWorkflowRules
    {
    }

    // ReSharper disable once UnusedType.Global
    public class UploadingServiceReportWorkflow : WorkflowRules<IFileTransferWorkflowContext>, IUploadServiceReportWorkflow
    {
        public UploadingServiceReportWorkflow(ISystemDefinition system) : base("Upload Service Report", system)
        {
            // A final outcome message is wrapped in an OutcomeMessage with WorkflowMessage set.
            SetFinalOutcomeMessage = message => new OutcomeMessage { WorkflowMessage = message };
        }


        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            OnBegin.EnterStep("_ReadFile");

            using (var connect = AddStep<FileReadResult>("Connect"))
            {
            }
            {
                var readFile = AddStep<FileReadResult>("_ReadFile");
                // The order matters: the file exists only after the create command runs, and it is
                // deleted only after it has been read.
                readFile.OnEntry.
                    StartActivity<RtuReportFileCreateActivity>().
                    Then<ReadFileOverDataChannelActivity>().
                    Then<RtuReportFileDeleteActivity>();
                // Any result of the read other than Succeeded raises a final outcome of
                // FailedToCompleteRequest.
                readFile.OnUnhandledResult.RaiseFinalOutcomeMessage(WorkflowResult.FailedToCompleteRequest);
                readFile.OnResult(FileReadResult.Succeeded).EnterStep("Completed");
            }
            using (var completed = AddStep<Outcome>("Completed"))
            {
                completed.OnEntry.StartActivity<WriteReportToPcActivity>();
                // Writer outcomes map to workflow results; anything besides Succeeded or Aborted
                // exits as FailedUnexpectedResult.
                completed.OnResult(Outcome.Succeeded).Exit(WorkflowResult.Succeeded);
                completed.OnResult(Outcome.Aborted).Exit(WorkflowResult.Aborted);
                completed.OnAnyUnhandledResult.Exit(WorkflowResult.FailedUnexpectedResult);
                completed.ProgressAvailable = false;
            }
        }
    }
}
