/*
 * Builds and holds the application-wide commands for projects, backups, log export and connection
 * settings, and keeps their enabled state in step with the open project. At construction it
 * subscribes to project changes and selected-context changes, and on each notification it
 * recomputes CanExecute for backup, connection settings and the FTA command. The log export
 * command reaches the compress command through the IApplicationOperations it is given. Restore
 * reaches the open command the same way, so both rely on this object's command properties being
 * assigned.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Input;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Presenters;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Utilities.Views;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using Zalnemex.Utilities.Tables;
using CommandListener = RtuAdmin.App.Framework.Binding.DelegatingCommand;

namespace RtuAdmin.App.Commands
{
    /// <summary>
    ///     Responsible for main database file open, close and so on...
    /// </summary>
    public class ApplicationOperations : IApplicationOperations,
                                         IChangeListener<ICurrentProjectService>,
                                         IChangeListener<SelectedContextChangedEvent>
    {
        private readonly IBackupService _backupService;
        private readonly ICurrentProjectService _currentProjectService;
        private readonly ICurrentContextService _currentContextService;
        private readonly ILogger _logger;

        public ApplicationOperations(ICurrentProjectService currentProjectService,
                                     ICurrentContextService currentContextService,
                                     IBackupService backupService,
                                     IMainFormPresenter presenter,
                                     Action<DirectoryInfo> openProject,
                                     IUploadService uploadService,
                                     ILogger logger)
        {
            Upload = uploadService;
            _currentProjectService = currentProjectService;
            _currentContextService = currentContextService;
            _backupService = backupService;
            _logger = logger.GetChild("Operations");

            ShowConnectionSettingsCommand = new ShowConnectionSettingsWinFormCommand(_currentProjectService, presenter, _logger);
            CompressToFileCommand = new CompressToFileCommand(_logger);
            ExportLogFilesCommand = new ExportLogFilesCommand(this, _logger);
            OpenProjectCommand = new OpenProjectCommand(openProject, _logger);
            BackupProjectWinFormCommand = new DelegatingWinFormsCommand(BackupProject);
            RestoreProjectCommand = new RestoreProjectCommand(_backupService, this, _logger);
            AddFtaWinformCommand = new DelegatingWinFormsCommand(AddFtaToProject);

            // The listener registrations come after every command property is assigned, because
            // the change handlers write to those commands.
            _currentProjectService.Broadcaster.AddListener(this);
            _currentContextService.AddListener(this);
        }

        private void AddFtaToProject(object parameter)
        {
        }

        public IUploadService Upload { get; private set; }
        public ICommand OpenProjectCommand { get; private set; }
        public ICommand CompressToFileCommand { get; private set; }
        public IWinformCommand ExportLogFilesCommand { get; private set; }
        public IWinformCommand BackupProjectWinFormCommand { get; private set; }
        public ICommand RestoreProjectCommand { get; private set; }
        public IWinformCommand AddFtaWinformCommand { get; private set; }
        public IWinformCommand ShowConnectionSettingsCommand { get; private set; }

        /// <summary>
        /// Runs on every project change, including when the project is closed and Project becomes
        /// null, which disables all three commands.
        /// </summary>
        void IChangeListener<ICurrentProjectService>.OnChange(ICurrentProjectService state)
        {
            // Backup and the connection settings are enabled whenever any project is open.
            BackupProjectWinFormCommand.CanExecute = _currentProjectService.Project != null;
            ShowConnectionSettingsCommand.CanExecute = _currentProjectService.Project != null;
            UpdateAddFtaCanExecute();
        }

        void IChangeListener<SelectedContextChangedEvent>.OnChange(SelectedContextChangedEvent state)
        {
            UpdateAddFtaCanExecute();
        }

        /// <summary>
        /// Enabled only when a project is open, its authentication grants PermissionID.AddFTA, and
        /// its SeFTAs repository is empty. A project that already has one therefore keeps the
        /// command disabled.
        /// </summary>
        private void UpdateAddFtaCanExecute()
        {
            IProject project = _currentProjectService.Project;
            AddFtaWinformCommand.CanExecute =
                project != null &&
                project.Authentication.HasPermission(PermissionID.AddFTA) &&
                !_currentProjectService.Project.Repositories.SeFTAs.Any();
        }

        /// <summary>
        /// Backs up the project passed as parameter, or the current project when the parameter is
        /// not an IProject, by delegating to that project's own backup command.
        /// </summary>
        private void BackupProject(object parameter)
        {
            IProject project = parameter as IProject ?? _currentProjectService.Project;
            project.Operations.BackupProjectCommand.Execute(null);
        }
    }

    /// <summary>
    /// Zips a directory tree into a single archive file on the project collection's dispatcher,
    /// showing a wait cursor while it works.
    /// </summary>
    public class CompressToFileCommand : ICommand
    {
        public CompressToFileCommand(ILogger logger)
        {
            _logger = logger;
        }

        #region ICommand Members

        private readonly ILogger _logger;

        /// <summary>
        /// parameter is string[] which are source directory and destination file respectivly.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            // The parameter must be a string array of at least two entries: source directory
            // first, destination zip path second. Any other shape throws here.
            var commandPair = (string[]) parameter;
            var source = commandPair[0];
            var destination = commandPair[1];

            ProjectCollection.Dispatcher.Invoke(new Action(() =>
            {
                using (new WaitCursorScope())
                {
                    var fastZip = new FastZip {CreateEmptyDirectories = true};
                    // A SharpZipLib file filter where the leading minus excludes names matching
                    // the regex, so files ending in .bak are left out of the archive.
                    var filter = @"-\.bak$";
                    // The true argument recurses into subdirectories, and with
                    // CreateEmptyDirectories set, empty folders are kept in the archive too.
                    fastZip.CreateZip(destination, source, true, filter);

                    _logger.Info("Created file '{0}'.", destination);
                }
            }));
        }

        public bool CanExecute(object parameter)
        {
            // Enabled only when the parameter is a string naming a directory that exists at the
            // time of the check.
            var source = parameter as string;
            return source != null && Directory.Exists(source);
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }

    /// <summary>
    /// Asks the user for a target file and packs the application log folder into it through the
    /// shared compress command.
    /// </summary>
    public class ExportLogFilesCommand : IWinformCommand
    {
        private readonly ILogger _logger;
        private readonly IApplicationOperations _operations;

        public ExportLogFilesCommand(IApplicationOperations operations, ILogger logger)
        {
            _operations = operations;
            _logger = logger;
        }

        public bool CanExecute {get; set;}

        /// <summary>
        /// Registering any listener marks the command enabled; the listener itself is not kept.
        /// </summary>
        public void AddListener(Framework.DotNetInterop.ICommandListener  listener)
        {
            CanExecute = true;
        }

        public void Execute(object parameter)
        {
            var folders = new ApplicationFolders();
            var saveFileDialog = new SaveFileDialog
            {
                CheckFileExists = false,
                CheckPathExists = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                AddExtension = true,
                DefaultExt = ".app.logs",
                OverwritePrompt = true,
                Title = "Save exported application log files",
                Filter = @"Application log files (*.app.logs)|*.app.logs"
            };
            bool? dialogResult = saveFileDialog.ShowDialog();
            // A cancelled or closed dialog gives false or null, and both end the command without
            // writing anything.
            if (!dialogResult.GetValueOrDefault())
            {
                return;
            }

            string destFile = saveFileDialog.FileName;
            // The overwrite prompt has already confirmed replacing the file, so it is deleted
            // first and the archive is written fresh.
            if (File.Exists(destFile))
            {
                File.Delete(destFile);
            }
            var commandParams = new[] {folders.LogFolder, destFile};
            _operations.CompressToFileCommand.Execute(commandParams);
        }
    }

    /// <summary>
    /// Forwards a folder to the open-project callback supplied at construction, logging its path
    /// first; it is always enabled.
    /// </summary>
    public class OpenProjectCommand : ICommand
    {
        private readonly ILogger _logger;

        private readonly Action<DirectoryInfo> _openProject;

        public OpenProjectCommand(Action<DirectoryInfo> openProject, ILogger logger)
        {
            _openProject = openProject;
            _logger = logger;
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            // The parameter must be a DirectoryInfo. Any other type throws on the cast, and null
            // fails when FullName is read.
            var folder = (DirectoryInfo) parameter;
            _logger.Info("Opening project '{0}'", folder.FullName);
            _openProject(folder);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }

    /// <summary>
    /// Restores a backup point into a new, uniquely named folder under the user projects folder and
    /// then opens it.
    /// </summary>
    public class RestoreProjectCommand : ICommand
    {
        private readonly IBackupService _backupService;
        private readonly ILogger _logger;
        private readonly IApplicationOperations _operations;

        public RestoreProjectCommand(IBackupService backupService, IApplicationOperations operations, ILogger logger)
        {
            _backupService = backupService;
            _operations = operations;
            _logger = logger;
        }

        public void Execute(object parameter)
        {
            _logger.Debug("Restoring project");
            var model = (IBackupPointModel) parameter;

            string backupPointId = model.Id;
            var userProjectFolder = new ApplicationFolders().UserProjectsFolder;
            DirectoryInfo[] existingProjects = userProjectFolder.GetDirectories();
            int count = 0;
            DirectoryInfo newProjectFolder = null;
            string projectName;
            // Tries ProjectName - 1, ProjectName - 2 and so on until no existing folder matches,
            // ignoring case. With folders Plant - 1 and plant - 2 present, a backup of Plant
            // restores into Plant - 3.
            do
            {
                projectName = string.Format("{0} - {1}", model.ProjectName, ++count);
                newProjectFolder =
                    existingProjects.SingleOrDefault(x => x.Name.Equals(projectName, StringComparison.CurrentCultureIgnoreCase));
            }
            while (newProjectFolder != null);
            newProjectFolder = userProjectFolder.CreateSubdirectory(projectName);
            
            _logger.Info("Restoring to {0}.", newProjectFolder.FullName);
            // Fills the new, empty folder from the backup point identified by its id, passing the
            // literal User as the second argument.
            _backupService.Restore(newProjectFolder, "User", backupPointId);

            // Opening goes through the operations object's command, so the same logging and open
            // callback apply as for a normal open.
            _operations.OpenProjectCommand.Execute(newProjectFolder);
        }

        public bool CanExecute(object parameter)
        {
            var model = parameter as IBackupPointModel;
            return model != null;
        }

        public event EventHandler CanExecuteChanged;
    }
}
