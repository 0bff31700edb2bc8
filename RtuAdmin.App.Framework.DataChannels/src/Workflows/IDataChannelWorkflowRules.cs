using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    /// <summary>
    /// The rules of a workflow that connects a data channel and runs its dependent workflow on it.
    /// </summary>
    public interface IDataChannelWorkflowRules : IWorkflowRules<WorkflowResult>
    {
    }
}
