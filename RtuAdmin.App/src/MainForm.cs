/*
 * A Windows Forms window that builds its presenter, dispatcher, key table and access controllers
 * in the constructor, then registers itself as a listener on the presenter's current project
 * service. Menus and toolbar items are enabled from the selected tree node, the open project and
 * the loaded RTU, through the pure GetMenuStates rules plus permission checks. State that can
 * change off the UI thread (the communicating flag, the connection state, error notices) is
 * applied inside Dispatcher.BeginInvoke before any control is touched. Edits such as adding an RTU
 * are queued on the project's command queue: tree lookups run synchronously on the UI thread, and
 * the results are posted back. Status and error text held in fields is shown later, on application
 * idle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Capture;
using RtuAdmin.App.Commands;
using RtuAdmin.App.Controllers;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Isagraf.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.IsaGrafCs.Controllers;
using RtuAdmin.App.Maps;
using RtuAdmin.App.Presenters;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Workspaces;
using RtuAdmin.App.Framework.DataChannels;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.ProtocolDrivers;
using RtuAdmin.Users;

// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable UseNullPropagation

namespace RtuAdmin.App
{
    public partial class MainForm : Form, IMainView, IOwningWindow, IRtuLoader, IProjectStateListener, IChangeListener<IProject, LoadState>, IChangeListener<IProject, BusyStateId>,
        IDisplayer, IChangeListener<IAccessControl>, IChangeListener<IProject>, IChangeListener<ICurrentProjectService>
    {
        private const string BLUE_THEME = "NormalColor";
        private const string GREEN_THEME = "HomeStead";
        private const string SILVER_THEME = "Metallic";
        /// <summary>
        /// Static because NotifyErrorLogged is static; that method reaches the label through the
        /// root form's dispatcher, so the label is only changed on that form's UI thread.
        /// </summary>
        private static ToolStripLabel ErrorLabel;
        /// <summary>
        /// Created in the constructor with the root logger and handed to the comms analyzer
        /// workspace, which works on these packets.
        /// </summary>
        private readonly CaptureCache CapturePackets;
        private readonly IClock _clock;
        private readonly CommsAnalyzerWorkspace _commsAnalyzerWorkspace;
        /// <summary>
        /// Built in the constructor from Delete, Ctrl+C, Ctrl+V, Ctrl+X and Shift+F9 bindings.
        /// </summary>
        private readonly IKeyHandler _defaultKeyHandler;
        private readonly GMapWorkspace _gmapWorkspace = new GMapWorkspace();
        private readonly ISaGRAFAccessController _isagrafAccessController;
        private readonly IChangedBroadcaster<ILifecycleScope> _lifecycle;
        private readonly ILogger _logger;
        /// <summary>
        /// Set once from the constructor; in the code here it only adds a startup log line.
        /// </summary>
        private readonly bool _testMode;
        /// <summary>
        /// Starts in project view; FormMode returns this field.
        /// </summary>
        public MainFormMode MainFormMode = MainFormMode.ProjectView;
        private BackupsPane _backupsPane;
        /// <summary>
        /// Written only inside the dispatched lambda of CommunicatingToRTU, so the getter keeps
        /// returning the old value until that queued work has run on the UI thread.
        /// </summary>
        private bool _communicatingToRTU;
        private TBTreeNode _copyCutNode;
        private OpenProjectDelegate _delegateOpenProj;
        private DictionaryWorkspace _dictionaryWorkspace = null;
        /// <summary>
        /// Pending error text; ApplicationIdle shows it once while the form is visible, then clears
        /// it.
        /// </summary>
        private string _errorStr = null;
        private KfInitialiser _kfInit;
        /// <summary>
        /// Starts as Disconnected. The RtuCommState setter compares against this previous value
        /// before overwriting it, to decide whether to show "Not Connected".
        /// </summary>
        private CommState _rtucommstate = CommState.Disconnected;
        /// <summary>
        /// Paired with _statusStr: it picks the progress variant when the pending status is shown,
        /// and it is reset together with that status.
        /// </summary>
        private bool _showProgress = false;
        /// <summary>
        /// Pending status text, consumed and cleared by ApplicationIdle.
        /// </summary>
        private string _statusStr = null;
        private bool _treeDragIsCopy = false;
        private Thread _treeDropThread = null;
        private UserControl _workspace;
        /// <summary>
        /// Guarded by _syncRoot; UpdateMenus resets it under the lock before it reads any state.
        /// </summary>
        private bool _updateMenusQueued;
        private readonly object _syncRoot = new object();
        private EventHandler<CommunicatingToRTUEventArgs> _commToRtuChanged;
        private ShowConnectionSettingsController _showConnectionSettingsController;

        private System.ComponentModel.IContainer components;
        public HelpProvider helpProvider;

        /// <summary>
        /// Order matters here. The dispatcher and logger exist before InitializeComponent. The
        /// presenter is built before the comms workspace, the key table and the ISaGRAF controller,
        /// because each of those reads from it. Listener registration comes last, once everything
        /// it could trigger is in place.
        /// </summary>
        public MainForm(bool testMode, ICurrentContextService contextService, IChangedBroadcaster<ILifecycleScope> lifecycle, IClock clock)
        {
            _testMode = testMode;
            _lifecycle = lifecycle;
            _clock = clock;
            _logger = ZenmezoLogger.GetRootLogger("App");
            CapturePackets = new CaptureCache(_logger);
            // Bound to this form, so BeginInvoke and Invoke calls made anywhere below run on this
            // form's UI thread.
            Dispatcher = new WinFormDispatcher(this);

            if (_testMode)
            {
                _logger.Info("Starting application in test mode.");
                
            }

            InitializeComponent();

            splitContainer1.Panel2.RightToLeft = RightToLeft.No;

            // Each of these controls is tagged with the form mode it stands for.
            wunderProjects.Mode = MainFormMode.ProjectView;
            wunderDictionary.Mode = MainFormMode.DictionaryView;
            wunderEventLog.Mode = MainFormMode.EventlogView;
            wunderCapture.Mode = MainFormMode.CommsAnalyzer;
            wunderMap.Mode = MainFormMode.MapView;

            AutoScaleMode = AutoScaleMode.Font;

            SizeGripStyle = SizeGripStyle.Show;
            // OpenProject is passed as a delegate, so the presenter opens projects through this
            // form.
            Presenter = new MainFormPresenter(this, contextService, OpenProject, _clock, errorProvider, _logger);
            // Uses the presenter's access control service, so it can only be created after the
            // presenter.
            _commsAnalyzerWorkspace = new CommsAnalyzerWorkspace(this, CapturePackets, Presenter.CurrentProjectAccessControlService, _logger);
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

            // Delete (no modifier), Ctrl+C, Ctrl+V and Ctrl+X map to the clipboard and delete
            // actions; Shift+F9 calls Presenter.LogTag.
            _defaultKeyHandler = new KeyHandlerService(new IKeyHandler[]{
                new DelegatingKeyHandler(Keys.Delete, Keys.None, Delete),
                new DelegatingKeyHandler(Keys.C, Keys.Control, CopyToClipboard),
                new DelegatingKeyHandler(Keys.V, Keys.Control, Paste),
                new DelegatingKeyHandler(Keys.X, Keys.Control, CutToClipboard),
                new DelegatingKeyHandler(Keys.F9, Keys.Shift, Presenter.LogTag)});

            // The controller receives OpenISaGRAF, Build and BuildAndExport as callbacks;
            // UpdateMenus feeds it the RTU, installation and access state.
            _isagrafAccessController = new ISaGRAFAccessController(Presenter.OpenISaGRAF, Build, BuildAndExport, _logger);
            CustomInitialize();

            ((IChangedBroadcaster<ICurrentProjectService>)Presenter.CurrentProjectService.Broadcaster).AddListener(this);
        }

        public MainFormPresenter Presenter { get; private set; }

        /// <summary>
        /// Enables the menus and toolbar buttons for the selected node, the open project and the
        /// current RTU. Runs on the UI thread, queued by SetMenus.
        /// </summary>
        private void UpdateMenus()
        {
            // The flag is cleared before any state is read, so a change that arrives during this
            // pass can still request another update.
            lock (_syncRoot)
            {
                _updateMenusQueued = false;
            }

            // Project, RTU and node are read once here, so every item in this pass is computed
            // from the same snapshot.
            ToolboxProject project = Presenter.CurrentProject;
            Rtu rtu = Presenter.CurrentRtu;
            TBTreeNode node = CurrentNode;
            // Example: an RTU node is selected, a project is open, the RTU is loaded, the app is
            // not read-only and no exchange is running. GetMenuStates then sets RtuComms, and
            // status, restart and upload are enabled.
            var states = GetMenuStates(node == null ? (NavTreeNodeType?) null : node.Data.NodeType, project != null,
                rtu != null && rtu.LoadState == LoadState.Loaded, ToolboxApplication.ReadOnly, CommunicatingToRTU,
                Presenter.CopyCutItem != null, node != null && !node.NoPropertiesDialog);
            // Needs an open project and the EditConfiguration permission. It is combined only with
            // the editing items; Close, copy/cut, properties and export ignore it.
            bool mayEdit = project != null && Presenter.CurrentProjectAccessControlService.HasPermission(PermissionID.EditConfiguration);
            // Download access takes the same loaded-RTU test as the menus, plus the ISaGRAF
            // installation and the current access control.
            Presenter.DownloadAccessController.Update(project != null, rtu != null && rtu.LoadState == LoadState.Loaded,
                ToolboxApplication.ReadOnly, Presenter.IsaGrafInstalled, Presenter.GetCurrentAccessControl());
            _isagrafAccessController.Update(rtu != null && rtu.LoadState == LoadState.Loaded, Presenter.IsaGrafInstalled,
                Presenter.GetCurrentAccessControl());

            newGroupMenuItem.Enabled = groupToolbarItem.Enabled = states.NewGroup && mayEdit;
            newRtuMenuItem.Enabled = rtuToolbarItem.Enabled = states.NewRtu && mayEdit;
            // rtu.IsFull() is reached only when NewModule is true, which requires a loaded RTU
            // node, so rtu is not null at that call.
            newModuleMenuItem.Enabled = moduleToolbarItem.Enabled = states.NewModule && mayEdit && !rtu.IsFull();
            newVariableMenuItem.Enabled = newVariablesToolbarItem.Enabled = states.NewVariable && mayEdit;
            closeMenuItem.Enabled = states.Close;
            UpdateSaveMenuItems();
            copyMenuItem.Enabled = cutMenuItem.Enabled = states.CopyCut;
            pasteMenuItem.Enabled = states.Paste && mayEdit;
            deleteMenuItem.Enabled = states.Delete && mayEdit;
            renameMenuItem.Enabled = states.Rename && mayEdit;
            propertiesMenuItem.Enabled = propertiesMenuItem2.Enabled = states.Properties;
            toFileMenuItem.Enabled = toEmailMenuItem.Enabled = states.Export;
            toExcelMenuItem.Enabled = states.RtuTools;
            fromExcelMenuItem.Enabled = states.RtuTools && mayEdit;
            statusMenuItem.Enabled = statusToolbarButton.Enabled = states.RtuComms;
            restartMenuItem.Enabled = states.RtuComms;
            uploadMenuItem.Enabled = states.RtuComms;
            // Mirroring is turned on and off on any RTU with two processors; switching between them
            // and copying the primary onto the secondary need them unmirrored.
            bool redundant = states.RtuTools && rtu.HasRedundancy;
            // redundant needs RtuTools, which implies a loaded RTU, so rtu.HasRedundancy is never
            // read on a null RTU.
            switchMenuItem.Enabled = redundancyToolbarButton.Enabled = redundant;
            mirrorMenuItem.Enabled = mirrortoolStripButton.Enabled = states.RtuTools && rtu.HasMultipleProcessors && mayEdit;
            // Duplicating the primary onto the secondary also needs edit permission; switching
            // does not.
            duplicateToolbarButton.Enabled = redundant && mayEdit;
        }

        /// <summary>
        /// The menu rules: which groups of menu items apply to the selected node. A read-only
        /// application (maintenance mode, or busy) creates, pastes, deletes and renames nothing, and
        /// nothing talks to an RTU while another exchange is running.
        /// </summary>
        public static MenuStates GetMenuStates(NavTreeNodeType? nodeType, bool projectOpen, bool rtuLoaded, bool readOnly,
            bool communicating, bool haveCopiedItem, bool nodeHasProperties)
        {
            // Nothing counts as inside a project when no project is open, no node is selected, or
            // the node is the Root or Backups node.
            bool inProject = projectOpen && nodeType.HasValue && nodeType != NavTreeNodeType.Root && nodeType != NavTreeNodeType.Backups;
            bool projectOrGroup = inProject && (nodeType == NavTreeNodeType.Project || nodeType == NavTreeNodeType.Group);
            // An RTU node only counts once its RTU is loaded; an unloaded RTU gets no RTU tools or
            // comms items.
            bool rtuNode = inProject && nodeType == NavTreeNodeType.RTU && rtuLoaded;
            // Example: a Group node, project open, not read-only, an item copied. NewRtu, Paste,
            // Delete and Rename are true; NewGroup is false because it needs the Project node;
            // CopyCut is false because it needs an RTU node.
            var states = new MenuStates
            {
                NewGroup = !readOnly && inProject && nodeType == NavTreeNodeType.Project,
                NewRtu = !readOnly && projectOrGroup,
                NewModule = !readOnly && rtuNode,
                NewVariable = !readOnly && rtuNode,
                Close = projectOpen,
                CopyCut = rtuNode,
                Paste = !readOnly && projectOrGroup && haveCopiedItem,
                Delete = !readOnly && inProject && (nodeType == NavTreeNodeType.Group || rtuNode || nodeType == NavTreeNodeType.User ||
                                                    nodeType == NavTreeNodeType.Role || nodeType == NavTreeNodeType.SeFTA),
                Rename = !readOnly && (projectOrGroup || rtuNode),
                Properties = inProject && nodeHasProperties,
                Export = inProject,
                RtuTools = rtuNode,
                RtuComms = rtuNode && !communicating
            };
            return states;
        }

        /// <summary>
        /// Which groups of menu items are enabled.
        /// </summary>
        public struct MenuStates
        {
            public bool NewGroup;
            public bool NewRtu;
            public bool NewModule;
            public bool NewVariable;
            public bool Close;
            public bool CopyCut;
            public bool Paste;
            public bool Delete;
            public bool Rename;
            public bool Properties;
            public bool Export;
            /// <summary>
            /// RTU tools only need a loaded RTU node, while the comms items in RtuComms also need
            /// that no exchange is running.
            /// </summary>
            public bool RtuTools;
            public bool RtuComms;
        }

        public TBTreeNode CurrentNode
        {
            // Delegates to the presenter's tree view, so selection has a single owner.
            get { return Presenter.ProjectTreeView.CurrentNode; }
            set { Presenter.ProjectTreeView.CurrentNode = value; }
        }

        /// <summary>
        /// The setter posts its work. Inside that work the field is stored, the menus are
        /// refreshed, the event is raised, and then RtuCommState is set, which posts another update
        /// that runs after this one.
        /// </summary>
        public bool CommunicatingToRTU
        {
            get { return _communicatingToRTU; }
            set
            {
                Dispatcher.BeginInvoke(() =>
                {
                    _communicatingToRTU = value;
                    SetMenus();

                    var eventArgs = new CommunicatingToRTUEventArgs {CommunicatingToRTU = _communicatingToRTU};
                    OnCommToRTUChanged(eventArgs);

                    // true maps to Connecting and false to Disconnected. If the previous state was
                    // Connected, either value makes the label read "Not Connected".
                    RtuCommState = value ? CommState.Connecting : CommState.Disconnected;
                });
            }
        }

        public MainFormMode FormMode { get { return MainFormMode; } }

        /// <summary>
        ///     Returns pointer to DictionaryControl if it exists, else null
        ///     This abstracts the actual object from the Dictionary UI
        ///     so this control doesn't need to have its own reference
        /// </summary>
        public DictionaryWorkspace DictionaryCtrl
        {
            get { return _dictionaryWorkspace; }
        }

        [UsedImplicitly]
        public bool UiIsBusy
        {
            get { return Presenter.UiIsBusy; }
            set { Presenter.UiIsBusy = value; }
        }

        /// <summary>
        ///     The RTU connection state.
        /// </summary>
        public CommState RtuCommState
        {
            // Returns the last applied state; a value set from another thread shows up here only
            // after its queued lambda has run.
            get { return _rtucommstate; }
            set
            {
                Dispatcher.BeginInvoke(() =>
                {
                    AssertRunningInUiThread();
                    // The label uses the project parameters' short description for the current RTU
                    // when both a project and an RTU are present; otherwise it shows plain
                    // "Connected".
                    if (value == CommState.Connected)
                    {
                        ConnectionSetupParams connectionParams = null;
                        if (Presenter.CurrentProject != null && Presenter.CurrentRtu != null)
                        {
                            connectionParams = new ConnectionSetupParams(Presenter.CurrentProject.Database.TblProjectParam);
                        }

                        if (connectionParams == null)
                        {
                            onlineLabel.Text = "Connected";
                        }
                        else
                        {
                            onlineLabel.Text = connectionParams.GetShortDescription(Presenter.CurrentRtu);
                        }

                        onlineLabel.Image = Properties.Resources.on16_16;
                    }
                    else if (value == CommState.Error)
                    {
                        onlineLabel.Text = "Connection Error";
                        onlineLabel.Image = Properties.Resources.DigitalOn;
                    }
                    else if (_rtucommstate == CommState.Connected)
                    {
                        onlineLabel.Text = "Not Connected";
                        onlineLabel.Image = Properties.Resources.off16_16;
                    }

                    // Stored after the label update, so the check above compared against the
                    // previous state.
                    _rtucommstate = value;
                });
            }
        }

        public string RedundToolTip
        {
            // Requires a current project, which is read without a null check. Any level other than
            // Primary gets Primary as the alternative.
            get
            {
                AssertRunningInUiThread();
                string redundToolTipStr = null;

                var currentLevel = ToolboxProject.RedundString(Presenter.CurrentProject.RedundLevel);
                string altLevel;

                if (Presenter.CurrentProject.RedundLevel == RedundancyLevel.Primary)
                    altLevel = ToolboxProject.RedundString(RedundancyLevel.Secondary);
                else
                    altLevel = ToolboxProject.RedundString(RedundancyLevel.Primary);

                // Example: while editing the secondary, the tooltip says it is editing the
                // secondary processor and offers the primary.
                redundToolTipStr = "Currently editing " + currentLevel + " processor\r\n" + "Click to select " + altLevel + " processor";

                return redundToolTipStr;
            }
        }

        public IDispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Write-only; true or false is forwarded to the comms analyzer to start or stop capturing.
        /// </summary>
        public bool Capturing
        {
            set
            {
                AssertRunningInUiThread();
                if (_commsAnalyzerWorkspace != null)
                {
                    _commsAnalyzerWorkspace.StartStopCapture(value);
                }
            }
        }

        public TreeView ProjectsTree
        {
            get { return treeView1; }
        }

        private bool IsaGrafInstalled
        {
            get { return Presenter.IsaGrafInstalled; }
            // Stores the flag on ToolboxApplication, then refreshes the menus and the window title
            // so both reflect it.
            set
            {
                ToolboxApplication.IsaGrafInstalled = value;
                SetMenus();
                Text = Presenter.GetTitle();
            }
        }

        private ProjectTreeNode CurrentProjectNode
        {
            get { return GetProjectNode(Presenter.CurrentProject); }
        }


        public void OnChange(IProject state)
        {
            // Change notices can arrive on any thread, so the menu refresh is posted to the UI
            // thread.
            Dispatcher.BeginInvoke(SetMenus);
        }

        public void ApplicationIdle(object sender, EventArgs e)
        {
            // Runs on every idle tick. Exceptions are logged and swallowed, so one failure does
            // not stop later idle processing.
            try
            {
                // Only update certain controls when the form is visible
                if (Visible)
                {
                    if (_statusStr != null)
                    {
                        if (_showProgress)
                        {
                            SetStatusTextWithProgress(_statusStr);
                        }
                        else
                        {
                            SetStatusText(_statusStr);
                        }
                        // Each pending status is shown once; both fields are reset so the next
                        // idle tick does nothing until new text arrives.
                        _statusStr = null;
                        _showProgress = false;
                    }
                    if (_errorStr != null)
                    {
                        string error = _errorStr;
                        // Cleared before DisplayError runs, so an error that fails to display is
                        // not retried on every idle tick.
                        _errorStr = null;
                        DisplayError(error);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception during application idle processing.", ex);
            }
        }

        public void Build()
        {
            // Builds with a listener that ignores the result.
            Build(new NullCompletedListener<BuildResult>());
        }

        public void Build(ICompletedListener<BuildResult> buildCompletedListener)
        {
            _logger.Info("Building project");
            Presenter.Build(buildCompletedListener);
        }

        public void BuildAndExport()
        {
            _logger.Info("Build and Export");
            
            var buildAndExportCommand = new BuildAndExportCommand(this, _logger);
            // The command is run at once with a null parameter.
            buildAndExportCommand.Execute(null);
        }

        public void LoadRtu(string path, IReentrantScope whitelistScope)
        {
            Presenter.CommandInvoke(()=>
            {
                // The whitelist scope is entered inside the queued command, so it is held while
                // the RTU load runs rather than while the command waits in the queue.
                whitelistScope.Enter();
                InvokeLoadRtu(path, whitelistScope);
            });
        }

        public void NewModule()
        {
            // A silent check first. The second check below runs only for a loaded RTU, and its
            // result gates the edit.
            if (!Presenter.UserHasPermission(PermissionID.EditProject))
            {
                return;
            }

            var rtu = Presenter.CurrentRtu;
            if ((rtu != null) && (rtu.LoadState == LoadState.Loaded))
            {
                if (((IAccessControl)Presenter.CurrentProjectAccessControlService).NotifyIfUserMayPerformOperation(PermissionID.EditProject))
                {
                    // The device is added to the RTU's project, and mirroring is then set up again
                    // for that RTU.
                    rtu.Project.AddDevice(rtu.Id);
                    SetupMirroring(rtu);
                }
            }
        }

        public void NewProject()
        {
            // Uses the application-level permission check, not Presenter.UserHasPermission.
            if (!ApplicationUserHasPermission(PermissionID.EditProject))
            {
                return;
            }

            _logger.Info("Creating new project.");

            ClearStatusText();

            var project = ProjectCollection.CreateNewTempProject(Presenter.PortConfigDialogFactory, Presenter.ContextService, Presenter.BackupService,
                this, Presenter.Navigation, Presenter.GetSystemDefinition, Presenter.SelectByDiscoveryController, this, this,
                this);
            // A null project means creation failed; the error box is posted to the UI thread
            // rather than shown inline.
            if (project != null)
            {
                Presenter.OpenProject(project);
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ShowMessageBox("Error while creating a new project.", ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                });
            }
        }

        /// <summary>
        /// Calls to this method are left out wherever the FOX symbol is not defined.
        /// </summary>
        [Conditional("FOX")]
        public void NewFTA()
        {
            _logger.Info("Adding a new FTA to the current project");
                    if (!Presenter.UserHasPermission(PermissionID.EditProject))
            {
                return;
            }

            AssertRunningInUiThread();
            var currentProjectNode = CurrentProjectNode;
            var currentProject = Presenter.CurrentProject;
            treeView1.LabelEdit = false;

            currentProject.Invoke(() =>
            {
                // Proceeds only while the project is loaded or being saved.
                if ((currentProject.LoadState != LoadState.Loaded) && (currentProject.SavingState != SavingState.Saving))
                {
                    return;
                }

                if (currentProjectNode != null)
                {
                    currentProject.Repositories.SeFTAs.InsertNew(null);

                    Dispatcher.BeginInvoke(() => {});

                    SetStatusText("FTA created");
                }
            }, CommandQueuePriority.UserAction);
        }

        public void NewRtu()
        {
            _logger.Info("Adding a new RTU to the current project");
            if (!Presenter.UserHasPermission(PermissionID.EditProject))
            {
                return;
            }

            // Project, project node and selected node are captured before queuing, because the
            // selection may change before the queued work runs.
            var currentProjectNode = CurrentProjectNode;
            var currentProject = Presenter.CurrentProject;
            var currentNode = CurrentNode;
            treeView1.LabelEdit = false;

            currentProject.Enqueue(() =>
                {
                    // int.MinValue means no parent was found; it is checked after the lookup
                    // below.
                    int parentNodeId = int.MinValue;
                    // Invoke is synchronous, so parentNodeId is set on the UI thread before the
                    // checks after this call read it.
                    Dispatcher.Invoke(() =>
                        {
                            AssertRunningInUiThread();
                            // Any node other than Project, Group or RTU falls back to the project
                            // node. An RTU node is not a Group, so a new RTU added while an RTU is
                            // selected goes to the project's default group.
                            if ((currentNode.Data.NodeType != NavTreeNodeType.Project) && (currentNode.Data.NodeType != NavTreeNodeType.Group) &&
                                (currentNode.Data.NodeType != NavTreeNodeType.RTU))
                            {
                                currentNode = currentProjectNode;
                            }
                            if (currentNode.Data.NodeType == NavTreeNodeType.Group)
                            {
                                // This uses the local currentNode captured before queuing, so the
                                // parent id matches the node the RTU is added under in the tree.
                                parentNodeId = currentNode.Id;
                            }
                            else
                            {
                                if ((currentProject != null) && (currentProjectNode != null))
                                {
                                    parentNodeId = currentProject.DefaultGroupId;
                                }
                            }
                        });

                    // The load state is checked only after the UI lookup; if the project is
                    // neither loaded nor saving, nothing is added.
                    if ((currentProject.LoadState != LoadState.Loaded) && (currentProject.SavingState != SavingState.Saving))
                    {
                        _logger.Warn("Project is loading, can not add new RTU.");
                        return;
                    }
                    if (parentNodeId == int.MinValue)
                    {
                        _logger.Warn("Unable to determine parent. RTU not added.");
                        SetStatusText("");
                        return;
                    }

                    Dispatcher.BeginInvoke(() =>
                        {
                            // Runs on the UI thread. A null result is reported as "Canceled"; a
                            // new RTU is added under the captured node, which may be the project
                            // node after the fallback above.
                            var rtu = (Rtu) currentProject.Rtus.AddDefaultDevice(parentNodeId, Presenter.CurrentProjectAccessControlService, Presenter);
                            if (rtu != null)
                            {
                                Presenter.ProjectTreeView.AddRtu(currentNode, rtu);
                                SetStatusText("RTU created");
                            }
                            else
                            {
                                SetStatusText("Canceled");
                            }
                        });
                }, CommandQueuePriority.UserAction);
        }

        [UsedImplicitly]
        public static void NotifyErrorLogged(string level, string message)
        {
            // The notice is posted to the root form's dispatcher, so it can be called from any
            // thread; the label shows "!" with a tooltip and stays visible.
            ToolboxApplication.RootForm.Dispatcher.BeginInvoke(() => {
                ErrorLabel.Text = "!";
                ErrorLabel.ToolTipText = "There has been an error recorded.\r\nThe log files can be viewed from the help menu.";
                ErrorLabel.Visible = true;
            });
        }

        public void OpenHelp()
        {
            (new ContextHelp(new UserGuide(this, "User Guide.chm"))).Show();
        }

        public void OpenHelp(string keyword)
        {
            (new UserGuide(this, "User Guide.chm")).Show(keyword);
        }

        public void ClearStatusText()
        {
            SetStatusText(string.Empty);
        }

        public void OpenProperties()
        {
            // Both properties entry points share the gating in OpenPropertiesBy.
            OpenPropertiesBy(DoOpenProperties);
        }

        public void OpenPropertiesForCurrentRtu()
        {
            OpenPropertiesBy(DoOpenPropertiesForCurrentRtu);
        }

        private void OpenPropertiesBy(Action action)
        {
            // The selected node is cast to TBTreeNode; nodes flagged as having no properties
            // dialog return here.
            if (((TBTreeNode) treeView1.SelectedNode).NoPropertiesDialog)
            {
                return;
            }

            var rtu = Presenter.CurrentRtu;
            // With an ISaGRAF data set, the action runs once loading finishes, and only when the
            // RTU is loaded or loading. An RTU with a data set in any other state gets no dialog.
            if ((rtu != null) && (rtu.CurrentIsaDataSet != null))
            {
                if (rtu.LoadState == LoadState.Loaded || rtu.LoadState == LoadState.Loading)
                {
                    rtu.CurrentIsaDataSet.WaitWhileLoading(this, new MethodInvoker(action.Invoke));
                }
            }
            else
            {
                // Without a data set, the action is queued on the command queue and then posted
                // back to the UI thread, so it runs after earlier queued commands.
                Presenter.CommandEnqueue((() => Dispatcher.BeginInvoke(action)), CommandQueuePriority.UserAction);
            }
        }
    }
}
