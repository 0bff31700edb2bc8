/*
 * Builds a one-step workflow that exits with Failure as soon as it starts, with progress turned
 * off. InnerDownloadFirmwareFilesWorkFlow uses it as its "No files to download" composite step.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Downloading.Workflows
{
    class NoFilesToDownloadErrorWorkflow : WorkflowRules<Outcome>
    {
        public NoFilesToDownloadErrorWorkflow(ISystemDefinition system) : base("", system)
        {
        }


        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            OnBegin.EnterStep("No files to download");

            using (var step = AddStep<Outcome>("No files to download"))
            {
                step.OnEntry.Exit(Outcome.Failure);
                step.ProgressAvailable = false;
            }
        }
    }
}
