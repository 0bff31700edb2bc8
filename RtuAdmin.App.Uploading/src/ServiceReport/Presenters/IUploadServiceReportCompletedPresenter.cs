/*
 * Presenter for the finished service-report upload: exposes view-report and close commands, and
 * starts with a listener that receives the workflow result.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;

namespace RtuAdmin.App.Uploading.ServiceReport.Presenters
{
    public interface IUploadServiceReportCompletedPresenter
    {
        IWinformCommand ViewReportCommand { get; }
        IWinformCommand CloseCommand { get; }
        void Start(IActivityListener<WorkflowResult> listener);
    }
}
