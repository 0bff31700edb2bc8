/*
 * Drives the main window: it builds the application's access, backup, navigation, upload and
 * download services once, then turns menu commands into work queued on the project collection's
 * command queue. Most commands capture state on the calling thread, queue a lambda through
 * CommandInvoke, CommandEnqueue or a project's Invoke, and come back to the window through
 * _view.Dispatcher for dialogs and tree changes. Opening runs OpenProjectFile (authorisation,
 * manifest check, migration, load) and then builds the project, group and RTU tree nodes; each RTU
 * queued for loading reports back through OnCompleted. Saving goes through SaveProject,
 * SaveAsProject or SaveProjectToAnotherLocation, which record progress in the project's
 * SavingState; the close sequence and the save methods poll that state. UiIsBusy and CopyCutItem
 * are shared state whose setters refresh the menus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App.Downloading.Controllers;
using RtuAdmin.App.Properties;
using Win32Mapi;
using FileUtil = Zalnemex.Utilities.FileUtil;
using RtuAdmin.App.Framework;
using NDependencyInjection;
using NDependencyInjection.interfaces;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.Policy.Store;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.Revision;
using RtuAdmin.App.Download;
using RtuAdmin.App.Upload;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views.Ports;
using RtuAdmin.Users.Controllers;
using RtuAdmin.Users.ViewModels;
using RtuAdmin.Users.ViewModels.Dialogs;
using RtuAdmin.App.Commands;
using RtuAdmin.App.Controllers;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Uploading;

namespace RtuAdmin.App.Presenters
{
    public partial class MainFormPresenter : ICompletedListener<IIsaGrafDataSet>, IMainFormPresenter
    {
        /// <summary>
        /// Handed to the backup, policy and reminder services and to every project, so they all
        /// read time from one source.
        /// </summary>
        private readonly IClock _clock;
        private readonly ErrorProvider _errorProvider;
        private readonly ILogger _logger;
        private readonly IMainView _view;
        /// <summary>
        /// Project that cut RTUs are copied into. CutRtu clears its RTUs before each copy and
        /// dereferences it without a check, so it must be assigned before a cut runs.
        /// </summary>
        public ToolboxProject CutProject;
        /// <summary>
        /// RTU last copied or cut, for a later paste. CutRtu sets it to null while the cut is in
        /// progress and to the copy once the copy exists.
        /// </summary>
        private object _copyCutItem;
        /// <summary>
        /// Lock for BuildRtus, so two opens of the same project cannot both miss FindRtu and create
        /// and queue the same RTU twice.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Backing field for UiIsBusy, written from both the UI thread and the command queue's
        /// thread.
        /// </summary>
        private bool _uiIsBusy;

        /// <summary>
        /// The order of construction matters: the access service must exist before the tree view
        /// and policy controller take it, and the conduits below must be handed out before the
        /// services they lead to exist.
        /// </summary>
        public MainFormPresenter(IMainView view, ICurrentContextService contextService, Action<DirectoryInfo> openProject, IClock clock,
            ErrorProvider errorProvider, ILogger logger)
        {
            _view = view;
            _clock = clock;
            _errorProvider = errorProvider;
            _logger = logger;

            ContextService = contextService;
            DictionaryChangeBroadcaster = new ChangeBroadcaster<object>();

            PreSaveBroadcaster = new ChangeBroadcaster<PreSaveNotificationEvent>();
            // A static assignment, so every ProjectCollection shares the broadcaster of the
            // presenter built last.
            ProjectCollection.PreSaveBroadcaster = PreSaveBroadcaster;

            ApplicationAuthenticationService = new ApplicationAuthenticationAndAccessController(_clock, _logger);
            // The delegates are read on each use, not now: GetCurrentAccessControl points this
            // same service at whichever project is current, the first flag is true when ISaGRAF is
            // missing, and the second reads the view's busy state.
            CurrentProjectAccessControlService = new AuthenticationAndAccessService(
                ApplicationAuthenticationService, GetCurrentAccessControl, () => !ToolboxApplication.IsaGrafInstalled, () => _view.UiIsBusy, _view, _logger);
            CurrentProjectAccessControlService.Update();
            // Fallback policy provider; GetCurrentPolicyProvider returns it only while no project
            // is open.
            Policy = ApplicationAuthenticationService;

            BackupService = new BackupService(100, _clock, _logger);
            BackupRepositories = new BackupModelRepositories(BackupService, _logger);
            // Loads the backup records that GetMostRecentBackup searches when offering a restore.
            BackupRepositories.Load();

            CurrentProjectService = new CurrentProjectService(new StateBroadcaster<ICurrentProjectService>(new ChangeBroadcaster<ICurrentProjectService>()));

            var policyStore = new PolicyStore(_logger);
            policyStore.Load();

            PortConfigDialogFactory = new PortConfigDialogFactory(ContextService);
            // GetCurrentAccessControl returns the shared CurrentProjectAccessControlService, so
            // the tree keeps seeing the current project's access even though it is passed only
            // once here.
            ProjectTreeView = new ProjectTreeView(view.ProjectsTree, _logger, GetCurrentAccessControl(), ContextService, _view.Dispatcher);
            Status = new ApplicationStatusPresenter(view, _logger);
            PolicyController = new ApplicationSecurityPolicyController(_clock, _logger, GetCurrentPolicyProvider, GetCurrentAccessControl);
            ViewOptions = new ViewOptionsController(_logger);

            Navigation = new ProjectNavigationController(CurrentProjectService, ProjectTreeView, ContextService, view, _logger);

            // Operations needs the upload service, the upload service needs Operations and the
            // uploader factory, and the factory needs the discovery controller, which needs
            // Operations. The two conduits are passed in before their targets exist and are
            // pointed at them by SetTarget below, which breaks that cycle; the calls must keep
            // this order.
            var factoryConduit = new FactoryConduit<IRtuUploader>();
            var uploadServiceConduit = new UploadServiceConduit();
            Operations = new ApplicationOperations(CurrentProjectService, ContextService, BackupService, this,
                openProject, uploadServiceConduit, _logger);
            // Completes the upload conduit now that Operations exists; GetSystemDefinition is
            // passed as a delegate so each upload gets a fresh container.
            uploadServiceConduit.SetTarget(new UploadService(new Cp30DeviceInfo(), view, _logger, GetSystemDefinition, GetCurrentAccessControl, factoryConduit,
                Operations));
            SelectByDiscoveryController = new SelectByDiscoveryController(_logger, CurrentProjectAccessControlService, Operations);
            // Completes the factory conduit last, once the discovery controller it depends on
            // exists.
            factoryConduit.SetTarget(new RtuUploaderFactory(PortConfigDialogFactory, ContextService, BackupService, _logger, view, Navigation,
                GetSystemDefinition, CurrentProjectAccessControlService, SelectByDiscoveryController, view,
                view,
                view));

                // The five download methods are passed as handlers; each only queues its work, so
                // the controller never blocks the UI thread on a download.
                DownloadAccessController = new DownloadAccessController(
                    DownloadFirmware, 
                    DownloadConfig, 
                    DownloadLogic, 
                    DownloadConfigLogic,
                    DownloadConfigLogicProject,
                    this._logger);
        }

        public ApplicationStatusPresenter Status { get; private set; }

        public DownloadAccessController DownloadAccessController { get; private set; }

        /// <summary>
        /// False puts the application in maintenance mode: GetInitialTitleText marks the title and
        /// NotifyUserIfUserMayNotSaveProject refuses every save.
        /// </summary>
        public bool IsaGrafInstalled => ToolboxApplication.IsaGrafInstalled;

        public ISelectByDiscoveryController SelectByDiscoveryController { get; private set; }

        public IApplicationOperations Operations { get; private set; }

        public IRtu GetCurrentRtu()
        {
            return CurrentRtu;
        }

        public void ShowError(Control control, string error)
        {
            _errorProvider.SetError(control, error);
        }

        public ProjectTreeView ProjectTreeView { get; private set; }

        public INavigationController Navigation { get; private set; }

        public ViewOptionsController ViewOptions { get; private set; }

        public PortConfigDialogFactory PortConfigDialogFactory { get; private set; }

        public ChangeBroadcaster<PreSaveNotificationEvent> PreSaveBroadcaster { get; private set; }

        public ChangeBroadcaster<object> DictionaryChangeBroadcaster { get; private set; }

        public ICurrentProjectService CurrentProjectService { get; private set; }

        public BackupModelRepositories BackupRepositories { get; private set; }

        public BackupService BackupService { get; private set; }

        public ApplicationAuthenticationAndAccessController ApplicationAuthenticationService { get; private set; }

        public IAuthenticationAndAccessService CurrentProjectAccessControlService { get; private set; }

        public ICurrentContextService ContextService { get; private set; }

        /// <summary>
        /// Assigned from outside after construction. OnCompleted, CommandInvoke, CommandEnqueue,
        /// EnterBusyScope and the open and close paths dereference it without a check, so it must
        /// be set before any of them run.
        /// </summary>
        public ProjectCollection Projects { get; set; }

        /// <summary>
        ///     Gets the active project.
        /// </summary>
        public ToolboxProject CurrentProject => Projects?.Current;

        /// <summary>
        /// Null when no project is open or the open project has no RTU selected.
        /// </summary>
        public Rtu CurrentRtu => CurrentProject?.Rtus.SelectedRtu;

        public Module CurrentModule
        {
            get { return CurrentProject?.Modules.SelectedModule; }
            // With no project open the assignment is dropped, and the getter keeps returning null.
            set
            {
                if (CurrentProject != null)
                {
                    (CurrentProject.Modules.SelectedModule) = value;
                }
            }
        }

        [UsedImplicitly]
        public bool UiIsBusy
        {
            get { return _uiIsBusy; }
            // Only a real change refreshes the menus, and BeginInvoke lets the command queue's
            // thread set it without waiting for the UI thread.
            set
            {
                if (_uiIsBusy != value)
                {
                    _uiIsBusy = value;
                    _view.Dispatcher.BeginInvoke(_view.SetMenus);
                }
            }
        }

        public object CopyCutItem
        {
            get { return _copyCutItem; }
            // Unlike UiIsBusy, every assignment refreshes the menus, even when the value is
            // unchanged, and SetMenus is called on the setting thread rather than through the
            // dispatcher.
            set
            {
                _copyCutItem = value;
                _view.SetMenus();
            }
        }

        /// <summary>
        /// Passed to the container as ISecurityPolicyController by GetSystemDefinition.
        /// </summary>
        private ApplicationSecurityPolicyController PolicyController { get; set; }

        /// <summary>
        /// Stays the application-level provider; GetCurrentPolicyProvider uses it whenever no
        /// project is open.
        /// </summary>
        private IPolicyProvider Policy { get; set; }

        /// <summary>
        ///     Events received when ISaGRAF has loaded.
        /// </summary>
        public void OnCompleted(IIsaGrafDataSet dataSet)
        {
            _logger.Debug("ISaGRAF load completed.");
            // Each RTU queued by BuildRtus reports its loaded ISaGRAF data set here, with this
            // presenter as listener.
            IIsaGrafDataSet isa = dataSet;
            // As with the loading waits, a data set that failed to load is not handed on.
            if (isa.LoadState == LoadState.LoadFailed)
            {
                return;
            }

            // The project is matched by the ISaGRAF system's root folder. A null match still lets
            // the checks below run but skips the tree update.
            ToolboxProject project = Projects.FindProject(isa.IsaSystem.GetFolder(IsaFolder.RootFolder));

            // The checks run on the command queue so they stay in order with other project work,
            // such as a save started while RTUs were loading.
            CommandInvoke(() =>
            {
                // Only 0 and 2 are accepted. Any other value, for example 1, marks the data set
                // Error and shows the message, but the group fix and tree refresh below still run.
                if ((isa.ResourceNumber != 2) && (isa.ResourceNumber != 0))
                {
                    isa.LoadState = LoadState.Error;
                    _logger.Error("ResourceNb = " + isa.ResourceNumber + ", when is should equal 2");
                    // BeginInvoke so the queue does not wait for the user to close the message
                    // box; ShowMessageBox then blocks only the UI thread.
                    _view.Dispatcher.BeginInvoke(() =>
                        {
                            string s = "Error in \"" + isa.IsaSystem.RtuName + "\"\nISaGRAF project has a bad ResourceNb value.\nResourceNb = " +
                                        isa.ResourceNumber;

                            ShowMessageBox(s, "Error in ISaGRAF Project", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        });
                }

                isa.Groups.FixKfGroup(ToolboxApplication.Brand.ShortBaseProtocol);

                if (project != null)
                {
                    // Both calls marshal to the UI thread themselves; queuing them here keeps the
                    // tree update after the group fix.
                    _view.Dispatcher.BeginInvoke(() =>
                    {
                        SetIsaDataSetTreeDisplay(project, isa);
                        ReloadWorkSpaceIfSelected(isa);
                    });
                }
            }, CommandQueuePriority.Normal);
        }


        /// <summary>
        /// A match is also selected in the tree, which is how OpenProject brings an already open
        /// project into focus.
        /// </summary>
        public bool IsProjectOpened(string projectPath)
        {
            return ProjectTreeView.SelectByProjectPath(projectPath);
        }

        public void OpenProject()
        {
            DialogResult dialogResult = DialogResult.None;

            // CheckFileExists is off, so the user may pick a folder that has no project file yet;
            // OpenProjectFile checks the path later.
            var fd = new OpenFileDialog
            {
                Filter = @"Project Database (" + ToolboxApplication.Brand.ProjectFile + @")|" + ToolboxApplication.Brand.ProjectFile,
                FilterIndex = 0,
                CheckPathExists = false,
                CheckFileExists = false
            };

            // Falls back to the user's Documents folder when no project has been opened before.
            string startPath = Properties.Settings.Default.PreviousProjectPath;
            if (string.IsNullOrEmpty(startPath))
            {
                startPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            fd.InitialDirectory = startPath;
            fd.RestoreDirectory = true;

            // Modal on the UI thread; the open itself is queued below so the window stays
            // responsive while the project loads.
            dialogResult = fd.ShowDialog(_view);

            if (dialogResult == DialogResult.OK)
            {
                // The folder of the chosen file.
                var projectFolder = Path.GetDirectoryName(fd.FileName);

                // An already open project is only focused, never opened a second time.
                if (IsProjectOpened(projectFolder))
                    // set focus to opened project and don't open again.
                {
                    _view.ClearStatusText();
                    return;
                }

                // The full file name is passed; OpenProjectFile reduces a path ending in mdb to
                // its folder and treats any other path as the folder itself.
                CommandInvoke(() => { OpenProject(fd.FileName, null, false); }, CommandQueuePriority.Normal);
            }
        }

        public void SaveSettings()
        {
            try
            {
                // Location and size are stored only in the Normal state, so closing while
                // maximised or minimised keeps the last restored bounds.
                if (_view.WindowState == FormWindowState.Normal)
                {
                    Properties.Settings.Default.WindowLocation = _view.Location;
                    Properties.Settings.Default.WindowSize = _view.Size;
                }

                Properties.Settings.Default.WindowsState = _view.WindowState;
                Properties.Settings.Default.Save();
            }
            catch (Exception exception)
            {
                // A failed save is logged only, so closing the application is never stopped by the
                // settings file.
                _logger.ErrorException("Exception while saving settings.", exception);
            }
        }

        /// <summary>
        /// Returns true when the window may close now; false when a queued save-and-close sequence
        /// will close it later through OnCloseAllProjectsFinished.
        /// </summary>
        public bool OnApplicationClosing()
        {
            _view.AssertRunningInUiThread();
            _view.Enabled = false;

            _logger.Info("Closing all projects.");

            // Read once: without the permission no project can be saved, so every project counts
            // as clean and is closed without a prompt.
            bool hasPermissionToSave = GetCurrentAccessControl().HasPermission(PermissionID.SaveProject);

            // Copied into a list because Projects is changed inside the loop. Example: A clean, B
            // dirty and C deleted, with permission: A is closed and removed, C is only removed,
            // and B is left for the prompt.
            var cleanProjects = new List<ToolboxProject>(Projects.Where(x => !x.IsDirty || !hasPermissionToSave || x.Deleted));

            foreach (var project in cleanProjects)
            {
                // A deleted project is only dropped from the collection; CloseProject is not run
                // for it.
                if (!project.Deleted)
                {
                    CloseProject(project);
                }

                Projects.Remove(project);
            }

            // Any dirty projects left?
            if (Projects.Count == 0)
            {
                return true; // No. Close the application.
            }

            // Re-enabled so the user can answer the save prompts that the sequence shows.
            _view.Enabled = true;
            _logger.Debug("Has {0} projects for the user to save.", Projects.Count);

            // For each remaining project.
            var sequence = new QueuedCommandsSequence(Projects.CommandQueue, OnCloseAllProjectsFinished);
            // One step per remaining project, run in turn on the collection's queue. The predicate
            // reports a project whose save was cancelled, and OnCloseAllProjectsFinished receives
            // the cancelled flag.
            foreach (ToolboxProject project in Projects)
            {
                sequence.Enqueue(project, () =>
                {
                    AskToSaveAndCloseProject(project);
                }, x => x.SavingState == SavingState.Cancelled, "Save and close project");
            }
            sequence.Start();

            return false; // Do not close the application yet.
        }

        /// <summary>
        ///     Asks whether to save the project, saves it if requested, and closes it unless the user cancels.
        /// </summary>
        public IQueuedOperation AskToSaveAndCloseProject(ToolboxProject project)
        {
            // Runs on the project's own queue. Ends in one of three ways: the project is saved and
            // closed, closed without saving, or left open with SavingState Cancelled.
            _logger.Debug("Ask to save and close project '{0}'.", project.Name);

            return project.Invoke(() =>
            {
                // InSequence marks the project as being inside the close sequence until a save or
                // cancel changes the state.
                project.SavingState = SavingState.InSequence;
                // Without save permission a dirty project falls to the user-settings branch, so
                // only the security policy can still be saved.
                if (project.IsDirty &&
                    GetCurrentAccessControl().HasPermission(PermissionID.SaveProject))
                {
                    string s = "Do you want to save changes to \"" + project.ProjectDisplayName + "\"?";

                    DialogResult result = ShowMessageBox(s, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                    if (result == DialogResult.Cancel)
                    {
                        // Cancelled keeps the project open and is what the close sequence's
                        // predicate looks for.
                        project.SavingState = SavingState.Cancelled;
                        return;
                    }

                    if (result == DialogResult.Yes)
                    {
                        // SaveProject queues its work and returns. The loop polls every 10 ms
                        // until the state leaves Saving, and a cancelled save returns before
                        // CloseProject so the project stays open.
                        SaveProject(project);
                        while (project.SavingState == SavingState.Saving)
                        {
                            Thread.Sleep(10);
                        }

                        if (project.SavingState == SavingState.Cancelled)
                        {
                            return;
                        }
                    }
                }
                else if (project.Repositories.SecurityPolicy.IsDirty)
                {
                    string text = string.Format("Do you want to save changes to your '{0}' user settings?", project.ProjectDisplayName);
                    DialogResult result = ShowMessageBox(text, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                    if (result == DialogResult.Cancel)
                    {
                        project.SavingState = SavingState.Cancelled;
                        return;
                    }

                    if (result == DialogResult.Yes)
                    {
                        // Choosing No in either branch falls through and closes the project
                        // without saving.
                        SaveUserSettings(project);
                    }
                }

                CloseProject(project);
            }, CommandQueuePriority.Normal);
        }

        /// <summary>
        ///     Executes Download.Config command
        /// </summary>
        public void DownloadConfig(object parameter)
        {
            // The service is built inside the queued action because GetDownloadService throws on
            // the UI thread, and CurrentRtu is read when the action runs, not when the menu was
            // clicked.
            _logger.Info("Download configuration selected.");
            CommandInvoke(() => { GetDownloadService("Download.Config").DownloadConfig(); }, CommandQueuePriority.Normal);
        }

        /// <summary>
        ///     Executes Download.ConfigLogic command
        /// </summary>
        public void DownloadConfigLogic(object parameter)
        {
            _logger.Info("Download configuration and logic selected.");
            CommandInvoke(() => GetDownloadService("Download.ConfigLogic").DownloadConfigLogic(), CommandQueuePriority.Normal);
        }

        /// <summary>
        /// Same pattern as the other downloads; the string only names the child logger.
        /// </summary>
        public void DownloadConfigLogicProject(object parameter)
        {
            _logger.Info("Download configuration, logic, and project selected.");
            CommandInvoke(() => GetDownloadService("Download.ConfigLogicProject").DownloadConfigLogicProject(), CommandQueuePriority.Normal);
        }

        /// <summary>
        ///     Executes Download.Firmware command
        /// </summary>
        public void DownloadFirmware(object parameter)
        {
            _logger.Info("Download firmware selected.");
            CommandInvoke(() => GetDownloadService("Download.Firmware").DownloadFirmware(), CommandQueuePriority.Normal);
        }

        /// <summary>
        ///     Executes Download.Logic command
        /// </summary>
        public void DownloadLogic(object parameter)
        {
            _logger.Info("Download logic selected.");
            CommandInvoke(() => GetDownloadService("Download.Logic").DownloadLogic(), CommandQueuePriority.Normal);
        }

        /// <summary>
        /// A new container is built on each call, so GetAuthentication and the other registrations
        /// reflect the project current at that moment.
        /// </summary>
        public ISystemDefinition GetSystemDefinition()
        {
            var systemDefinition = new SystemDefinition();

            // Registers the definition itself, so the components it builds can ask for it.
            systemDefinition.HasInstance(systemDefinition).Provides<ISystemDefinition>();
            // One view object serves as owner window, dispatcher owner and project-completion
            // listener.
            systemDefinition.HasInstance(_view).Provides<IWin32Window>().Provides<IOwningWindow>().Provides<ICompletedListener<IProject>>();
            systemDefinition.HasInstance(_view.Dispatcher).Provides<IDispatcher>();
            systemDefinition.HasInstance(_clock).Provides<IClock>();

            systemDefinition.HasInstance(ToolboxApplication.Brand).Provides<IToolboxBranding>();
            systemDefinition.HasInstance(new HostInfo()).Provides<HostInfo>();

            systemDefinition.HasInstance(ContextService).Provides<ICurrentContextService>();
            systemDefinition.HasInstance(BackupService).Provides<IBackupService>();
            // Resolves to the same shared access service that GetCurrentAccessControl has just
            // pointed at the current project.
            systemDefinition.HasInstance(GetAuthentication()).Provides<IAuthenticationService>();
            systemDefinition.HasInstance(PolicyController).Provides<ISecurityPolicyController>();
            systemDefinition.HasInstance(Navigation).Provides<INavigationController>();
            systemDefinition.HasInstance(SelectByDiscoveryController).Provides<ISelectByDiscoveryController>();

            // Registered by type rather than by instance, so the definition builds it.
            systemDefinition.HasSingleton<AccessControllerFactory>().Provides<IAccessControllerFactory>();

            return systemDefinition;
        }

        public void SaveProject(ToolboxProject project)
        {
            _logger.Info("Saving project '{0}'", project.Name);

            // Set before queuing so the menus reflect the save at once; the busy scope is entered
            // on the calling thread and disposed when the queued action ends, so it also covers
            // the time spent waiting in the queue.
            UiIsBusy = true;
            IDisposable busyScope = EnterBusyScope();
            project.Invoke(() =>
            {
                using (busyScope)
                {
                    UiIsBusy = true;
                    _view.ShowProgress("Saving Project", 0);
                    using (var wait = new WaitCursorScope())
                    {
                        // Capturing is switched off on the UI thread before saving.
                        StopCapturing();

                        // An exception here leaves the queued action; the using block still
                        // disposes the busy scope.
                        if (!File.Exists(project.DbPath))
                        {
                            string s = $"Save project that does not exist '{project.DbPath}'";
                            _logger.Error(s);
                            throw new RtuAdminException(s);
                        }

                        // The selected RTU's id is kept so it can be reselected after a save that
                        // reopens the project; 0 means none was selected. Example: RTU 7 selected,
                        // the save completes, SelectRtu(7).
                        var rtuid = 0;
                        if (CurrentRtu != null)
                        {
                            rtuid = CurrentRtu.Id;
                        }

                        // A display name that differs from the folder name means the project was
                        // renamed. Example: display name New in folder Old is saved under the
                        // parent folder as New.
                        if (!project.ProjectDisplayName.Equals(project.ProjectFolderName))
                        {
                            SaveProjectToAnotherLocation(project);

                        }
                        else
                        {
                            // Refusal sets Cancelled so the polling loop below and
                            // AskToSaveAndCloseProject stop waiting.
                            if (!NotifyUserIfUserMayNotSaveProject(project))
                            {
                                _view.ShowFinished(" ");
                                UiIsBusy = false;
                                project.SavingState = SavingState.Cancelled;
                                return;
                            }

                            // A temporary project has no permanent place, so it goes through the
                            // Save As dialog.
                            if (project.IsTemp || !File.Exists(project.DbPath))
                            {
                                SaveAsProject(project);
                            }
                            else
                            {
                                _view.Dispatcher.BeginInvoke(_view.Refresh);

                                // Without save permission only the user settings are saved.
                                if (GetCurrentAccessControl().HasPermissionToSaveProject())
                                {
                                    // SaveAndReopen saves here, on the command thread. The end of the
                                    // status, the backup prompt and RTU reselection run in its
                                    // completion callback. The return skips the reselection below so
                                    // it is not done twice.
                                    project.SaveAndReopen(new OnCompletionAction<ProjectSaveResult>(x => 
                                    {
                                        // The callback runs after the project has been reopened,
                                        // which is why the backup prompt and the reselection wait
                                        // for it.
                                        _view.ShowFinished(x == ProjectSaveResult.Succeeded ? "Saved" : "Saving failed");
                                        PromptForBackup(project);

                                        if (rtuid != 0)
                                        {
                                            SelectRtu(rtuid);
                                        }
                                    }));
                                    // Returns past the reselection below so it is not done twice.
                                    return;
                                }
                                else
                                {
                                    SaveUserSettings(project);
                                }
                            }
                        }

                        if (rtuid != 0)
                        {
                            SelectRtu(rtuid);
                        }
                    }

                    // Keeps the busy scope open while a save started above is still Saving, for
                    // example by SaveAsProject or SaveProjectToAnotherLocation.
                    while (project.SavingState == SavingState.Saving)
                    {
                        Thread.Sleep(10);
                    }
                }
            }, CommandQueuePriority.Normal);
        }
        
        /// <summary>
        /// Has a side effect: the shared service is pointed at the current project's
        /// authentication, or reset when none is open. Every caller gets the same instance, which
        /// reflects the project current at the latest call.
        /// </summary>
        public IAccessControl GetCurrentAccessControl()
        {
            if (CurrentProject != null)
            {
                CurrentProjectAccessControlService.SetCurrent(CurrentProject.Authentication);
            }
            else
            {
                CurrentProjectAccessControlService.Reset();
            }

            return CurrentProjectAccessControlService;
        }

        /// <summary>
        /// Example: an open secured project gives display name, version text, " - ", the initial
        /// text, then " - " and the signed-in user name; with no project it is only the initial
        /// text.
        /// </summary>
        public string GetTitle()
        {
            _view.AssertRunningInUiThread();

            string initialText = GetInitialTitleText();
            var title = "";
            if (CurrentProject != null)
            {
                title = CurrentProject.ProjectDisplayName + CurrentProject.VersionText + " - " + initialText;
                if (CurrentProject.IsSecured)
                {
                    title += string.Format(@" - {0}", CurrentProject.Authentication.CurrentUser.UserName);
                }
            }
            else
            {
                title = initialText;
            }
            return title;
        }

        public void Email(Mapi email)
        {
            // Captured now, so the queued action works on the project that was current when the
            // command was chosen.
            ToolboxProject currentProject = CurrentProject;
            // Queue for synchronizing with loading of RTUs. 
            CommandInvoke(() =>
            {
                // A dirty project must be saved before it is zipped. Cancelling or a failed
                // synchronous save logs off the mail session and sends nothing.
                if (currentProject.IsDirty)
                {
                    var result = DialogResult.None;
                    // Dispatcher.Invoke blocks the queue until the user answers, because the
                    // answer decides the next step.
                    _view.Dispatcher.Invoke(() => { result =
                        ShowMessageBox("The Project has to be saved.\r\nProceed?", "Save Project?", MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question); });
                    if (result == DialogResult.OK)
                    {
                        bool saveProject = currentProject.SynchronousSave();
                        if (!saveProject)
                        {
                            email.Logoff();
                            return;
                        }
                    }
                    else
                    {
                        email.Logoff();
                        return;
                    }
                }

                string projectName = currentProject.ProjectFolderName + @".zip";
                // The folder name plus .zip is made safe as a file name before it is joined to the
                // temp folder.
                projectName = FileUtil.GetSafeFilename(projectName);
                var destinationFilePath = Path.GetTempPath() + projectName;
                try
                {
                    // The path returned by ZipProject is used from here on, not the one passed in.
                    destinationFilePath = currentProject.ZipProject(destinationFilePath);
                }
                catch (Exception exception)
                {
                    ShowMessageBox(exception.Message, "Compressing Project Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                var creationDateString = DateTime.Now.ToLocalTime().ToString();
                var isaDatasetVersion = "Unknown";
                var displayName = "Unknown";
                if (currentProject != null)
                {
                    Rtu rtu = null;

                    // Only the first RTU is read, and only for the ISaGRAF version in the message;
                    // with no RTUs the version stays Unknown.
                    foreach (var r in currentProject.Rtus)
                    {
                        rtu = r;
                        break;
                    }

                    if (rtu != null)
                    {
                        isaDatasetVersion = rtu.CurrentIsaDataSet.ProjectVersion;
                    }

                    displayName = currentProject.ProjectDisplayName;
                }

                // The body lists project name, creation time, the versions the project was saved
                // with and is opened with, the ISaGRAF version and the operating system, separated
                // by blank lines.
                var msg = new StringBuilder();
                msg.AppendLine(@"Project name: " + displayName);
                msg.AppendLine();
                msg.AppendLine(@"Email creation date: " + creationDateString);
                msg.AppendLine();
                msg.AppendLine(@"Project created with " + ToolboxApplication.PROGRAMNAME + @" version: " +
                                  currentProject.ProjectVersion);
                msg.AppendLine();
                msg.AppendLine(@"Current " + ToolboxApplication.PROGRAMNAME + @" version: " + ToolboxApplication.PROGRAMVERSION);
                msg.AppendLine();
                msg.AppendLine(@"Current ISaGRAF version: " + isaDatasetVersion);
                var os = Environment.OSVersion;
                msg.AppendLine();
                msg.AppendLine(@"Operating System: " + os.VersionString);
                msg.AppendLine();

                var subject = ToolboxApplication.PROGRAMNAME + @" Project - " + displayName;
                // The zip is attached and sent, and the session is logged off afterwards.
                email.Attach(destinationFilePath);
                email.Send(subject, msg.ToString(), true);
                email.Logoff();
            }, CommandQueuePriority.Normal);
        }

        /// <summary>
        /// Always puts the action on the collection's queue with the collection as owner and an
        /// empty description.
        /// </summary>
        public IQueuedOperation CommandEnqueue(Action action, CommandQueuePriority priority)
        {
            return Projects.CommandQueue.Enqueue(Projects, action, priority, "");
        }

        /// <summary>
        /// Hands the action to Projects.Invoke. Callers that need the work finished wait on the
        /// returned operation, as DeleteRole and DeleteUser do.
        /// </summary>
        public IQueuedOperation CommandInvoke(Action action, CommandQueuePriority priority = CommandQueuePriority.Normal)
        {
            return Projects.Invoke(action, priority);
        }

        public void SaveAsProject()
        {
            // Checked before anything is queued, and the user is told when the permission is
            // missing.
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                return;
            }
            _logger.Info("User has selected 'SaveAs'.");

            UiIsBusy = true;
            // Captured now, because the current project may change before the queued action runs.
            ToolboxProject project = CurrentProject;
            IDisposable busyScope = EnterBusyScope();
            CommandEnqueue(() =>
            {
                using (busyScope)
                {
                    SaveAsProject(project);
                }
            }, CommandQueuePriority.Normal);
        }

        private IDisposable EnterBusyScope()
        {
            // Callers enter it on their own thread and dispose it at the end of their queued work,
            // so the busy period covers both the wait and the work.
            return new BusyCursorScope(Projects.EnterBusyScope());
        }

        public void OpenProject(string path, bool saveAs, string currentUser)
        {
            _logger.Info("Opening project '{0}'.", path);
            IDisposable busyScope = EnterBusyScope();
            CommandInvoke(() =>
            {
                using (busyScope)
                {
                    // OpenProjectFile runs inside the queued action, so migration and loading
                    // happen off the UI thread.
                    OpenProject(OpenProjectFile(path), saveAs, currentUser);
                }
            }, CommandQueuePriority.Normal);
        }

        /// <summary>
        /// Opens a project read from a file. After a save-as the project is reopened under the
        /// user who was signed in, without asking again.
        /// </summary>
        private bool OpenProject(ToolboxProject project, bool saveAs, string currentUser)
        {
            // With a user name from a Save As, the user is set before OpenProject(project) reads
            // CurrentUser, so no log-on is asked for. The cast requires the project's
            // authentication to be PolicyAuthenticationAndAccessController.
            if (project != null && saveAs && !string.IsNullOrWhiteSpace(currentUser))
            {
                ((PolicyAuthenticationAndAccessController) project.Authentication).SetCurrentUser(currentUser);
            }
            return OpenProject(project);
        }

        /// <summary>
        /// Does the work of opening a project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>True and project tree updated only if project was successfully opened.</returns>
        public bool OpenProject(ToolboxProject project)
        {
            // Null is what OpenProjectFile returns after a failure or a refusal, and it is
            // reported as not opened.
            if (project == null)
            {
                return false;
            }

            var authenticationService = project.Authentication;
            // Read before queuing; the same name is set again on the project after the RTU nodes
            // are built.
            string currentUserName = authenticationService.CurrentUser.UserName;
            // Set to false only by the queued action when the log-on fails; the value returned is
            // the one it holds when CommandInvoke returns.
            var succeeded = true;

            CommandInvoke(() =>
            {
                // A log-on is asked for only the first time a secured project is added, and only
                // when no user is known (a Save As copy keeps its user). A project that is already
                // open is rebuilt without asking again.
                if (!Projects.Contains(project) && authenticationService.ProjectIsSecured && string.IsNullOrEmpty(currentUserName))
                {
                    var logOn = new AuthenticateUser(_view, authenticationService, _logger);
                    if (!logOn.IsAuthenticated())
                    {
                        _view.SetStatusText("");
                        succeeded = false;
                        return;
                    }
                    // The policy is saved right after a successful log-on.
                    project.SaveSecurityPolicy();
                }

                // Order matters: the project is added to Projects and given its tree node first,
                // because BuildRtuTreeNodes looks the project node up to hang the RTU nodes under
                // it.
                BuildProjectAndGroupTreeNodes(project);
                IEnumerable<Rtu> rtus = BuildRtus(project);
                BuildRtuTreeNodes(project, rtus, currentUserName);
            }, CommandQueuePriority.Normal);

            return succeeded;
        }

        private void BuildRtuTreeNodes(ToolboxProject project, IEnumerable<Rtu> rtus, string currentUserName)
        {
            // Dispatcher.Invoke blocks the queue until the nodes exist, so later queued work sees
            // a complete tree.
            _view.Dispatcher.Invoke(() =>
                {
                    _logger.Debug("Building project RTU tree ndoes.");

                    Cursor cursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;

                    ProjectTreeNode projectTreeNode = ProjectTreeView.GetProjectNode(project);
                    RtuTreeNode firstRtuTreeNode = null;
                    foreach (Rtu rtu in rtus)
                    {
                        // False is passed for every node; the first node is remembered for
                        // selection.
                        var rtuTreeNode = projectTreeNode.NewRtuTreeNode(rtu, false);
                        if (firstRtuTreeNode == null)
                        {
                            firstRtuTreeNode = rtuTreeNode;
                        }
                    }

                    // Set again after the nodes are built, so the project keeps the user it was
                    // opened with.
                    if (!string.IsNullOrWhiteSpace(currentUserName))
                        ((PolicyAuthenticationAndAccessController) project.Authentication).SetCurrentUser(currentUserName);

                    ProjectTreeView.ExpandAll();

                    // A project without RTUs selects its own node; otherwise the first RTU is
                    // selected, which makes it CurrentRtu.
                    if (firstRtuTreeNode == null)
                    {
                        _view.ProjectsTree.SelectedNode = projectTreeNode;
                    }
                    else
                    {
                        _view.ProjectsTree.SelectedNode = firstRtuTreeNode;
                    }

                    Cursor.Current = cursor;
                });
        }

        private void BuildProjectAndGroupTreeNodes(ToolboxProject project)
        {
            _view.Dispatcher.Invoke(() =>
                {
                    Cursor cursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;

                    // UniqueAdd keeps a project already in the collection from being added twice
                    // when its tree is rebuilt.
                    Projects.UniqueAdd(project);
                    string projectName = project.ProjectDisplayName;
                    // Project nodes use image 1 and group nodes image 2; the node's Name is the
                    // display name.
                    var projectTreeNode = new ProjectTreeNode(projectName, project, CurrentProjectAccessControlService, ContextService, _view.Dispatcher,
                       _logger.GetChild("NavigationTree"
                            )) { Name = projectName, ImageIndex = 1, SelectedImageIndex = 1 };
                    var treeNodeData = new TreeNodeData(NavTreeNodeType.Project, 0, projectTreeNode.Text, project);
                    projectTreeNode.Data = treeNodeData;
                    ProjectTreeView.ProjectsNode.Nodes.Add(projectTreeNode);
                    projectTreeNode.ExpandAll();

                    _view.SetDeveloperSettings();
                    // The title is refreshed after the project is added.
                    _view.Text = GetTitle();

                    DataTable groups = project.SelectGroups();
                    foreach (DataRow group in groups.Rows)
                    {
                        // Rows marked Deleted but not yet saved are skipped, so removed groups
                        // never reappear in the tree.
                        if (group.RowState != DataRowState.Deleted)
                        {
                            var groupName = (string) group["Name"];
                            var groupTreeNode = new GroupTreeNode(groupName, CurrentProjectAccessControlService, ContextService, _view.Dispatcher, _logger)
                            {
                                Name = groupName,
                                ImageIndex = 2,
                                SelectedImageIndex = 2
                            };
                            // The group id from the row is stored in the node data so later tree
                            // actions can find the group.
                            var nodeData = new TreeNodeData(NavTreeNodeType.Group, (int) group["GroupId"], groupTreeNode.Text, project);
                            groupTreeNode.Data = nodeData;
                            projectTreeNode.Nodes.Add(groupTreeNode);
                        }
                    }

                    Cursor.Current = cursor;
                });
        }


        /// <summary>
        /// Reuses RTUs the project already holds and creates the rest from the table. Example: rows
        /// 3 and 5 with RTU 3 already loaded creates and queues only 5 and returns both 3 and 5.
        /// </summary>
        private IEnumerable<Rtu> BuildRtus(ToolboxProject project)
        {
            var o = new List<Rtu>();
            lock (_syncRoot)
            {
                foreach (DataRow rtuRow in project.Database.TblRtu.Rows)
                {
                    if (rtuRow.RowState != DataRowState.Deleted)
                    {
                        var rtuid = (int) rtuRow["RTUID"];

                        Rtu rtu = project.Rtus.FindRtu(rtuid);
                        if (rtu == null)
                        {
                            rtu = project.Rtus.NewRtu(rtuRow, false);
                            _logger.Debug("Queuing RTU {0} for loading.", rtuid);
                            // This presenter is the load listener, so each load ends in
                            // OnCompleted.
                            rtu.AddToLoadQueue(this);
                        }

                        o.Add(rtu);
                    }
                }
            }

            // Returned as an array, so callers iterate a fixed snapshot.
            return o.ToArray();
        }

        /// <summary>
        /// Conditional means calls to it are compiled only when the FOX symbol is defined;
        /// otherwise every call is removed.
        /// </summary>
        [Conditional("FOX")]
        private void LoadFtaTreeNodes(ProjectTreeNode projectTreeNode)
        {
            var ftaRepository = projectTreeNode.Data.Project.Repositories.SeFTAs;
            var ftas = ftaRepository.GetAll();
            foreach (var fta in ftas)
            {
                projectTreeNode.NewFTATreeNode(fta, false);
            }
        }

        /// <summary>
        /// Returns the first node created, or null when there are no RTUs.
        /// </summary>
        private static RtuTreeNode LoadProjectRtuTreeNodes(IEnumerable<Rtu> rtus, ProjectTreeNode projectTreeNode)
        {
            RtuTreeNode firstRtuTreeNode = null;
            foreach (Rtu rtu in rtus)
            {
                var rtuTreeNode = projectTreeNode.NewRtuTreeNode(rtu, false);
                if (firstRtuTreeNode == null)
                {
                    firstRtuTreeNode = rtuTreeNode;
                }
            }
            return firstRtuTreeNode;
        }

        /// <summary>
        /// Same rule as BuildRtus, but it locks on the presenter instead of _syncRoot and returns
        /// the list itself.
        /// </summary>
        private IEnumerable<Rtu> QueueProjectRtusToLoad(ToolboxProject project)
        {
            lock (this)
            {
                var o = new List<Rtu>();
                foreach (DataRow rtuRow in project.Database.TblRtu.Rows)
                {
                    if (rtuRow.RowState != DataRowState.Deleted)
                    {
                        var rtuid = (int) rtuRow["RTUID"];

                        Rtu rtu = project.Rtus.FindRtu(rtuid);
                        if (rtu == null)
                        {
                            rtu = project.Rtus.NewRtu(rtuRow, false);
                            _logger.Debug("Queuing RTU {0} for loading.", rtuid);
                            rtu.AddToLoadQueue(this);
                        }
                        o.Add(rtu);
                    }
                }
                return o;
            }
        }

        /// <summary>
        /// Same group rules as BuildProjectAndGroupTreeNodes, adding the nodes under the given
        /// project node without marshalling.
        /// </summary>
        private void LoadProjectGroups(ToolboxProject project, ProjectTreeNode projectTreeNode)
        {
            DataTable groups = project.SelectGroups();
            foreach (DataRow group in groups.Rows)
            {
                if (group.RowState != DataRowState.Deleted)
                {
                    var groupName = (string) group["Name"];
                    var groupTreeNode = new GroupTreeNode(groupName, CurrentProjectAccessControlService, ContextService, _view.Dispatcher, _logger)
                                                {Name = groupName, ImageIndex = 2, SelectedImageIndex = 2};
                    var nodeData = new TreeNodeData(NavTreeNodeType.Group, (int) group["GroupId"], groupTreeNode.Text, project);
                    groupTreeNode.Data = nodeData;
                    projectTreeNode.Nodes.Add(groupTreeNode);
                }
            }
        }

        public void OpenProject(string path, string projectPassword = null,
            bool saveAs = false)
        {
            Status.ClearStatusText();
            // An empty user name means a secured project asks for a log-on when it is first added.
            OpenProject(path, saveAs, "");
        }

        /// <summary>
        /// Send a warning message if the user does not have permission.
        /// </summary>
        /// <returns>False if the user does not have permission.</returns>
        public bool UserHasPermission(PermissionID soughtPermission)
        {
            // Shows the denial to the user itself, so callers only return on false.
            return GetCurrentAccessControl().NotifyIfUserMayPerformOperation(soughtPermission);
        }

        public void Build(ICompletedListener<BuildResult> buildCompletedListener)
        {
            // Building needs the save permission because it changes the RTU's project.
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                return;
            }
            Rtu rtu = CurrentRtu;
            // With no RTU selected nothing happens and the listener is never called.
            rtu?.Invoke(() =>
            {
                _logger.Debug("Building RTU '{0}'", rtu.Name);
                Status.SetStatusText("Building");
                // The id is kept before building so the same RTU can be reselected afterwards.
                int id = rtu.Id;
                BuildResult result = rtu.Build(IsaGrafInstalled);
                SelectRtu(id);
                Status.SetStatusText("Build Complete");
                buildCompletedListener.OnCompleted(result);
            }, CommandQueuePriority.Normal);
        }

        public void SelectRtu(int rtuId)
        {
            // Blocks the calling thread until the view has selected the RTU.
            _view.Dispatcher.Invoke(() => { _view.SelectRtuId(rtuId); });
        }

        public void OpenISaGRAF(object parameter)
        {
            // Opening ISaGRAF needs the save permission, since the RTU is saved before ISaGRAF
            // opens.
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                return;
            }

            Rtu rtu = CurrentRtu;
            if (rtu != null)
            {
                // An RTU that has not finished loading is ignored.
                if (rtu.LoadState == LoadState.Loaded)
                {
                    _logger.Info("User is opening ISaGRAF for RTU '{0}'.", rtu.Name);
                    // Queued at Lowest priority. DoOpenISaGRAF queues its own work again and
                    // repeats the permission check when it runs.
                    Projects.CommandQueue.Enqueue(Projects, DoOpenISaGRAF, CommandQueuePriority.Lowest, "Open ISaGRAF");
                }
            }
        }

        public void DeleteModels()
        {
            object[] currentFocusedItems = ContextService
                .FocusedItems // Take a snap shot of focused items so that they may be deleted sequentially on the UI thread.
                .ToArray();

            // Runs on the queue, where DeleteRole and DeleteUser may block on confirmation dialogs
            // and on their queued deletes without blocking the UI.
            CommandEnqueue(() =>
            {
                // Each item is tested against all three types; an item of none of them is ignored.
                foreach (object item in currentFocusedItems)
                {
                    var user = item as IUserModel;
                    if (user != null)
                    {
                        DeleteUser(user);
                    }

                    var role = item as IRoleModel;
                    if (role != null)
                    {
                        DeleteRole(role);
                    }


                    var fta = item as ISeFtaModel;
                    if (fta != null)
                    {
                        DeleteFta(fta);
                    }
                }
            }, CommandQueuePriority.Normal);
        }

        public void DeleteRtu()
        {
            Rtu rtu = CurrentRtu;
            // Only a loaded RTU can be deleted; it is captured now so a later change of selection
            // does not change the target.
            if ((rtu != null) && (rtu.LoadState == LoadState.Loaded))
            {
                CommandEnqueue(() => DeleteRtu(rtu), CommandQueuePriority.Normal);
            }
        }

        public void DeleteModule()
        {
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                return;
            }

            ToolboxProject currentProject = CurrentProject;
            Module module = CurrentModule;
            // Also needs ISaGRAF installed; DeleteModule takes no argument and acts on the
            // project's selected module.
            if ((currentProject != null) && (module != null) && IsaGrafInstalled)
            {
                currentProject.Invoke(() => currentProject.Modules.DeleteModule(), CommandQueuePriority.Normal);
            }
        }

        public void Exit()
        {
            // Queued at Highest priority, and the close is then posted to the UI thread. The form
            // is disposed only if Close left it hidden.
            CommandEnqueue(() => { _view.Dispatcher.BeginInvoke(() => { _view.Close(); if (!_view.Visible) _view.Dispose(); }); },
                CommandQueuePriority.Highest);
        }

        public void LogTag()
        {
            // Writes a fixed marker line to the log.
            _logger.Info("--- User tag ---");
        }

        public void CopyRtu(Rtu rtu)
        {
            _logger.Info("Copy RTU");
            // Only a loaded RTU can be copied.
            if ((rtu == null) || (rtu.LoadState != LoadState.Loaded))
            {
                return;
            }

            CommandEnqueue(() =>
            {
                // Checked again when the action runs, because the RTU may have been deleted while
                // it waited in the queue.
                if (rtu.Deleted)
                {
                    return;
                }

                CopyCutItem = rtu;
                Status.SetStatusText("Copied RTU");
            }, CommandQueuePriority.Normal);
        }

        public void CopyRtu()
        {
            CopyRtu(CurrentRtu);
        }

        public void CutRtu()
        {
            _logger.Info("Cut RTU");
            Rtu rtu = CurrentRtu;
            // Only a loaded RTU can be cut; the work itself runs in CutRtu(Rtu) on the queue.
            if ((rtu == null) || (rtu.LoadState != LoadState.Loaded))
            {
                return;
            }

            CommandEnqueue(() =>
            {
                if (rtu != null)
                {
                    if (rtu.Deleted)
                    {
                        return;
                    }

                    CutRtu(rtu);
                }
                else
                {
                    _logger.Warn("Cut RTU when not RTU selected.");
                }
            }, CommandQueuePriority.Normal);
        }

        [ExcludeFromCodeCoverage]
        private void AssertNotRunningInUiThread()
        {
            // Throws when InvokeRequired is false, which is when the caller is on the UI thread;
            // methods that call it must run on the command queue's thread.
            if (_view.InvokeRequired == false)
            {
                throw new RtuAdminException("UI thread required");
            }
        }

        private void CutRtu(Rtu original)
        {
            _logger.Info("Cutting RTU from project.");
            AssertNotRunningInUiThread();
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                return;
            }

            if (original == null) return;

            // The tree node goes first, so the RTU disappears from view before its data is moved.
            _view.Dispatcher.Invoke(() => { ProjectTreeView.RemoveTreeNode(original); });

            CopyCutItem = null;

            // CutProject is emptied so it holds only this RTU, copied into its default group.
            CutProject.Rtus.Clear();
            int defaultGroupId = CutProject.DefaultGroupId;
            Rtu copy = CutProject.Copy(original, defaultGroupId, false);
            // A null copy stops here, before the original is deleted.
            if (copy == null) return;

            // Deleting without a prompt is fine here, since the data now lives in CutProject.
            DeleteRtuNoAsk(original);
            // Setting the copy makes the next paste take the RTU from CutProject.
            CopyCutItem = copy;

            UiIsBusy = false;
            _view.Dispatcher.BeginInvoke(_view.SetMenus);
            Status.SetStatusText("Cut RTU");
        }

        private void DeleteFta(ISeFtaModel fta)
        {
            // Runs the project's own delete command with a one-element array.
            CurrentProject.Operations.DeleteFTAsCommand.Execute(new[] {fta});
        }

        private void DeleteRole(IRoleModel role)
        {
            // Roles that are not NotPermanent are never deleted and get no prompt.
            if (!role.NotPermanent) return;

            var deleteConfirmed = false;
            // The confirmation dialog is shown on the UI thread while this queued work waits for
            // the answer.
            _view.Dispatcher.Invoke(() =>
            {
                var dialog = new ConfirmDeleteRoleDialogViewModel(role.Name, _view, Navigation);
                deleteConfirmed = dialog.ShowDialog();
            });

            if (!deleteConfirmed) return;

            // Waits until the delete has run, so the next focused item is handled only after this
            // one is gone.
            CommandInvoke(() => CurrentProject.Repositories.Delete(role), CommandQueuePriority.Normal).Wait();
        }

        private void DeleteUser(IUserModel user)
        {
            // Same rule as DeleteRole: users that are not NotPermanent are left alone.
            if (!user.NotPermanent) return;

            var deleteConfirmed = false;
            _view.Dispatcher.Invoke(() =>
            {
                var dialog = new DeleteUserConfirmViewModel(user, _view, Navigation);
                deleteConfirmed = dialog.ShowDialog();
            });

            if (!deleteConfirmed) return;

            // Waited on for the same reason as in DeleteRole.
            CommandInvoke(() => CurrentProject.Repositories.Delete(user), CommandQueuePriority.Normal).Wait();
        }

        private void Close()
        {
            _logger.Info("Close application");
            // BeginInvoke so the queue thread that finished the close sequence does not wait on
            // the window.
            _view.Dispatcher.BeginInvoke(() => { _view.Close(); });
        }

        private void DeleteRtuNoAsk(Rtu rtu)
        {
            AssertNotRunningInUiThread();
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                return;
            }
            try
            {
                ProjectTreeNode projectTreeNode;
                // Looked up before the delete, while the node can still be found from the RTU.
                RtuTreeNode rtuTreeNode = ProjectTreeView.GetRtuNode(rtu);

                var project = (ToolboxProject) rtu.Project;
                // Waits on the project's queue, so the data is deleted before the tree changes.
                project.Invoke(() => { project.Rtus.Delete(rtu); }, CommandQueuePriority.Normal).Wait();

                _view.Dispatcher.BeginInvoke(() =>
                {
                    if (rtuTreeNode != null)
                    {
                        // The previous sibling gets the selection. Example: with RTUs A, B and C,
                        // deleting B selects A, and deleting A selects the project node.
                        TreeNode prevTreeNode = rtuTreeNode.PrevNode;
                        rtuTreeNode.Remove();
                        if (prevTreeNode != null)
                        {
                            ProjectTreeView.SelectedNode = prevTreeNode;
                        }
                        else
                        {
                            projectTreeNode = ProjectTreeView.GetProjectNode(project);
                            ProjectTreeView.SelectedNode = projectTreeNode;
                        }
                    }

                    // The workspace is reloaded for whatever node is now selected.
                    _view.LoadWorkspaceCtrl((TBTreeNode) ProjectTreeView.SelectedNode);
                });
            }
            catch (Exception exception)
            {
                // Failures are logged only; the tree is not changed when the delete fails.
                _logger.ErrorException("Exception when deleting RTU.", exception);
            }
        }

        private void OpenISaGRAF()
        {
            Rtu rtu = CurrentRtu;
            bool ok = IsaGrafPropi.OpenIsaGraf(rtu.IsaGraf.CurrentIsaSystem, _view);
            // On success UiIsBusy stays set here; only a failed open clears it.
            if (!ok)
            {
                UiIsBusy = false;
            }
        }

        private void DeleteRtu(Rtu rtu)
        {
            AssertNotRunningInUiThread();
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                return;
            }

            _logger.Info("Deleting RTU {0}", rtu.Name);
            // The prompt blocks the queue until the user answers; only Yes deletes.
            if (AreYouSure("Delete RTU \"" + rtu.Name + "\"?"))
            {
                DeleteRtuNoAsk(rtu);
            }
        }

        private void ReloadWorkSpaceIfSelected(IIsaGrafDataSet isa)
        {
            // Visible is read on the UI thread, and the reload is posted only when the window is
            // shown.
            _view.Dispatcher.Invoke(() =>
            {
                if (_view.Visible)
                {
                    _view.Dispatcher.BeginInvoke(() => { _view.ReloadWorkSpaceIfIsaSelectedInvoker(isa); });
                }
            });
        }

        private void SetIsaDataSetTreeDisplay(ToolboxProject project, IIsaGrafDataSet isa)
        {
            _view.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The RTU is found by the ISaGRAF system's RTU name and its node by RTU id; a
                    // missing RTU or node is skipped quietly.
                    if (project != null && isa != null && isa.LoadState > 0)
                    {
                        Rtu rtu = project.Rtus.FindRtu(isa.IsaSystem.RtuName);
                        if (rtu != null)
                        {
                            ProjectTreeNode projectTreeNode = ProjectTreeView.GetProjectNode(project);
                            RtuTreeNode rtuTreeNode = ProjectTreeView.FindRtuNode(projectTreeNode, rtu.Id);
                            if (rtuTreeNode != null)
                            {
                                rtuTreeNode.SetLoadStateDisplay();
                                _view.SetMenus();
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Errors are logged so a tree refresh cannot break the load listener.
                    _logger.ErrorException("Exception while upadating tree.", exception);
                }
            });
        }

        private void OnCloseAllProjectsFinished(bool cancelled)
        {
            AssertNotRunningInUiThread();

            // Only a sequence with no cancelled save closes the window; after a cancel the
            // remaining projects stay open.
            if (!cancelled)
            {
                _logger.Info("Finished closing projects. Close application.");
                Close();
            }
            else
            {
                _logger.Info("Finished closing projects. A save was cancelled.");
            }
        }

        private void StopCapturing()
        {
            // BeginInvoke, so callers on the queue do not wait for the UI.
            _view.Dispatcher.BeginInvoke(() => _view.Capturing = false);
        }

        private void CloseProject(ToolboxProject project)
        {
            // Order: tree node, then the project's own close, then removal from the collection.
            _view.RemoveProjectNode(project);
            project.Close();
            Projects.Remove(project);
        }

        private DownloadService GetDownloadService(string loggingContext)
        {
            // Must be called from queued work. A new service is built each time with the current
            // RTU, a fresh container and the current access control.
            AssertNotRunningInUiThread();

            return new DownloadService(CurrentRtu, IsaGrafInstalled, PortConfigDialogFactory, PermissionID.Download, _logger.GetChild(loggingContext),
                GetSystemDefinition(), CurrentProjectService, GetCurrentAccessControl(), SelectByDiscoveryController, Operations);
        }

        private void SaveAsProject(ToolboxProject project)
        {
            _logger.Info("Project save as.");

            // A denial sets Cancelled so the waiting loops stop.
            if (!UserHasPermission(PermissionID.SaveProject))
            {
                _view.ShowFinished(" ");
                UiIsBusy = false;
                project.SavingState = SavingState.Cancelled;
                return;
            }

            // Saving from here makes SaveProject's polling loop wait until SaveAsynchronous
            // finishes or cancels.
            project.SavingState = SavingState.Saving;

            StopCapturing();

            _view.SetStatusText("Saving project");

            // Shows the dialog on the UI thread and blocks until the user picks a path.
            string newPath = PromptUserForProjectPath(project);
            // An empty or whitespace path means the dialog was cancelled, and the save is Cancelled.
            if (!string.IsNullOrWhiteSpace(newPath))
            {
                // The chosen path is used as the new project folder.
                SaveAsynchronous(project, newPath);
            }
            else
            {
                _view.ShowFinished("Saving canceled");
                UiIsBusy = false;
                project.SavingState = SavingState.Cancelled;
            }
            // Runs whether or not a path was chosen.
            UpdateChanged();
        }

        private bool NotifyUserIfUserMayNotSaveProject(ToolboxProject project)
        {
            // A dirty security policy lets a user without the save permission still pass the first
            // check, so user settings can be saved.
            bool isSecurityDirty = project.Repositories.SecurityPolicy.IsDirty;
            var accessControl = project.Authentication;

            // With ISaGRAF missing every save is refused. Otherwise the save is refused only when
            // the permission is missing and the security policy is clean.
            if (!ToolboxApplication.IsaGrafInstalled || (!accessControl.HasPermissionToSaveProject() && !isSecurityDirty))
            {
                _logger.Warn("User does not have permission (save project).");
                if (!IsaGrafInstalled || !isSecurityDirty)
                {
                    new OnUserPermissionDeniedAction(_view).OnProjectSavePermissionDenied();
                }
                else
                {
                    new OnUserPermissionDeniedAction(_view).OnPermissionDenied();
                }
                return false;
            }

            var preSaveNotificationEvent = new PreSaveNotificationEvent();

            // Listeners on the project fill the event with any validation error; a clean event
            // lets the save go on.
            project.PreSaveNotification(preSaveNotificationEvent);

            if (!preSaveNotificationEvent.HasError)
            {
                return true;
            }

            string errorDetails = preSaveNotificationEvent.Error;
            string message = string.Empty;
            // The error text is shown when there is some; otherwise the user is pointed at the
            // error marks in the forms.
            if (!string.IsNullOrWhiteSpace(errorDetails))
            {
                message =
                    string.Format("The project has errors that must be corrected before it may be saved:\r\n\r\n{0}", preSaveNotificationEvent.Error);
            }
            else
            {
                message = "The project has errors that must be corrected before it may be saved. Look for error indications such as red borders.";
            }

            // BeginInvoke, so the caller returns false at once without waiting for the message
            // box.
            _view.Dispatcher.BeginInvoke(() => { ShowMessageBox(message, "Cannot save", MessageBoxButtons.OK, MessageBoxIcon.Error); });
            return false;
        }

        private void SaveUserSettings(IProject proj)
        {
            // Saves only the security policy, not the project data.
            proj.SavePolicy();
            _view.ShowFinished("User settings saved");
            UiIsBusy = false;
            _view.SetMenus();
        }

        private void SaveProjectToAnotherLocation(ToolboxProject project)
        {
            // A refusal leaves the project where it is and marks the save Cancelled.
            if (!NotifyUserIfUserMayNotSaveProject(project))
            {
                _view.ShowFinished(" ");
                UiIsBusy = false;
                project.SavingState = SavingState.Cancelled;
                return;
            }

            project.SavingState = SavingState.Saving;
            project.Invoke(() =>
            {
                string goodParent = FileUtil.GetParent(project.ProjectPath);
                // The target is a sibling of the project folder named after the display name.
                // Example: folder Projects\Old with display name New gives Projects\New.
                string goodPath = goodParent + "\\" + project.ProjectDisplayName;
                // Only files directly in the folder count; a folder holding only subfolders is
                // treated as free.
                bool dirExists = Directory.Exists(goodPath) && Directory.GetFiles(goodPath).Length > 0;
                bool fileExists = File.Exists(goodPath);
                // A taken name, or a temporary project, goes through the Save As dialog. Unless
                // that save is cancelled, the old tree node is removed.
                if (dirExists || fileExists || project.IsTemp)
                {
                    ToolboxProject p = project;
                    SaveAsProject(project);
                    if (project.SavingState != SavingState.Cancelled)
                    {
                        _view.RemoveProjectNode(p);
                    }
                }
                else
                {
                    // Otherwise the project is saved in place and its folder is moved to the new
                    // name.
                    project.SaveAndReopen(new OnCompletionAction<ProjectSaveResult>(x => { }));
                    project.MoveProject(goodPath);
                    UiIsBusy = false;

                    PromptForBackup(project);
                }
            }, CommandQueuePriority.Normal).Wait();
        }

        private void PromptForBackup(ToolboxProject proj)
        {
            var backupReminderService = new BackupReminderService(_clock, _logger);
            // The reminder is reset before the question, so declining still restarts the reminder
            // period.
            if (backupReminderService.IsTimeToRemindUser(proj.Name))
            {
                bool doBackup = false;
                TimeSpan timeSinceLastBackup = backupReminderService.GetTimeSinceLastBackup(proj.Name);
                backupReminderService.Reset(proj.Name);
                _view.Dispatcher.Invoke(() =>
                {
                    // The days are truncated: 2.9 days reads as 2 days and 0.5 as 0 days; exactly
                    // one day gets the singular wording.
                    var daysFromLastBackup = (int)timeSinceLastBackup.TotalDays;
                    var dayText =
                        daysFromLastBackup == 1
                        ? "It has been 1 day since this project was created or backed up."
                        : $"It has been {daysFromLastBackup} days since this project was created or backed up.";
                    var dialog = new YesNoQuestionDialogViewModel(
                        "Backup?",
                        "Would you like to backup this project?",
                        new[] { dayText },
                        _view,
                        Navigation,
                        HelpTopics.SUPPORT_DIRECT_MAIN_FORM_HELP);
                    doBackup = dialog.ShowDialog();
                });
                if (doBackup)
                {
                    // The backup command runs on the calling thread once the dialog has closed.
                    Operations.BackupProjectWinFormCommand.Execute(proj);
                }
            }
        }

        private IBackupPointModel GetMostRecentBackup(string projectName)
        {
            // Newest backup first, matched on the exact project name with a case-sensitive
            // comparison; null when none match.
            var mostRecent =
                BackupRepositories
                .UserBackups
                .GetAll()
                .OrderByDescending(x => x.TimeUtc)
                .FirstOrDefault(x => x.ProjectName.Equals(projectName, StringComparison.InvariantCulture));
            return mostRecent;
        }

        private IPolicyProvider GetCurrentPolicyProvider()
        {
            // An open project's authentication serves as the policy provider; with none open the
            // application policy is used.
            return (IPolicyProvider) CurrentProject?.Authentication ?? Policy;
        }

        private IAuthenticationService GetAuthentication()
        {
            // The access control doubles as the authentication service for the container.
            return GetCurrentAccessControl();
        }

        private void CloseProjectNoAsk(ToolboxProject project)
        {
            // Null is allowed and ignored.
            if (project != null)
            {
                _logger.Debug("Closing project '{0}' (no ask).", project.Name);
                CloseProject(project);
            }
        }

        private static string GetInitialTitleText()
        {
            string developer = "";
            if (ToolboxApplication.ShowDeveloper)
            {
                developer = " (Developer Mode)";
            }

            string maintenanceMode = "";
            if (!ToolboxApplication.IsaGrafInstalled)
            {
                maintenanceMode = " (Maintenance Mode)";
            }

            // Example: developer mode with ISaGRAF missing gives the name followed by " (Developer
            // Mode) (Maintenance Mode)"; the version is in the name only when both flags allow it.
            string name = ToolboxApplication.DisplayVersion && ToolboxApplication.Brand.ShowVersionInTitle
                              ? ToolboxApplication.PROGRAMNAMEVERSION
                              : ToolboxApplication.PROGRAMNAME;
            return name + developer + maintenanceMode;
        }

        private bool AreYouSure(string txt)
        {
            DialogResult r = ShowMessageBox(txt, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Only Yes counts; closing the box counts as no.
            return (r == DialogResult.Yes);
        }

        private DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            _logger.Debug("Displaying message box '{0}'.", caption);

            var result = DialogResult.None;
            // Dispatcher.Invoke blocks the calling thread until the user closes the box, so this
            // works from queued code; the view is the owner window.
            _view.Dispatcher.Invoke(() => { result = MessageBox.Show(_view, text, caption, buttons, icon); });
            return result;
        }

        private void UpdateChanged()
        {
            // Lets the collection recompute its changed state before the menus read it.
            Projects.UpdateChanged();
            _view.SetMenus();
        }

        private void SaveAsynchronous(ToolboxProject project, string newPath)
        {
            _logger.Debug("Saving project to '{0}'.", newPath);

            // Checked again here, since the project may have changed since the dialog was shown.
            if (!NotifyUserIfUserMayNotSaveProject(project))
            {
                return;
            }

            _view.ShowProgress("Saving project", 0);

            CommandInvoke(() =>
            {
                UiIsBusy = true;
                // A temp project is moved to the new path and then closed. A normal project is
                // copied and stays open at its old path. In both cases the new path is then
                // opened. A refused move or copy leaves the project where it was, the save cancelled.
                bool closeTempProject = project.IsTemp;
                try
                {
                    if (closeTempProject)
                    {
                        // Moving a temporary project takes its files away from the temp folder.
                        project.MoveProject(newPath);
                    }
                    else
                    {
                        _view.ShowProgress("Copying project", 0);
                        // The view is passed to the copy so it can show progress or prompts.
                        project.CopyProject(newPath, _view);
                    }
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Unable to save project to '" + newPath + "'.", e);
                    _view.ShowFinished("Saving failed");
                    UiIsBusy = false;
                    // Cancelled, so SaveProject's polling loop stops waiting.
                    project.SavingState = SavingState.Cancelled;
                    _view.ShowError("Unable to save the project to '" + newPath + "': " + e.Message);
                    return;
                }

                if (closeTempProject)
                {
                    // The temporary project object is closed; its files are already at newPath.
                    CloseProjectNoAsk(project);
                }

                // The user name is passed so the reopened copy keeps the signed-in user without a
                // log-on.
                OpenProject(newPath, true, project.Authentication.CurrentUser.UserName);
                UiIsBusy = false;
            }, CommandQueuePriority.Normal);
        }

        /// <summary>
        /// Loads the project in the folder of the path (the folder or its project file). A project
        /// saved by a newer version opens only when the user agrees; an older schema is brought up
        /// to the current one first, and the saved-by version moves up to this version. Null, with
        /// the user told, when it can't be opened; null too when the user declines.
        /// </summary>
        private ToolboxProject OpenProjectFile(string path)
        {
            // A path ending in mdb is reduced to its folder; any other path is taken as the folder
            // itself.
            string directory = path.EndsWith("mdb", StringComparison.InvariantCultureIgnoreCase) ? Path.GetDirectoryName(path) : path;
            _logger.Info("Opening project '{0}'.", directory);
            try
            {
                string projectFile = ToolboxApplication.Brand.ProjectFile;
                string dbPath = Path.Combine(directory, projectFile);
                var authoriser = new Migration.MigrationUserAuthorisation(ToolboxApplication.PROGRAMNAME, ToolboxApplication.PROGRAMVERSION, _view, _logger);
                // Refused when the user declines, for example to open a project saved by a newer
                // version.
                if (!authoriser.Allow(dbPath))
                {
                    return null;
                }
                // Built before the integrity check so the check can use the schema version stored
                // in the database.
                var migration = new Migration.DatabaseMigrationController(dbPath, ProjectCollection.Defaultproject,
                    projectFile, new NullReport(), _logger);
                // The project's files are checked against its manifest before anything writes to
                // them; a failed check opens the project only with a valid reset token.
                var projectManifestFactory = new ProjectManifestFactory(_logger);
                // AuthorisationReset runs only when the integrity check fails, so a reset token is
                // read and consumed only then.
                if (!IsProjectIntact(directory, migration.GetSchemaVersion(), projectManifestFactory) && !AuthorisationReset(directory))
                {
                    OnSecurityFileIntegrityErrorOpeningProject(directory, projectManifestFactory);
                    return null;
                }
                if (migration.RequiresMigration())
                {
                    // Only an older schema is migrated; the saved-by version below is updated on
                    // every open.
                    migration.Migrate();
                }
                migration.UpdateLastSavedByVersion(new AppVersion(ToolboxApplication.PROGRAMVERSION));
                var project = new ToolboxProject(directory, false, DictionaryChangeBroadcaster, PortConfigDialogFactory, ContextService,
                    BackupService, _view, Navigation, GetSystemDefinition, SelectByDiscoveryController, _view, _view, _view,
                    Projects.CommandQueue, _clock, _logger);
                // Only after a successful load are the previous path and the recent-projects list
                // updated.
                project.Load();
                Properties.Settings.Default.PreviousProjectPath = FileUtil.GetParent(directory);
                TBSettings.AddRecentProject(directory, DateTime.Now);
                _view.RefreshRecentOpenedProjects();
                return project;
            }
            catch (Exception e)
            {
                // Any failure, including in migration or load, is logged and turned into the
                // unable-to-open dialog, with null returned.
                _logger.ErrorException("Unable to open project '" + directory + "'.", e);
                OnUnableToOpen(directory);
                return null;
            }
        }

        /// <summary>
        /// False when the project's files fail the manifest's check, or it can't be made.
        /// </summary>
        private bool IsProjectIntact(string directory, Migration.SchemaVersion schemaVersion, IProjectManifestFactory projectManifestFactory)
        {
            try
            {
                // Builds the manifest for the folder and checks it against the schema version.
                return projectManifestFactory.Create(directory, Projects.CommandQueue.SynchronizingObject).Validate(schemaVersion);
            }
            catch (RtuAdminSecurityException e)
            {
                // Only this exception type is caught here; other exceptions reach
                // OpenProjectFile's catch and show the unable-to-open dialog instead of the
                // integrity dialog.
                _logger.ErrorException("Integrity check of project '" + directory + "' failed.", e);
                return false;
            }
        }

        private bool AuthorisationReset(string path)
        {
            var applicationFolders = new ApplicationFolders();

            bool validresetfound = false;
            // The token is looked for in the product data folder, outside any project.
            string fullPath = Path.Combine(applicationFolders.UnversionedProductDataFolder.FullName, "Authorized Token.txt");
            if (File.Exists(fullPath))
            {
                string directory = path.EndsWith("mdb", StringComparison.InvariantCultureIgnoreCase) ? Path.GetDirectoryName(path) : path;
                string inString = File.ReadAllText(fullPath);
                var authenticationResetService = new global::Zalnemex.Security.AuthenticationResetService(DateTime.UtcNow);
                try
                {
                    // The token is checked against the project folder and the current UTC time.
                    if (authenticationResetService.IsValid(inString, directory))
                    {
                        validresetfound = true;
                    }
                }
                catch (Exception e)
                {
                    // A token whose signature can't be checked (no licensing authority) is refused.
                    _logger.ErrorException("Reset token refused.", e);
                }
                // Deleted after the check, whether valid or not, so each token file is used once.
                File.Delete(fullPath);
            }
            return validresetfound;
        }

        private void RestoreProject(string projectPath)
        {
            _view.Dispatcher.BeginInvoke(() => 
            {
                // The project name is the last segment of the path; a path ending in a separator
                // gives an empty name and no offer.
                var projectName = Path.GetFileName(projectPath);
                if (!string.IsNullOrWhiteSpace(projectName))
                {
                    var mostRecent = GetMostRecentBackup(projectName);
                    if (mostRecent != null)
                    {
                        bool wantToRestore = false;
                        var dialog = new YesNoQuestionDialogViewModel(
                            "Restore latest?",
                            "Restore from latest backup?",
                            new[] { $"A backup for a project named \"{projectName}\" was found in your local backups store. Would you like to restore that backup?" },
                            _view,
                            Navigation,
                            HelpTopics.SUPPORT_DIRECT_MAIN_FORM_HELP);
                        // Shown on the UI thread; only Yes restores, using the newest matching
                        // backup.
                        wantToRestore = dialog.ShowDialog();
                        if (wantToRestore)
                        {
                            Operations.RestoreProjectCommand.Execute(mostRecent);
                        }
                    }
                }
            });
        }

        private void OnUnableToOpen(string projectPath)
        {
            _view.Dispatcher.BeginInvoke(() =>
            {
                Status.ClearStatusText();
                var dialog = new Users.ViewModels.Dialogs.ErrorDialogViewModel(
                    "Unable to open project",
                    "Unable to open project",
                    new[] {
                        "There was a problem opening the project.  Files may be damaged or missing.",
                        "Restore from a backup or contact technical support." },
                    _view,
                    Navigation,
                    HelpTopics.SUPPORT_DIRECT_MAIN_FORM_HELP);
                dialog.ShowDialog();

                // The restore offer follows once the error dialog is closed.
                RestoreProject(projectPath);
            });
        }

        private void OnSecurityFileIntegrityErrorOpeningProject(
            string path, IProjectManifestFactory projectManifestFactory)
        {
            _logger.Warn("Unable to open project '{0}', integrity check failed.", path);

            // The dialog is posted to the UI thread; the policy reset below is queued and does not
            // wait for it.
            _view.Dispatcher.BeginInvoke(() =>
            {
                var dialog = new ErrorDialogViewModel(
                    "Unable to open project",
                    "Unable to open project",
                    new[] {
                        "An integrity check of this project's files failed. Files may be damaged, missing, or unauthorized changes have been made.",
                        "If the project was secured:",
                        "  • The project will now be desecured.\r\n  • All users and roles removed.\r\n  • The project can not be used with secured RTUs.",
                        "Try opening the project again. If the opened project is not usable restore from a backup or contact technical support." },
                    _view,
                    Navigation,
                    HelpTopics.SUPPORT_DIRECT_MAIN_FORM_HELP);
                dialog.ShowDialog();
            });

            CommandInvoke(() =>
            {
                // Reset the security policy database and re-create the manifest for when the project is opened.
                string directory = path.EndsWith("mdb", StringComparison.InvariantCultureIgnoreCase) ? Path.GetDirectoryName(path) : path;
                // The policy data file sits in the project folder.
                string policyDataFilePath = Path.Combine(directory, "data.1.1");

                if (File.Exists(policyDataFilePath))
                {
                    // Remove the damaged policy data file. A new file will replace the damaged version.
                    File.Delete(policyDataFilePath);

                    // Polls until the deleted file is really gone before the replacement is
                    // written at the same path.
                    while (File.Exists(policyDataFilePath))
                    {
                        Thread.Sleep(10);
                    }
                }

                var userPasswordKeyAlgorithm = new global::Zalnemex.Security.UserPasswordKeyAlgorithm(new global::Zalnemex.Security.PasswordKeyAlgorithm());
                new DefaultPolicyFileWriter(userPasswordKeyAlgorithm.GetNullHash()).Write(policyDataFilePath);

                // The manifest is rebuilt over the new policy file, so the next open passes the
                // integrity check.
                projectManifestFactory.Create(path, Projects.CommandQueue.SynchronizingObject).BuildAndWrite();

                // After the reset the user is also offered the newest local backup.
                RestoreProject(path);
            }, CommandQueuePriority.Normal);
        }

        private string PromptUserForProjectPath(IProject project)
        {
            string result = string.Empty;

            _view.Dispatcher.Invoke(() =>
            {
                var saveFileDialog = new SaveFileDialog();

                // Starts in the project's parent folder, unless that is in the temp or
                // default-project area; then the last used folder or Documents is used.
                string initialPath = FileUtil.GetParent(project.ProjectPath);
                if (initialPath.StartsWith(ProjectCollection.Tempfolder) || initialPath.StartsWith(ProjectCollection.Defaultproject))
                {
                    initialPath = Properties.Settings.Default.PreviousProjectPath;
                    if (string.IsNullOrEmpty(initialPath))
                    {
                        initialPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                }

                saveFileDialog.InitialDirectory = initialPath;
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.FileName = project.ProjectDisplayName;
                saveFileDialog.Title = string.Format(@"Choose Folder for Project ""{0}""", project.ProjectDisplayName);
                
                // An empty result means the dialog was cancelled; the chosen file name is used as
                // the new project folder.
                result = saveFileDialog.ShowDialog(_view) == DialogResult.OK ? saveFileDialog.FileName : string.Empty;
            });

            return result;
        }

        private void DoOpenISaGRAF()
        {
            // Queued again, so it runs after work already waiting for the current RTU.
            CommandInvoke(() =>
            {
                AssertNotRunningInUiThread();

                if (!UserHasPermission(PermissionID.SaveProject))
                {
                    return;
                }

                try
                {
                    if (CurrentRtu != null)
                    {
                        // UiIsBusy guards against a second open; a request while busy is ignored.
                        if (!UiIsBusy)
                        {
                            UiIsBusy = true;

                            // An unchanged RTU opens directly; a changed one first asks the user.
                            var ok = (!CurrentRtu.Changed) || IsaGrafPropi.AskOpenIsaGraf(_view);
                            if (ok)
                            {
                                // The RTU is saved before ISaGRAF opens.
                                CurrentRtu.SetIsaGrafProjectName();
                                CurrentRtu.Save();
                                OpenISaGRAF();
                            }
                            else
                            {
                                UiIsBusy = false;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger.ErrorException("Exception opening ISaGRAF.", exception);
                    // An exception clears UiIsBusy, so a later open is not blocked.
                    UiIsBusy = false;
                }
            }, CommandQueuePriority.Normal);
        }
    }
}
