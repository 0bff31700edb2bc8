/*
 * Fills the subsystem for downloading one file. The file itself is registered as IFile, alongside
 * the download and audit activities and the DownloadNextFileAndUpdateWorkFlow<T> that runs them; T
 * chooses the updater monitoring workflow.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Downloading.Workflows
{
    public class DownloadFileAndUpdateWorkflowBuilder<T> : ISubsystemBuilder where T : WorkflowRules<Outcome>
    {
        private readonly IFile _file;

        public DownloadFileAndUpdateWorkflowBuilder(IFile file)
        {
            _file = file;
        }
        #region ISubsystemBuilder Members

        public void Build(ISystemDefinition system)
        {
            // Each per-file subsystem registers its own file, so the activities resolved inside it
            // receive that file as IFile.
            system.HasInstance(_file).Provides<IFile>();

            system.HasSingleton<DownloadUsrTgzFileActivity>().Provides<DownloadUsrTgzFileActivity>();
            system.HasFactory<SendAuditFilesActivity>().Provides<SendAuditFilesActivity>();

            system.HasSingleton<DownloadNextFileAndUpdateWorkFlow<T>>().Provides<DownloadNextFileAndUpdateWorkFlow<T>>();
        }

        #endregion
    }
}
