/*
 * Listener for activity and step progress that starts with an inner activity listener and stops
 * with a completion listener.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows
{
    public interface IScopedProgressListener : IActivityListener<WorkflowResult>, IStepProgressListener
    {
        void Start(IActivityListener<WorkflowResult> listener);
        void Stop(ICompletedListener listener);
    }
}
