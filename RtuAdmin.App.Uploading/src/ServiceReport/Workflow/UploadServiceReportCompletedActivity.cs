/*
 * Activity that shows the completion dialog through its presenter and finishes when the presenter
 * reports completion. Begin keeps the workflow's listener and starts the presenter with this
 * object as its listener. When OnCompleted arrives, the activity reports itself complete to the
 * workflow, and End then returns Succeeded. Cancel, OnEvent and both progress callbacks do
 * nothing.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Uploading.ServiceReport.Presenters;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    internal class UploadServiceReportCompletedActivity : IActivity<WorkflowResult>, IActivityListener<WorkflowResult>, IStepProgressListener
    {
        private readonly IUploadServiceReportCompletedPresenter _presenter;
        private IActivityListener<WorkflowResult> _listener;


        public UploadServiceReportCompletedActivity(IUploadServiceReportCompletedPresenter presenter)
        {
            _presenter = presenter;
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
            return WorkflowResult.Succeeded;
        }


        public void Begin(IActivityListener<WorkflowResult> listener)
        {
            // The listener must be stored before the presenter starts, because the presenter may
            // call OnCompleted, which uses it.
            _listener = listener;
            _presenter.Start(this);
        }


        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }


        void IActivityListener<WorkflowResult>.OnProgress(IActivityProgress progress)
        {
        }


        void IActivityListener<WorkflowResult>.OnCompleted(IActivity<WorkflowResult> activity)
        {
            // The workflow receives this activity rather than the one passed in.
            _listener.OnCompleted(this);
        }
    }
}
