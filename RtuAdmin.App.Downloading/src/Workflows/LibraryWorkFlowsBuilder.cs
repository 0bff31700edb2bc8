/*
 * Registers the download workflow types as factories. These are the updater run workflow for both
 * monitoring variants, the files workflow, both monitoring workflows, and the error workflow that
 * InnerDownloadFirmwareFilesWorkFlow uses for its "No files to download" step.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Downloading.Workflows.Updater;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;

namespace RtuAdmin.App.Downloading.Workflows
{
    public class LibraryWorkFlowsBuilder : ISubsystemBuilder
    {
        #region ISubsystemBuilder Members

        public void Build(ISystemDefinition system)
        {
            // Each RunUpdaterWorkFlow variant is registered under its own closed generic type,
            // because the two are distinct types to the container.
            system.HasFactory<RunUpdaterWorkFlow<MonitorUpdaterWithFeedbackWorkFlow>>().Provides<RunUpdaterWorkFlow<MonitorUpdaterWithFeedbackWorkFlow>>();
            system.HasFactory<RunUpdaterWorkFlow<MonitorUpdaterWithoutFeedbackWorkFlow>>().Provides<RunUpdaterWorkFlow<MonitorUpdaterWithoutFeedbackWorkFlow>>();
            system.HasFactory<DownloadFilesAndUpdateWorkFlow>().Provides<DownloadFilesAndUpdateWorkFlow>();
            system.HasFactory<MonitorUpdaterWithFeedbackWorkFlow>().Provides<MonitorUpdaterWithFeedbackWorkFlow>();
            system.HasFactory<MonitorUpdaterWithoutFeedbackWorkFlow>().Provides<MonitorUpdaterWithoutFeedbackWorkFlow>();

            system.HasFactory<NoFilesToDownloadErrorWorkflow>().Provides<NoFilesToDownloadErrorWorkflow>();
        }

        #endregion
    }
}
