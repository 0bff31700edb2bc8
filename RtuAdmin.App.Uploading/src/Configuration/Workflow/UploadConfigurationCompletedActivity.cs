/*
 * An activity that finishes as soon as it is started. Begin reports completion to its listener at
 * once, End gives WorkflowResult.Pass, and the cancel, event and listener callbacks do nothing, so
 * anything sent to it is ignored.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Uploading.Configuration.Workflow
{
    internal class UploadConfigurationCompletedActivity : IActivity<WorkflowResult>, IActivityListener<WorkflowResult>,
                                                          IStepProgressListener
    {
        public UploadConfigurationCompletedActivity()
        {
            SyncRoot = new object();
        }

        public void Cancel()
        {
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        public WorkflowResult End()
        {
            return WorkflowResult.Pass;
        }

        public void Begin(IActivityListener<WorkflowResult> listener)
        {
            // Completion is reported synchronously, so the listener is called before Begin
            // returns.
            listener.OnCompleted(this);
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }

        void IActivityListener<WorkflowResult>.OnProgress(IActivityProgress progress)
        {
        }

        void IActivityListener<WorkflowResult>.OnCompleted(IActivity<WorkflowResult> activity)
        {
        }
    }
}
