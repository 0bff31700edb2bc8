using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Persistence;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IoScaling;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.Users.Commands;
using RtuAdmin.Users.Controllers;
using Zalnemex.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App
{
    /// <summary>
    /// An open project: a folder holding the project database (the branding's project file) with
    /// its RTUs, modules, ports and protocols. Work on a project runs on the shared command queue,
    /// with the project as the token.
    /// </summary>
    public class ToolboxProject : IProject, IFileSecurityWhitelist, IListener<LoadState>, ILifecycleScope
    {
        private const string PolicyFileName = "data.1.1";
        private const string PolicySchema = "RtuAdmin.App.Framework.Security.SecurityPolicySchema.xsd";
        private readonly IChangeListener<object> _dictionaryChangedListener;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        private readonly ICurrentContextService _contextService;
        private readonly IBackupService _backupService;
        private readonly IOwningWindow _parent;
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;
        private readonly IRtuLoader _rtuLoader;
        private readonly IChangeListener<IProject> _dirtyChangedListener;
        private readonly IProjectStateListener _stateListener;
        private readonly IClock _clock;
        private readonly ILogger _logger;
        private readonly ProjectSaveOperation _saveOperation;
        private readonly IProjectIntegrityController _integrityController;
        private LegacyEntitiesInterop _legacyInterop;
        private LoadState _loadState = LoadState.NotLoaded;
        private BusyStateId _busyState = BusyStateId.Idle;
        private int _updateScopes;

        public ToolboxProject(string projectPath, bool isTemp, IChangeListener<object> dictionaryChangedListener,
            PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, IBackupService backupService,
            IOwningWindow parent, INavigationController navigation, Func<ISystemDefinition> getSystem,
            ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, IChangeListener<IProject> dirtyChangedListener,
            IProjectStateListener stateListener, ICommandQueue commandQueue, IClock clock, ILogger logger)
        {
            _dictionaryChangedListener = dictionaryChangedListener;
            _portConfigDialogFactory = portConfigDialogFactory;
            _contextService = contextService;
            _backupService = backupService;
            _parent = parent;
            _getSystem = getSystem;
            _selectByDiscoveryController = selectByDiscoveryController;
            _rtuLoader = rtuLoader;
            _dirtyChangedListener = dirtyChangedListener;
            _stateListener = stateListener;
            _clock = clock;
            _logger = logger.GetChild("Project");
            Navigation = navigation;
            CommandQueue = commandQueue;
            IsTemp = isTemp;
            SetProjectFolderPath(projectPath);
            ProjectDisplayName = new DirectoryInfo(ProjectPath).Name;
            Dispatcher = new CommandDispatcher(this, commandQueue);
            FileWatcher = new FilesWatcher(commandQueue, _logger);
            LifecycleBroadcaster = new ChangeBroadcaster<ILifecycleScope>();
            SubscriptionService = new SubscriptionService(_logger);
            Authentication = new ApplicationAuthenticationAndAccessController(clock, _logger);
            IsaHash = new IsaGrafHash(this, rtuLoader, commandQueue, _logger);
            _saveOperation = new ProjectSaveOperation(this, SaveDatabase, BuildSecurityManifest, _logger);
            _integrityController = new ProjectIntegrityController(backupService, this, _logger);
        }

        public static ChangeBroadcaster<PreSaveNotificationEvent> PreSaveBroadcaster
        {
            get { return ProjectCollection.PreSaveBroadcaster; }
        }

        public string ProjectDisplayName { get; set; }

        public string Name => ProjectDisplayName;

        public string ProjectPath { get; private set; }

        /// <summary>
        /// The last part of the project folder's path.
        /// </summary>
        public string ProjectFolderName => new DirectoryInfo(ProjectPath).Name;

        public string DbPath => Path.Combine(ProjectPath, ToolboxApplication.Brand.ProjectFile);

        public bool IsTemp { get; private set; }

        public bool Deleted { get; set; }

        public bool IsSecured => Authentication.ProjectIsSecured;

        public string ProjectVersion { get; private set; }

        /// <summary>
        /// Shown after the project name in the window title.
        /// </summary>
        public string VersionText => string.IsNullOrEmpty(ProjectVersion) ? "" : " (" + ProjectVersion + ")";

        public IProjectDatabase Database { get; private set; }

        public RtuCollection Rtus { get; private set; }

        public ModuleCollection Modules { get; private set; }

        public PortCollection Ports { get; private set; }

        IPortCollection IProject.Ports => Ports;

        public ProtocolCollection Protocols { get; private set; }

        public IoScalingCollection IoScalings { get; private set; }

        public ComponentClass CompClass { get; private set; }

        IComponentClass IProject.CompClass => CompClass;

        public PortClass PortClass { get; private set; }

        public ProtocolClass ProtocolClass { get; private set; }

        public IsaGrafHash IsaHash { get; private set; }

        public IModelRepositories Repositories { get; private set; }

        public ISubscriptionService SubscriptionService { get; private set; }

        public INavigationController Navigation { get; private set; }

        public IAccessControl Authentication { get; private set; }

        public IProjectOperationsService Operations { get; private set; }

        public IFilesWatcher FileWatcher { get; private set; }

        public IChangedBroadcaster<ILifecycleScope> LifecycleBroadcaster { get; private set; }

        public ICommandQueue CommandQueue { get; private set; }

        public ICommandDispatcher Dispatcher { get; private set; }

        /// <summary>
        /// The processor of redundant RTUs being edited; the primary until Switch.
        /// </summary>
        public RedundancyLevel RedundLevel { get; set; } = RedundancyLevel.Primary;

        public LoadState LoadState => _loadState;

        /// <summary>
        /// The project's lifecycle scope (LifecycleBroadcaster) ends when the project is closed.
        /// </summary>
        public bool IsActive => _loadState != LoadState.Unloaded;

        public BusyStateId BusyState => _busyState;

        public SavingState SavingState
        {
            get { return _saveOperation.SavingState; }
            set { _saveOperation.SavingState = value; }
        }

        /// <summary>
        /// Whether a Save would write something: the RTUs' ISaGRAF data, the models, or changed rows of the project's tables.
        /// </summary>
        public bool IsDirty => (Rtus != null && Rtus.Changed) || (Repositories != null && Repositories.IsDirty) ||
                               (Database != null && Database.TblRtu.DataSet.HasChanges());

        public int DefaultGroupId
        {
            get
            {
                DataRow row = Database.TblGroup.Select("", "GroupId").FirstOrDefault();
                return row == null ? 0 : Convert.ToInt32(row["GroupId"]);
            }
        }

        public int NumberOfRtus => Rtus == null ? 0 : Rtus.Count;

        public static string RedundString(RedundancyLevel level)
        {
            return level == RedundancyLevel.RTU_REDUNDANT_2 ? "Secondary" : "Primary";
        }

        public void SetProjectFolderPath(string projectFolder)
        {
            ProjectPath = Path.GetFullPath(projectFolder).TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Reads the project database and builds the collections over its tables.
        /// </summary>
        public void Load()
        {
            SetLoadState(LoadState.Loading);
            try
            {
                var dataSet = new DataSet("Project");
                var entities = new DatabaseEntityRespositoriesFactory(_logger).Create(ProjectPath, dataSet, SubscriptionService);
                ProjectDatabase database = null;
                // New components get their real key on insert; the key is carried down to their ports,
                // the module tables cached by edit count are read again, and a new processor's
                // ISaGRAF data set and system, kept by its key, move to it too.
                database = new ProjectDatabase((sender, e) =>
                {
                    int tempId = e.Row.RowState == DataRowState.Added ? (int) e.Row["ComponentID"] : 0;
                    database.UpdateHandler.OnRowUpdateComponent(sender, e);
                    Modules.IncEditCount();
                    IIsaGrafDataSet isaDataSet = IsaHash.Find(tempId);
                    if (isaDataSet != null)
                    {
                        var realId = (int) e.Row["ComponentID"];
                        // The dictionary's own Remove: IsaGrafHash.Remove would also take the set off the load queue.
                        ((Dictionary<int, IIsaGrafDataSet>) IsaHash).Remove(tempId);
                        IsaHash.Add(realId, isaDataSet);
                        foreach (Rtu rtu in Rtus)
                        {
                            rtu.IsaGraf.IsaSysCollection.Renumber(tempId, realId);
                        }
                    }
                }, dataSet, entities, _logger);
                database.Load(DbPath);
                Database = database;

                var policyFile = new EncryptedXmlFilePersistenceService(ProjectPath, PolicyFileName, PolicySchema, new AesEncryption(), _logger);
                var accessControllerFactory = new AccessControllerFactory(Navigation, _parent, _clock, _logger);
                Authentication = accessControllerFactory.Create(policyFile);
                var repositories = new ModelRepositories(entities, Authentication.Policy, SubscriptionService,
                    new ChangeBroadcaster<IModelRepositories>(), this, _clock, _logger);
                Repositories = repositories;
                repositories.Load();

                CompClass = new ComponentClass(Database.TblComponentClass, _logger);
                PortClass = new PortClass(Database.TblPortClass, ToolboxApplication.Brand);
                ProtocolClass = new ProtocolClass(Database.TblProtocolClass);
                _legacyInterop = new LegacyEntitiesInterop(_contextService, Repositories, entities, SubscriptionService, _logger);
                Operations = new ProjectOperationsService(Navigation, Authentication, _contextService, _backupService, _parent,
                    new SecureProjectCommand(Authentication, this, _parent, accessControllerFactory.PromptUserToAuthenticate), this, _logger);
                Modules = new ModuleCollection(Database.TblComponent, Database.TblComponentParam, this, _portConfigDialogFactory, _legacyInterop,
                    _getSystem, _parent, LifecycleBroadcaster, _logger);
                Ports = new PortCollection(Database.TblPort, Database.TblPortParam, this, _legacyInterop, _logger);
                Protocols = new ProtocolCollection(Database.TblProtocol, Database.TblProtocolParam, this, _dictionaryChangedListener, _legacyInterop, _logger);
                IoScalings = new IoScalingCollection(this, new NullChangeListener<IoScalingItem>(), _logger);
                Rtus = new RtuCollection(Database.TblRtu, dataSet.Tables["RTUParam"], this, _dictionaryChangedListener, _portConfigDialogFactory,
                    _contextService, _legacyInterop, _logger, SubscriptionService, Modules, _parent, _getSystem, _selectByDiscoveryController,
                    _rtuLoader, CommandQueue.SynchronizingObject);
                ProjectVersion = DBParams.Get(Database.TblProjectParam, "version", 0, "");
                FileWatcher.Start(ProjectPath, new NullChangeListener<IFilesWatcher>());
                // What the load itself set in the policy, or on the RTU models as their ports loaded, is no change of the user's.
                Authentication.Policy.Load();
                Repositories.Rtus.IsDirty = false;
                SetLoadState(LoadState.Loaded);
            }
            catch (Exception e)
            {
                _logger.ErrorException("Failed to load project " + ProjectPath, e);
                SetLoadState(LoadState.Failed);
                throw;
            }
        }

        void IChangeListener<LoadState>.OnChange(LoadState state)
        {
            SetLoadState(state);
        }

        private void SetLoadState(LoadState state)
        {
            _loadState = state;
            _stateListener.OnChange(this, state);
        }

        public void SetBusyState(BusyStateId state)
        {
            _busyState = state;
            _stateListener.OnChange(this, state);
        }

        public IQueuedOperation Invoke(Action action, CommandQueuePriority priority = CommandQueuePriority.Normal)
        {
            return CommandQueue.Invoke(this, action, priority);
        }

        public IQueuedOperation Enqueue(Action action, CommandQueuePriority priority = CommandQueuePriority.Normal)
        {
            return CommandQueue.Enqueue(this, action, priority);
        }

        public void AssertRunningFromCommandQueue()
        {
            if (CommandQueue.InvokeRequired)
            {
                throw new InvalidOperationException("Project operations must run on the command queue.");
            }
        }

        /// <summary>
        /// While an update scope is open the project's tables are being changed as one step.
        /// </summary>
        public IDisposable GetUpdateScope()
        {
            _updateScopes++;
            return new DelegateDisposable(() => _updateScopes--);
        }

        public IReentrantScope GetWhitelistScope(params string[] paths)
        {
            return new ProjectManifestFactory(_logger).Create(ProjectPath, CommandQueue.SynchronizingObject).GetWhitelistScope(paths);
        }

        public void PreSaveNotification(PreSaveNotificationEvent notification)
        {
            PreSaveBroadcaster?.OnChange(notification);
        }

        /// <summary>
        /// On the command thread the save is done when this returns; from another thread it is queued.
        /// A saved project is reopened in the tree, whose nodes then hold the keys the save gave.
        /// </summary>
        public void SaveAndReopen(ICompletedListener<ProjectSaveResult> listener)
        {
            Invoke(() =>
            {
                // A save asked for by Close or Exit is followed by the close: the project is not reopened.
                bool closing = SavingState == SavingState.InSequence;
                bool saved = SynchronousSave();
                if (saved && !closing)
                {
                    ToolboxApplication.RootForm.ReopenProjectNode(this);
                }
                listener.OnCompleted(saved ? ProjectSaveResult.Succeeded : ProjectSaveResult.Failed);
            });
        }

        /// <summary>
        /// Saves on the calling thread; false when saving failed. A project saved before (one with a
        /// manifest) gets a pre-save backup, put back when the save fails.
        /// </summary>
        public bool SynchronousSave()
        {
            bool saved = false;
            IFileRestorePoint restorePoint = null;
            try
            {
                if (File.Exists(Path.Combine(ProjectPath, ProjectManifest.ManifestFileName)))
                {
                    restorePoint = _integrityController.PreSaveBackup();
                }
                _saveOperation.SynchronousSave(false);
                saved = SavingState != SavingState.Error;
            }
            catch (Exception e)
            {
                _logger.ErrorException("Saving project failed.", e);
            }
            if (restorePoint != null)
            {
                if (saved)
                {
                    restorePoint.Discard();
                }
                else
                {
                    restorePoint.Restore();
                }
            }
            return saved;
        }

        public bool SynchronousSaveAndClose()
        {
            bool saved = SynchronousSave();
            if (saved)
            {
                Close();
            }
            return saved;
        }

        private void SaveDatabase()
        {
            CheckDatabaseFileNotLocked();
            Database.Save(DbPath);
            _dirtyChangedListener.OnChange(this);
        }

        /// <summary>
        /// Writes the policy and then the manifest that records the project's files, so the next
        /// open passes the integrity check.
        /// </summary>
        private void BuildSecurityManifest(string projectFolder)
        {
            Authentication.Policy.Save();
            new ProjectManifestFactory(_logger).Create(projectFolder, CommandQueue.SynchronizingObject).BuildAndWrite();
        }

        /// <summary>
        /// Writes the project's security policy (users, roles) to its policy file, and the manifest
        /// with it.
        /// </summary>
        public void SavePolicy()
        {
            BuildSecurityManifest(ProjectPath);
        }

        public void SaveSecurityPolicy()
        {
            SavePolicy();
        }

        /// <summary>
        /// Throws an IOException when another program holds the database file open.
        /// </summary>
        public void CheckDatabaseFileNotLocked()
        {
            if (!File.Exists(DbPath))
            {
                return;
            }
            using (File.Open(DbPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        /// <summary>
        /// A project closed already (a new one that Save As moved) stays closed.
        /// </summary>
        public void Close()
        {
            if (LoadState == LoadState.Unloaded)
            {
                return;
            }
            FileWatcher.Stop();
            FileWatcher.Close();
            CommandQueue.Remove(this);
            SetLoadState(LoadState.Unloaded);
            LifecycleBroadcaster.OnChange(this);
        }

        /// <summary>
        /// Packs the project folder into a zip file.
        /// </summary>
        public string ZipProject(string zipFileName)
        {
            new FastZip {CreateEmptyDirectories = true}.CreateZip(zipFileName, ProjectPath, true, null);
            return zipFileName;
        }

        /// <summary>
        /// Saves the (temporary) project and moves it to its new folder.
        /// </summary>
        public void MoveProject(string newPath)
        {
            SynchronousSave();
            Directory.Move(ProjectPath, newPath);
            SetProjectFolderPath(newPath);
            IsTemp = false;
        }

        /// <summary>
        /// Saves the project and copies its folder to the new path; the project stays on its own folder.
        /// As the move of a new project, an existing folder or a failed copy is refused with an IOException.
        /// </summary>
        public void CopyProject(string newPath, IWin32Window owner)
        {
            SynchronousSave();
            if (Directory.Exists(newPath) || !FileUtil.CopyDirectory(ProjectPath, newPath))
            {
                throw new IOException("The folder exists already or can't be written.");
            }
        }

        public Rtu Copy(Rtu rtu, int groupId, bool forceIsaGrafLoad)
        {
            return new RtuDuplicator(_logger, _legacyInterop, forceIsaGrafLoad).Duplicate(rtu, this, groupId);
        }

        /// <summary>
        /// The project's properties: its display name.
        /// </summary>
        public DialogResult OpenProperties(IAccessControl accessControl)
        {
            using (var form = new RenameForm(ProjectDisplayName, 64, GetUsedProjectNames()) {Text = "Project Properties"})
            {
                DialogResult result = form.ShowDialog(_parent);
                if (result == DialogResult.OK)
                {
                    ProjectDisplayName = form.NewName;
                }
                return result;
            }
        }

        public DataTable SelectGroups()
        {
            DataTable table = Database.TblGroup.Clone();
            foreach (DataRow row in Database.TblGroup.Select("", "Name"))
            {
                table.ImportRow(row);
            }
            return table;
        }

        /// <summary>
        /// The RTUs of the project for the RTU grid: id, image key, number, name, type, type text
        /// and the name of their group.
        /// </summary>
        public DataTable SelectRTUs()
        {
            var table = new DataTable();
            table.Columns.Add("Image", typeof(string));
            table.Columns.Add("RTUID", typeof(int));
            table.Columns.Add("RTUAddress", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("RTUType", typeof(int));
            table.Columns.Add("RTUTypeStr", typeof(string));
            table.Columns.Add("GroupName", typeof(string));
            foreach (DataRow rtu in Database.TblRtu.Select("", "RTUAddress", DataViewRowState.CurrentRows))
            {
                DataRow group = Database.TblGroup.Select("GroupId=" + Convert.ToInt32(rtu["GroupId"]), "", DataViewRowState.CurrentRows).FirstOrDefault();
                table.Rows.Add("GridViewImage", rtu["RTUID"], rtu["RTUAddress"], rtu["Name"], rtu["RTUType"], "", group == null ? "" : group["Name"]);
            }
            return table;
        }

        /// <summary>
        /// The RTU's row of SelectRTUs, or null.
        /// </summary>
        public DataRow SelectRTU(int rtuId)
        {
            return SelectRTUs().Select("RTUID=" + rtuId).FirstOrDefault();
        }

        public List<string> GetUsedGroupNames()
        {
            return Database.TblGroup.Select("", "", DataViewRowState.CurrentRows).Select(x => Convert.ToString(x["Name"])).ToList();
        }

        /// <summary>
        /// Makes a backup of the project.
        /// </summary>
        public void Backup()
        {
            Operations.BackupProjectCommand.Execute(this);
        }

        public DataTable SelectRTUsForGroup(int groupId)
        {
            DataTable all = SelectRTUs();
            DataTable table = all.Clone();
            table.Columns.Remove("GroupName");
            foreach (DataRow row in Database.TblRtu.Select("GroupId=" + groupId, "RTUAddress", DataViewRowState.CurrentRows))
            {
                table.Rows.Add("GridViewImage", row["RTUID"], row["RTUAddress"], row["Name"], row["RTUType"], "");
            }
            return table;
        }

        /// <summary>
        /// The module rows of the RTU (a module sits in a slot of one of the RTU's backplanes), each
        /// with the number of its slot in an added SlotNumber column.
        /// </summary>
        public DataTable SelectRTUModules(int rtuId)
        {
            DataTable table = Database.TblComponent.Clone();
            table.Columns.Add("SlotNumber", typeof(int));
            foreach (DataRow row in Database.TblComponent.Select("", "", DataViewRowState.CurrentRows))
            {
                if (ComponentIdToRtuId(Convert.ToInt32(row["ComponentID"])) == rtuId)
                {
                    table.ImportRow(row);
                    DataRow slot = Database.TblSlot.Select("SlotID=" + row["SlotID"], "", DataViewRowState.CurrentRows).First();
                    table.Rows[table.Rows.Count - 1]["SlotNumber"] = slot["SlotNumber"];
                }
            }
            return table;
        }

        /// <summary>
        /// The row of the numbered slot on the RTU's backplane, or null.
        /// </summary>
        public DataRow GetRowForSlot(int rtuId, int slotNumber)
        {
            foreach (DataRow backplane in Database.TblBp.Select("RTUID=" + rtuId, "", DataViewRowState.CurrentRows))
            {
                DataRow slot = Database.TblSlot.Select(string.Format("BPID={0} AND SlotNumber={1}", backplane["BPID"], slotNumber), "",
                    DataViewRowState.CurrentRows).FirstOrDefault();
                if (slot != null)
                {
                    return slot;
                }
            }
            return null;
        }

        /// <summary>
        /// The port rows of the RTU's modules for the processor, each with the type of its module
        /// in an added ModuleType column.
        /// </summary>
        public DataTable GetRtuPorts(int rtuId, int processorId)
        {
            DataTable table = Database.TblPort.Clone();
            table.Columns.Add("ModuleType", typeof(int));
            foreach (DataRow component in SelectRTUModules(rtuId).Rows)
            {
                string filter = string.Format("ComponentID={0} AND ProcessorId={1}", component["ComponentID"], processorId);
                foreach (DataRow port in Database.TblPort.Select(filter, "", DataViewRowState.CurrentRows))
                {
                    DataRow row = table.NewRow();
                    foreach (DataColumn column in Database.TblPort.Columns)
                    {
                        row[column.ColumnName] = port[column];
                    }
                    row["ModuleType"] = component["ComponentType"];
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// The RTU a module belongs to (module, slot, backplane, RTU), or 0.
        /// </summary>
        public int ComponentIdToRtuId(int componentId)
        {
            DataRow component = Database.TblComponent.Select("ComponentID=" + componentId, "", DataViewRowState.CurrentRows).FirstOrDefault();
            if (component == null)
            {
                return 0;
            }
            DataRow slot = Database.TblSlot.Select("SlotID=" + component["SlotID"], "", DataViewRowState.CurrentRows).FirstOrDefault();
            if (slot == null)
            {
                return 0;
            }
            DataRow backplane = Database.TblBp.Select("BPID=" + slot["BPID"], "", DataViewRowState.CurrentRows).FirstOrDefault();
            return backplane == null ? 0 : Convert.ToInt32(backplane["RTUID"]);
        }

        public IEnumerable<IRtu> GetRtus()
        {
            return Rtus == null ? new IRtu[0] : Rtus.GetAll();
        }

        public void AddDevice(int rtuId)
        {
            Modules.AddDevice(rtuId, Authentication);
        }

        /// <summary>
        /// The names of the other RTUs of the project, for the rename check.
        /// </summary>
        public List<string> GetUsedRtuNames(Rtu except)
        {
            var names = new List<string>();
            foreach (Rtu rtu in Rtus)
            {
                if (rtu != except)
                {
                    names.Add(rtu.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// The project folder names beside this one, for the rename check.
        /// </summary>
        public List<string> GetUsedProjectNames()
        {
            string parent = Path.GetDirectoryName(ProjectPath);
            if (parent == null || !Directory.Exists(parent))
            {
                return new List<string>();
            }
            return Directory.GetDirectories(parent).Select(Path.GetFileName)
                .Where(x => !string.Equals(x, ProjectFolderName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private sealed class DelegateDisposable : IDisposable
        {
            private Action _onDispose;

            public DelegateDisposable(Action onDispose)
            {
                _onDispose = onDispose;
            }

            public void Dispose()
            {
                _onDispose?.Invoke();
                _onDispose = null;
            }
        }
    }
}
