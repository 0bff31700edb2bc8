using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    /// <summary>
    /// An activity whose progress is shown while it runs: it listens to the activity it monitors
    /// and is told when the progress display completes.
    /// </summary>
    public interface IProgressMonitoredActivity : NWorkflow.IActivity<WorkflowResult>,
        NWorkflow.IActivityListener<WorkflowResult>, ICompletedListener
    {
    }
}
