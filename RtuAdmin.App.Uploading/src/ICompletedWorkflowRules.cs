using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Uploading
{
    /// <summary>
    /// The rules run after an upload has completed, as the success step of the gated upload
    /// workflow.
    /// </summary>
    public interface ICompletedWorkflowRules : IWorkflowRules<WorkflowResult>
    {
    }
}
