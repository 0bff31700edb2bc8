using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows
{
    /// <summary>
    /// Workflow rules that finish with success as soon as they start.
    /// </summary>
    public interface IImmediateSuccessWorkflowRules : NWorkflow.IWorkflowRules<WorkflowResult>
    {
    }
}
