using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    /// <summary>
    /// An activity in which the user picks a folder.
    /// </summary>
    public interface ISelectFolderActivity : NWorkflow.IActivity<WorkflowResult>
    {
    }
}
