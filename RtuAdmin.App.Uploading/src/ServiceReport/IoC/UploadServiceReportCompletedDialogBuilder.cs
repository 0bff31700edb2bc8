/*
 * Registers the upload-completed dialog as singletons: its activity, WinForms view and presenter.
 * It also adds CompletedWorkflowRules closed over that activity, exposed as
 * ICompletedWorkflowRules. The rules start the activity, and the activity starts the presenter.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Uploading.ServiceReport.Presenters;
using RtuAdmin.App.Uploading.ServiceReport.Views;
using RtuAdmin.App.Uploading.ServiceReport.Workflow;

namespace RtuAdmin.App.Uploading.ServiceReport.IoC
{
    public class UploadServiceReportCompletedDialogBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasInstance(system).Provides<ISystemDefinition>();

            // Registered under its concrete type because that type is the argument given to
            // CompletedWorkflowRules below.
            system.HasSingleton<UploadServiceReportCompletedActivity>().Provides<UploadServiceReportCompletedActivity>();
            system.HasSingleton<UploadServiceReportCompletedView>().Provides<IUploadCompletedView>();
            system.HasSingleton<UploadServiceReportCompletedPresenter>().Provides<IUploadServiceReportCompletedPresenter>();

            system.HasSingleton<CompletedWorkflowRules<UploadServiceReportCompletedActivity>>().Provides<ICompletedWorkflowRules>();
        }
    }
}
