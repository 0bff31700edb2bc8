/*
 * A progress listener that does nothing. The controller swaps it in on Cancel, so later progress
 * and completion calls are dropped.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    class NullScopedProgressListener : IScopedProgressListener
    {
        public void OnCompleted(IActivity<WorkflowResult> activity)
        {
        }

        public void OnProgress(string stepName, IProgress progress)
        {
        }

        public void OnProgress(IActivityProgress progress)
        {
        }

        public void Start(IActivityListener<WorkflowResult> listener)
        {
        }

        /// <summary>
        /// Stop does not call back the listener it receives.
        /// </summary>
        public void Stop(ICompletedListener listener)
        {
        }
    }
}
