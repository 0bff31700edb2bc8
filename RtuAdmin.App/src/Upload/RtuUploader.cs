using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using IxvoRio.NWorkflow;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App
{
    /// <summary>
    /// Makes a project from a configuration uploaded from an RTU: the project the RTU was sent
    /// with (project.zip among the uploaded files) is unpacked into a new temporary project folder
    /// and opened.
    /// </summary>
    public class RtuUploader : IRtuUploader
    {
        private const string ProjectArchive = "project.zip";
        private const string InfoFile = "info.txt";
        private readonly string _uploadFolder;
        private readonly ILogger _logger;
        private readonly IOwningWindow _parent;
        private readonly IAccessControl _accessControl;

        public RtuUploader(string uploadFolder, PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService,
            IBackupService backupService, ILogger logger, IOwningWindow parent, INavigationController navigationController,
            Func<ISystemDefinition> getSystem, IAccessControl accessControl, ISelectByDiscoveryController selectByDiscoveryController,
            IRtuLoader rtuLoader, IChangeListener<IProject> projectDirtyChangedListener, IProjectStateListener projectStateListener)
        {
            _uploadFolder = uploadFolder;
            _logger = logger.GetChild("Upload");
            _parent = parent;
            _accessControl = accessControl;
        }

        public IQueuedOperation CreateImportedRTU(string projectPassword, ICompletedListener<Outcome> listener)
        {
            return ToolboxApplication.RootForm.Presenter.CommandEnqueue(() =>
            {
                string archive = Path.Combine(_uploadFolder, ProjectArchive);
                ShowInfo();
                // A configuration downloaded without its project leaves an empty archive.
                if (!File.Exists(archive) || new FileInfo(archive).Length == 0)
                {
                    _logger.Error("The upload holds no project ({0} is missing or empty).", ProjectArchive);
                    listener.OnCompleted(Outcome.Failed);
                    return;
                }
                try
                {
                    string folder = Path.Combine(ProjectCollection.Tempfolder, "Uploaded " + DateTime.Now.ToString("yyyyMMdd HHmmss"));
                    new FastZip().ExtractZip(archive, folder, null);
                    _logger.Info("Uploaded project unpacked to '{0}'.", folder);
                    var presenter = ToolboxApplication.RootForm.Presenter;
                    // On this command thread the open runs at once; only an opened project joins
                    // the presenter's projects.
                    presenter.OpenProject(folder, projectPassword);
                    listener.OnCompleted(presenter.Projects.Any(x => x.ProjectPath == Path.GetFullPath(folder)) ? Outcome.Succeeded : Outcome.Failed);
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Unable to open the uploaded project.", e);
                    listener.OnCompleted(Outcome.Failed);
                }
            }, CommandQueuePriority.Normal);
        }

        /// <summary>
        /// The uploaded RTU's info.txt is shown in the "Uploaded RTU" dialog.
        /// </summary>
        private void ShowInfo()
        {
            string infoPath = Path.Combine(_uploadFolder, InfoFile);
            if (File.Exists(infoPath))
            {
                _parent.Dispatcher.BeginInvoke(() =>
                {
                    var form = new ProjectInfoForm(_accessControl);
                    form.LoadFile(infoPath);
                    form.Show(_parent);
                });
            }
        }
    }
}
