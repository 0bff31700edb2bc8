/*
 * Sets up the top-level download container. It registers the system definition as itself and runs
 * the activity and workflow library builders against it. It then exposes one
 * GetFilesAndDownloadWorkFlow<DownloadFilesAndUpdateWorkFlow> under both its concrete type and
 * IWorkflowRules<WorkflowResult>.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;

namespace RtuAdmin.App.Downloading.IoC
{
    public class DownloaderWorkflowBuilder : ISubsystemBuilder
    {
        #region ISubsystemBuilder Members

        public void Build(ISystemDefinition system)
        {
            // Lets resolved workflows such as DownloadFilesAndUpdateWorkFlow take the container
            // itself as a constructor argument.
            system.HasInstance(system)
                .Provides<ISystemDefinition>();

            new LibraryActivitiesBuilder().Build(system);
            new LibraryWorkFlowsBuilder().Build(system);

            system.HasSingleton<GetFilesAndDownloadWorkFlow<DownloadFilesAndUpdateWorkFlow>>()
                .Provides<GetFilesAndDownloadWorkFlow<DownloadFilesAndUpdateWorkFlow>>().Provides<IWorkflowRules<WorkflowResult>>();
           
        }

        #endregion
    }
}
