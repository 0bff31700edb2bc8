/*
 * Exposes a WorkflowResult activity for a rules type T that is limited to IWorkflowRules of
 * WorkflowResult.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    public interface IProxy<T> where T : IWorkflowRules<WorkflowResult>
    {
        IActivity<WorkflowResult> Instance { get; }
    }
}
