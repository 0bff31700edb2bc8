using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Presenters
{
    /// <summary>
    /// Workflow rules that run a progress-monitored activity.
    /// </summary>
    public interface IProgressMonitoredWorkflow : IWorkflowRules<WorkflowResult>
    {
    }
}
