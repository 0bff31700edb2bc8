/*
 * Represents one RTU in a project. Its settings live in a row of the device table plus named rows
 * in the parameter table, and an IRtuModel is kept in step through UpdateModel and OnParamSet.
 * ISaGRAF data, modules, ports, protocols and network routes are handled through project
 * collections and the RtuIsaGraf helper. Build first calls CreateConfigFiles, which writes
 * rtu.txt, termservroute.txt, routes.txt and protocols.txt on the command dispatcher's thread,
 * then runs the ISaGRAF build and packages the result. For redundant RTUs the primary and
 * secondary processor ids choose which systems, ports, protocols and network rows apply, and
 * CopyPrimaryIntoSecondary clones the primary's data onto the secondary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Commands;
using RtuAdmin.App.Download;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.EventLog;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Properties;
using RtuAdmin.App.Routes;
using RtuAdmin.App.RtuTimeZone;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Logging;
using RtuAdmin.App.Views;
using RtuAdmin.App.Views.Ports;
using RtuAdmin.PortPassThrus;
using RtuAdmin.Revision;

namespace RtuAdmin.App
{
    /// <summary>
    /// Main data class.  Internally handles RTU-wide data, but calls objects as needed for significant details
    /// </summary>
    public class Rtu : Components.Device, IRtu, IFileSecurityWhitelist, IListener<LoadState>, ITimeZoneStore
    {
        /// <summary>
        /// Besides its use as a name limit, this value is the first NUMSLOTS entry and the module
        /// count at which IsFull reports a CP30 RTU as full.
        /// </summary>
        public const int MAXNAMELEN = 64;
        /// <summary>
        /// Indexed by the integer value of RtuType in NumSlots. A type whose value is 0 gets
        /// MAXNAMELEN (64) slots, and a type whose value is 1 gets one slot.
        /// </summary>
        private static readonly int[] NUMSLOTS = {MAXNAMELEN, 1};
        private static readonly ILogger _staticLogger = ZenmezoLogger.GetRootLogger("Static.Rtus");

        public readonly EventLogInfo EvtLogInfo;

        public readonly ModuleStatusManager ModuleStatusManager;

        public bool IsCapturing = false;

        /// <summary>
        /// Holds one remembered scroll row per redundancy side. Index 0 is used when RedundLevel is
        /// Primary, and index 1 is used for every other level.
        /// </summary>
        private readonly int[] _firstDisplayedDictionaryRow =
            new int[2];

        /// <summary>
        /// CreateConfigFiles runs its whole body through this dispatcher's Invoke and waits for it,
        /// so the file writes happen on the dispatcher's thread.
        /// </summary>
        private readonly ISynchronizeInvoke _commandDispatcher;
        private readonly ICurrentContextService _contextService;
        private readonly IChangeListener<object> _dictionaryChangedListener;
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly ILogger _logger;
        private readonly ModuleCollection _modules;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parentView;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        private readonly IRtuLoader _rtuLoader;

        private readonly ShowRtuStatusCommand _showStatusCommand;
        private readonly ISubscriptionService _subscriptionService;

        /// <summary>
        /// The cached module table is trusted only while this count equals the project's
        /// Modules.EditCount. Any module edit forces a fresh query in GetModuleDataTable.
        /// </summary>
        private int _cachedModuleEditCount;
        private DataTable _cachedModuleTable;
        private RtuConfigDialog _configDialog;
        /// <summary>
        /// The mirrored flag is read from the "mirrored" parameter on first access, with a default
        /// of true, and is then served from _mirrored until the setter changes it.
        /// </summary>
        private bool _mirrored;
        private bool _mirroredInited;
        private IRtuModel _model;
        private RTUModuleType _moduleType;

        /// <summary>
        /// Starts at 1 until CalcNumProcessors counts the CPU modules. The constructor triggers
        /// that count through ProcessorIdRepair.
        /// </summary>
        private int _numProcessors = 1;
        /// <summary>
        /// Created on first use by the Phones getter and then reused.
        /// </summary>
        private PhoneList _phones;

        public Rtu(ToolboxProject project, DataRow devRow, IChangeListener<object> dictionaryChangedListener,
            PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, LegacyEntitiesInterop legacyInterop,
            ILogger logger,
            ISubscriptionService subscriptionService, IRtuModel model, ModuleCollection modules, IOwningWindow parentView,
            INavigationController navigationController,
            Func<ISystemDefinition> getSystem, ISelectByDiscoveryController selectByDiscoveryController,
            IRtuLoader rtuLoader, ISynchronizeInvoke commandDispatcher)
            : base(project.Rtus.DeviceTable, project.Rtus.ParamTable, devRow, logger)
        {
            // A loader is required because it is passed to RtuIsaGraf and to the status command
            // built below.
            if (rtuLoader == null)
            {
                throw new RtuAdminException();
            }

            // A change here calls UpdateModel, but Model is only assigned a few lines later.
            // UpdateModel therefore finds Model null and does nothing at this point.
            ModuleType = RTUModuleType.CPU;
            _dictionaryChangedListener = dictionaryChangedListener;
            _portConfigDialogFactory = portConfigDialogFactory;
            _contextService = contextService;
            LegacyInterop = legacyInterop;
            _subscriptionService = subscriptionService;
            _modules = modules;
            _parentView = parentView;
            _navigationController = navigationController;
            _getSystem = getSystem;
            _rtuLoader = rtuLoader;
            _commandDispatcher = commandDispatcher;
            _logger = logger.GetChild("Rtu");
            _configDialog = null;
            Project = project;
            // These tell the base Device which device-row columns hold the id, the number and the
            // name. An RTU has no parent column.
            IdName = "RTUID";
            ParentIdName = null;
            NumberName = "RTUAddress";
            NameName = "Name";
            // The Model setter also copies the model's Token, so a null model would throw here.
            Model = model;

            EvtLogInfo = new EventLogInfo();

            // IsaGraf must exist before the processor-id repair that follows. Changed, IsSaving,
            // LoadState, Save and Delete all use it without a null check.
            IsaGraf = new RtuIsaGraf(this, _dictionaryChangedListener,
                Project.Authentication, Project.FileWatcher, Project, rtuLoader, project.CommandQueue, _parentView, _logger);
            //load rtu table ID for each processor from config table into protocol and NetList

            ProcessorIdRepair();
            // By this point ProcessorIdRepair has already counted the processors and filled in
            // zero ProcessorId values in protocol, network and CPU port rows.
            ModuleStatusManager = new ModuleStatusManager(this);
            // The command receives a delegate that returns this instance rather than the instance
            // itself, so it reads the RTU's current state each time it runs.
            _showStatusCommand = new ShowRtuStatusCommand(() => this, _getSystem, RtuTypes.CP30,
                _portConfigDialogFactory, _contextService, _parentView,
                _navigationController, Project.LifecycleBroadcaster,
                selectByDiscoveryController,
                new AppConnectionSettingsFactory(), rtuLoader, _logger);
        }

        #region Accessors

        public RtuIsaGraf IsaGraf { get; private set; }
        public LegacyEntitiesInterop LegacyInterop { get; private set; }

        /// <summary>
        /// This is non-null only while a configuration dialog opened by OpenProperties or
        /// PromptUserToSelectRtuType is showing. Both methods clear it after ShowDialog returns.
        /// </summary>
        public RtuConfigDialog ConfigDialog
        {
            get { return _configDialog; }
        }

        public IIsaGrafDataSet CurrentIsaDataSet
        {
            get
            {
                // Returns null rather than throwing when no ISaGRAF helper exists. OpenProperties
                // reads LoadState from the result without checking for null.
                if (IsaGraf == null)
                {
                    return null;
                }
                return IsaGraf.CurrentIsaDataSet;
            }
        }

        public PhoneList Phones
        {
            get
            {
                // When the RTU has no Project, this stays null and the getter returns null.
                if (_phones == null && Project != null)
                {
                    _phones = new PhoneList((ToolboxProject) Project, this);
                }
                return _phones;
            }
        }

        public string RedundLevelString
        {
            get { return ToolboxProject.RedundString(RedundLevel); }
        }

        public PortData SharedPortData
        {
            get
            {
                // Builds a new PortData on every get from SharedIpAddress and SharedNetmask. It is
                // placed as an onboard CPU Ethernet port on slot 0 of the current processor.
                var sharedPort = new PortConfigEthernet(_logger) {IPAddress = SharedIpAddress, NetMask = SharedNetmask, PortType = PortCollection.CategoryStr[1]};
                var sharedPortData = new PortData(LegacyInterop.Ports.GetNew(Model))
                                                    {
                                                        Category = PortCategory.Ethernet,
                                                        ComponentId = ProcessorId,
                                                        ComponentType = RTUModuleType.CPU,
                                                        Onboard = true,
                                                        SlotNumber = 0,
                                                        PortNumber = 999,
                                                        PortConfig = sharedPort
                                                    };
                return sharedPortData;
            }
        }

        public int SysID
        {
            get
            {
                // Returns 0 whenever the column does not hold a boxed int, for example when it is
                // DBNull.
                var sys = 0;
                var o = DeviceRow["SysID"];
                if (o.GetType().Equals(typeof(int)))
                {
                    sys = (int) o;
                }

                return sys;
            }
            set
            {
                // Writes only when the value changes, so assigning the same id leaves the row's
                // RowState as it was. IsDirty reads that RowState.
                if (SysID != value)
                {
                    DeviceRow["SysID"] = value;
                }
            }
        }

        public bool Changed
        {
            get { return IsaGraf.Changed; }
        }

        /// <summary>
        /// Stored as a boolean parameter with a default of false. MakeRtuConfigText writes it to
        /// rtu.txt only when HasRedundancy is true.
        /// </summary>
        public bool ClearEvents
        {
            get { return GetBoolParam("ClearEvents", false); }
            set { SetBoolParam("ClearEvents", value, 0); }
        }

        /// <summary>
        /// The shared address is written to rtu.txt as port[0:0] only when both this flag and
        /// HasRedundancy are true.
        /// </summary>
        public bool EnableSharedAddress
        {
            get
            {
                return GetBoolParam("EnableSharedAddress", false);
            }
            set { SetBoolParam("EnableSharedAddress", value, 0); }
        }

        /// <summary>
        /// The value is kept per redundancy side, so each side of a redundant RTU remembers its own
        /// scroll position.
        /// </summary>
        public int FirstDisplayedDictionaryRow
        {
            get
            {
                if (RedundLevel == RedundancyLevel.Primary)
                {
                    return _firstDisplayedDictionaryRow[0];
                }
                return _firstDisplayedDictionaryRow[1];
            }
            set
            {
                if (RedundLevel == RedundancyLevel.Primary)
                {
                    _firstDisplayedDictionaryRow[0] = value;
                }
                else
                {
                    _firstDisplayedDictionaryRow[1] = value;
                }
            }
        }

        public bool HasMultipleProcessors
        {
            get { return NumProcessors > 1; }
        }

        /// <summary>
        /// IsMirrored defaults to true, so an RTU with two CPU modules counts as redundant only
        /// after the "mirrored" parameter has been set to false.
        /// </summary>
        public bool HasRedundancy
        {
            get { return HasMultipleProcessors && !IsMirrored; }
        }

        public bool IsSaving
        {
            get { return IsaGraf.IsSaving; }
        }

        public LoadState LoadState
        {
            get { return IsaGraf.LoadState; }
            private set { IsaGraf.LoadState = value; }
        }

        public int NumProcessors
        {
            get { return _numProcessors; }
        }

        /// <summary>
        /// A negative type value gives 0 slots. Any other value is used directly as an index into
        /// NUMSLOTS.
        /// </summary>
        public virtual int NumSlots
        {
            get
            {
                if ((int) RtuType >= 0)
                {
                    return NUMSLOTS[(int) RtuType];
                }
                return 0;
            }
        }

        /// <summary>
        /// This class reports 0 for both processor ids. Renumber and GetDebugEthernetPort treat 0
        /// as no processor, and ProcessorIdRepair skips its module repair when the primary id is 0.
        /// </summary>
        public virtual int PrimaryProcId
        {
            get { return 0; }
        }

        public virtual int SecondaryProcId
        {
            get { return 0; }
        }

        /// <summary>
        ///     Gets/Sets the shared IP Address.
        /// </summary>
        public string SharedIpAddress
        {
            get
            {
                var ip = GetParam("SharedIpAddress");
                if (ip == null)
                {
                    ip = "192.168.0.1";
                }
                return ip;
            }
            set { SetParam("SharedIpAddress", value); }
        }

        /// <summary>
        ///     Gets/Sets the shared IP Address netmask.
        /// </summary>
        public string SharedNetmask
        {
            get
            {
                var mask = GetParam("SharedNetmask");
                if (mask == null)
                {
                    mask = "255.255.255.0";
                }
                return mask;
            }
            set { SetParam("SharedNetmask", value); }
        }

        /// <summary>
        /// The project-wide redundancy selection matters only for a redundant RTU. A simplex or
        /// mirrored RTU always reports Primary, so it always uses index 0 of the scroll-row store
        /// and the primary processor.
        /// </summary>
        public RedundancyLevel RedundLevel
        {
            get
            {
                if (HasRedundancy)
                {
                    return ((ToolboxProject) Project).RedundLevel;
                }
                return RedundancyLevel.Primary; //simplex rtu's are always primary
            }
        }

        /// <summary>
        /// Returns RtuTypes.None unless the column holds an int. The setter writes only on a
        /// change, in the same way as SysID.
        /// </summary>
        public RtuTypes RtuType
        {
            get
            {
                var type = RtuTypes.None;
                var o = DeviceRow["RTUType"];
                if (o.GetType().Equals(typeof(int)))
                {
                    type = (RtuTypes) o;
                }
                return type;
            }
            set
            {
                if (RtuType != value)
                {
                    DeviceRow["RTUType"] = (int) value;
                }
            }
        }

        public IRtuModel Model
        {
            get { return _model; }
            // Token always follows the model assigned here.
            private set
            {
                _model = value;
                Token = _model.Token;
            }
        }

        public EntityToken Token { get; private set; }

        /// <summary>
        /// Returns an empty string when there is no device row or the column is not a string. The
        /// setter stores null as an empty string.
        /// </summary>
        public string Description
        {
            get
            {
                var desc = "";
                if (DeviceRow != null)
                {
                    var o = DeviceRow["Description"];
                    if (o.GetType().Equals(typeof(string)))
                    {
                        desc = (string) o;
                    }
                }
                return desc;
            }
            set
            {
                // Normalising null first means that setting null on a row whose description is
                // already empty changes nothing.
                if (value == null)
                {
                    value = "";
                }
                if (Description != value)
                {
                    DeviceRow["Description"] = value;
                }
            }
        }

        public bool IsMirrored
        {
            get
            {
                // The stored flag is read from the parameter on first access only. Later reads use
                // the cached field.
                if (!_mirroredInited)
                {
                    _mirrored = GetBoolParam("mirrored", true);
                    _mirroredInited = true;
                }
                return _mirrored;
            }
            set
            {
                // The model, the parameter and the copy step run only on an actual change. Turning
                // mirroring off clones the primary onto the secondary, including its main port, so
                // the secondary starts identical.
                var wasMirrored = IsMirrored;
                if (wasMirrored != value)
                {
                    _mirrored = value;
                    Model.Mirrored = _mirrored;
                    SetParam("mirrored", value);
                    if (!value)
                    {
                        CopyPrimaryIntoSecondary(false);
                    }
                }
                // Runs even when the value did not change. Setting true always forces the
                // project's redundancy selection back to Primary.
                if (value && Project != null)
                {
                    ((ToolboxProject) Project).RedundLevel = RedundancyLevel.Primary;
                }
            }
        }

        public override int? Number
        {
            get { return base.Number; }
            set
            {
                // The base value is stored before renumbering. For example, changing 5 to 7 calls
                // Renumber(5, 7, primaryId) and then Renumber(5, 7, secondaryId), and Renumber
                // skips any id that is 0.
                var oldNumber = base.Number;
                base.Number = value;
                if (oldNumber != value)
                {
                    var proc1Id = GetProcessorId(RedundancyLevel.Primary);
                    Renumber(oldNumber.Value, value.Value, proc1Id);
                    var proc2Id = GetProcessorId(RedundancyLevel.Secondary);
                    Renumber(oldNumber.Value, value.Value, proc2Id);
                }
            }
        }

        public int ProcessorId
        {
            get { return GetProcessorId(RedundLevel); }
        }

        /// <summary>
        /// Dirty if any of the three sources has unsaved changes: the ISaGRAF data, the device row,
        /// or the model.
        /// </summary>
        public bool IsDirty
        {
            get { return IsaGraf.IsDirty || DeviceRow.RowState != DataRowState.Unchanged || _model.IsDirty; }
        }

        /// <summary>
        /// Changing the module type pushes the change to the model through UpdateModel. Setting the
        /// same value does nothing.
        /// </summary>
        protected RTUModuleType ModuleType
        {
            get { return _moduleType; }
            set
            {
                if (_moduleType != value)
                {
                    _moduleType = value;
                    UpdateModel();
                }
            }
        }

        #endregion Accessors

        #region Actions

        /// <summary>
        /// BuiltOk stays false unless every step succeeds: the config files are written, ISaGRAF is
        /// installed, the ISaGRAF build does not fail, and packaging completes without an
        /// exception.
        /// </summary>
        public BuildResult Build(bool isaGrafInstalled)
        {
            var result = new BuildResult();
            result.BuiltOk = false;

            // Writes the text config files for the current processor before ISaGRAF builds. If
            // this fails, or ISaGRAF is not installed, the method returns a result with BuiltOk
            // false.
            var createConfigOk = CreateConfigFiles(ProcessorId);
            if (createConfigOk && isaGrafInstalled)
            {
                var resultStr = "Unable to build the project.";
                var retVal = IsaGraf.Build(false, ProcessorId, ref resultStr, PermissionID.DEVICE_Modify);
                // The failure box is queued with BeginInvoke, so Build returns without waiting for
                // the user.
                if (retVal == ActionResult.Failure)
                {
                    _logger.Error("ISaGRAF build failed. {0}", resultStr);
                    _parentView.Dispatcher.BeginInvoke(() => MessageBox.Show(_parentView, resultStr, "ISaGRAF Build",
                        MessageBoxButtons.OK, MessageBoxIcon.Error));
                }
                else
                {
                    try
                    {
                        // The security-config package path becomes ConfigFilePathOrNull. The
                        // update-file path computed next is only logged.
                        var path = DownloadPackager.MakeConfigTgz(this, ConfigDownloadMode.CpSecurityConfig);
                        _logger.Debug(path);
                        var updatePath =
                            Downloader.GetUpdateFile(IsaGraf.CurrentIsaSystem.DownloadRtuPath, path, 1);
                        _logger.Debug(updatePath);
                        result.BuiltOk = true;
                        result.ConfigFilePathOrNull = path;
                    }
                    catch (Exception ex)
                    {
                        // An exception during packaging is logged at debug level only, and the
                        // result keeps BuiltOk false with no path.
                        _logger.Debug(ex.Message);
                        _logger.Debug(ex.StackTrace);
                    }
                }
            }

            return result;
        }

        public IReentrantScope GetWhitelistScope(params string[] paths)
        {
            // With no paths given, the scope covers the RTU's folder under the project path and
            // its folder under the project's "download" folder. Downloader.MakeRtunetPath is
            // called first.
            if (paths.Length == 0)
            {
                Downloader.MakeRtunetPath(this);
                paths = new[] {Path.Combine(Project.ProjectPath, Name), Path.Combine(Path.Combine(Project.ProjectPath, "download"), Name)};
            }
            return ((IFileSecurityWhitelist) Project).GetWhitelistScope(paths);
        }

        /// <summary>
        /// Returns null when the processor has no CPU Ethernet port, including when processorId is
        /// 0.
        /// </summary>
        public string GetDebugIpAddress(int processorId)
        {
            string ip = null;
            var port = GetDebugEthernetPort(processorId);
            if (port != null)
            {
                ip = port.GetParam("IPAddress", processorId);
            }
            return ip;
        }

        public string GetIpAddressGuidedByConnectionSetupParams()
        {
            var kf = GetKFInitialiser(false);
            return kf.p.IpAddress;
        }

        /// <summary>
        /// The project query runs again only when there is no cache yet or the project's module
        /// edit count has moved since the last query.
        /// </summary>
        public DataTable GetModuleDataTable()
        {
            if (_cachedModuleTable == null || _cachedModuleEditCount != ((ToolboxProject) Project).Modules.EditCount)
            {
                // update cache
                _cachedModuleTable = Project.SelectRTUModules(Id);
                _cachedModuleEditCount = ((ToolboxProject) Project).Modules.EditCount;
            }
            return _cachedModuleTable;
        }

        public int CalcNumProcessors()
        {
            // Only CPU modules are counted, because ModuleType is set to CPU in the constructor.
            // Deleted module rows are left out of the count.
            _numProcessors = GetModuleIdsOfType(ModuleType).Count;
            return _numProcessors;
        }

        public void CopyPrimaryIntoSecondary(bool exceptMainPort)
        {
            // The work runs inside one project update scope. It copies, in order: ISaGRAF files
            // and dictionaries, module parameters, ports and port parameters, protocols, and
            // network rows.
            _logger.Info("Copying primary settings to secondary.");

            using (Project.GetUpdateScope())
            {
                try
                {
                    // If anything in this ISaGRAF part throws, an error box is queued and the
                    // method continues with the port and protocol copy.
                    var prim = IsaGraf.GetIsaSystem(RedundancyLevel.Primary);
                    var second = IsaGraf.GetIsaSystem(RedundancyLevel.Secondary);

                    //copy paradox files (all *.db - database and index files, like *.x??)
                    var priPath = prim.GetFolder(IsaFolder.PdxFiles);
                    var secondProj = second.ISaGRAF_Project;
                    var newSecPath = second.GetFolder(IsaFolder.RtuFiles) + "\\" + secondProj;
                    // Equal paths are only logged. The delete and copy below still run.
                    if (priPath.Equals(newSecPath))
                    {
                        _logger.Error("priPath == newSecPath!  it shouldn't!");
                    }

                    // Deleting first makes the secondary folder an exact copy of the primary, with
                    // no files left over.
                    if (Directory.Exists(newSecPath))
                    {
                        FileUtil.DeleteFolder(newSecPath);
                    }

                    FileUtil.CopyDirectory(priPath, newSecPath);

                    //copy hardware dictionaries
                    var primaryHDs = IsaGraf.FindIsaDataSet(RedundancyLevel.Primary);
                    var secondaryHDs = IsaGraf.FindIsaDataSet(RedundancyLevel.Secondary);
                    secondaryHDs.FillFromDataSet(primaryHDs.DataSet, second);
                    secondaryHDs.ProjectName = second.ISaGRAF_Project;

                    //update ISaGRAF ID field
                    IsaGraf.SetIsaGrafFolderName(secondProj, SecondaryProcId);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Exception while copying primary to secondary.", ex);
                    _parentView.Dispatcher.BeginInvoke(() => MessageBox.Show(string.Format("There was an error while copying primary settings to the secondary CP:\n\n{0}", ex.Message),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error));
                }

                //copy PORT CONFIG / PPANEL
                ((ToolboxProject) Project).Modules.CopyParamsToProcessorId(PrimaryProcId, SecondaryProcId);
                // The secondary module is passed to DuplicatePorts so the duplicated ports can be
                // attached to it.
                var secondaryModule = ((ToolboxProject) Project).Modules.GetModule(SecondaryProcId);

                //if we're copying a module change to the secondary, exceptMainPort = true
                Project.Ports.DuplicatePorts(PrimaryProcId, PrimaryProcId, SecondaryProcId, SecondaryProcId,
                    exceptMainPort, Model, secondaryModule);

                // Both lists also contain ports with RedundancyLevel.None, so such ports can be
                // matched against themselves.
                var primaryPorts = GetPorts(RedundancyLevel.Primary);
                var secondaryPorts = GetPorts(RedundancyLevel.Secondary);

                //Iterate through all secondary ports
                foreach (var port2 in secondaryPorts)
                {
                    // A secondary port receives the primary parameters of the primary port with
                    // the same number, port type and slot.
                    var portType = port2.PortType;

                    // ignore processor port handling for mirror-mode operation. pri & sec have separate ports
                    if (exceptMainPort && portType == RTUPortType.Ethernet && port2.GetModule().IsProcessor())
                    {
                        // With exceptMainPort set, Ethernet ports on processor modules keep their
                        // own settings, because in mirror mode each processor has separate ports.
                        continue;
                    }

                    var portNum = port2.Number;
                    var pSlotNum = port2.GetSlotNumber();

                    Port port1 = null;
                    foreach (var port in primaryPorts)
                    {
                        var slotNum = port.GetSlotNumber();
                        if (port.Number == portNum && port.PortType == portType && slotNum == pSlotNum)
                        {
                            port1 = port;
                            break;
                        }
                    }

                    // A secondary port with no matching primary port is only traced, and its
                    // parameters stay as they were.
                    if (port1 != null)
                    {
                        var params1 = port1.GetParams(PrimaryProcId);
                        port2.SetParams(params1, SecondaryProcId);
                    }
                    else
                    {
                        _logger.Trace("No matching port found for secondary port {0} / {1}.", portNum, portType);
                    }
                }

                //Remove all protocols from the secondary processor
                var rows1 = GetProtocolDataRows(SecondaryProcId);
                // Clears the secondary's protocol rows so the copy below does not add a second set
                // of protocols.
                for (var i = rows1.Length - 1; i >= 0; i--)
                {
                    var protId = (int) rows1[i]["ProtocolID"];
                    rows1[i].Delete();
                    var theString = "ProtocolID = " + protId;
                    var rows2 = Project.Database.TblProtocol.Select(theString);
                    for (var j = rows2.Length - 1; j >= 0; j--)
                    {
                        rows2[j].Delete();
                    }
                }
                //copy protocol table & protocol param table
                var dr = GetProtocolDataRows(PrimaryProcId);
                // Each primary protocol is added again for the secondary processor, and its
                // parameter rows are copied under the new protocol's id.
                foreach (var protRow1 in dr)
                {
                    // If the stored type cannot be read as an int, the protocol is still added, as
                    // UnknownType.
                    var protType = RtuProtocolType.UnknownType;
                    var id = 0;
                    try
                    {
                        id = (int) protRow1["ProtocolType"];
                        protType = (RtuProtocolType) id;
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorException("Exception while copying primary to secondary, unknown protocol.", ex);
                    }

                    var project = (ToolboxProject) Project;
                    var protocol2 = project.Protocols.AddDevice(Id, protType, SecondaryProcId);
                    //copy protocol params
                    var sub = "ID = " + protRow1["ProtocolID"];

                    // Parameter rows are matched by the primary protocol's ProtocolID. Only Name
                    // and Val are copied, and ID points to the new protocol.
                    var protRows = project.Protocols.ParamTable.Select(sub);
                    foreach (var paramRow in protRows)
                    {
                        var prow = project.Protocols.ParamTable.NewRow();
                        prow["ID"] = protocol2.Id;
                        prow["Name"] = paramRow["Name"];
                        prow["Val"] = paramRow["Val"];
                        project.Protocols.ParamTable.Rows.Add(prow);
                    }
                }

                new RouteList((ToolboxProject) Project, this, _logger);

                //remove secondary networks from secondary processor
                var sNetSub = "ProcessorId = " + SecondaryProcId;
                // The secondary's existing network rows are removed so that the rows copied next
                // replace them rather than adding to them.
                var secNetList = Project.Database.TblNetworkList.Select(sNetSub);
                for (var i = secNetList.Length - 1; i >= 0; i--)
                {
                    secNetList[i].Delete();
                }

                //copy primary network to secondary network and change the secondary port
                sNetSub = "ProcessorId = " + PrimaryProcId;
                var priNetList = Project.Database.TblNetworkList.Select(sNetSub);

                // The slot of the first port in each list stands for that side's processor slot.
                // With no ports, 0 is used.
                var primSlot = primaryPorts.Count > 0 ? primaryPorts[0].GetSlotNumber() : 0;
                var secSlot = secondaryPorts.Count > 0 ? secondaryPorts[0].GetSlotNumber() : 0;

                foreach (var net in priNetList)
                {
                    var newNetRow = Project.Database.TblNetworkList.NewRow();
                    // Every column except index 0 is copied, so the new row's first column keeps
                    // the value the table gives it.
                    for (var idx = 1; idx < newNetRow.ItemArray.Length; idx++)
                    {
                        newNetRow[idx] = net[idx];
                    }

                    // Port values have the form "slot:port" with a 1-based slot. For example, with
                    // primSlot 0 and secSlot 1, "1:3" gives pSlotNum 0, which matches, so the
                    // value is rewritten to "2:3".
                    var portString = (string) newNetRow["Port"];
                    var portParts = portString.Split(':');
                    var portSlot = portParts[0];
                    var portNum = portParts[1];
                    // A Port value without a colon or with a non-numeric slot throws here. That
                    // exception is not caught in this part of the method.
                    var pSlotNum = int.Parse(portSlot) - 1;
                    if (pSlotNum == primSlot)
                    {
                        //change the slot num to get the secondary
                        portString = string.Format("{0}:{1}", secSlot + 1, portNum);
                        newNetRow["Port"] = portString;
                    }
                    // Every copied row belongs to the secondary processor, whether or not its port
                    // slot was rewritten.
                    newNetRow["ProcessorID"] = SecondaryProcId;
                    Project.Database.TblNetworkList.Rows.Add(newNetRow);
                }
            }
        }

        /// <summary>
        ///     Creates the configuration files for the RTU.
        /// </summary>
        /// <param name="processorId"> </param>
        /// <returns>True on success</returns>
        public bool CreateConfigFiles(int processorId)
        {
            // The lambda's result is returned through this captured flag. Invoke runs the lambda
            // synchronously, so the flag is set before the return.
            var ok = false;
            _commandDispatcher.Invoke(new Action(() =>
                {
                    // Inside the invoked delegate, the dispatcher must report that no further
                    // marshalling is needed. Otherwise the method throws instead of writing files
                    // from the wrong thread.
                    if (_commandDispatcher.InvokeRequired)
                    {
                        throw new RtuAdminException("RTU invoke required");
                    }
                    ToolboxApplication.RootForm.SetStatusText("Creating configuration files");
                    using (var whitelistScope = GetWhitelistScope())
                    using (Project.GetUpdateScope())
                    {
                        // The whitelist is entered before any file is written, and both scopes end
                        // only after the last file.
                        whitelistScope.Enter();

                        // This first part writes configuration files from the database.
                        // We do this by calling WriteConfigFile & RouteList.WriteConfigFile
                        var errMessage = WriteConfigFile(processorId);
                        // Each file stops the sequence on its first error. A later file is not
                        // written when an earlier one fails, and the error box is queued rather
                        // than awaited.
                        if (errMessage != null)
                        {
                            _parentView.Dispatcher.BeginInvoke(() => MessageBox.Show(_parentView, @"Error while creating ""rtu.txt"":" + "\n" + errMessage,
                                ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Error));
                            ok = false;
                            return;
                        }

                        // termservroute.txt is written between rtu.txt and routes.txt. Any
                        // exception it throws is not caught here and leaves the invoked delegate.
                        CreatePortRoutesFile();

                        // routes.txt is produced by a RouteList built for this RTU, for the same
                        // processor id as rtu.txt.
                        var routes = new RouteList((ToolboxProject) Project, this, _logger);
                        errMessage = routes.WriteConfigFile(processorId);
                        if (errMessage != null)
                        {
                            _parentView.Dispatcher.BeginInvoke(() => MessageBox.Show(_parentView, @"Error while creating ""routes.txt"":" + "\n" + errMessage,
                                ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Error));
                            ok = false;
                            return;
                        }

                        errMessage = WriteProtocolsConfigFile(processorId);
                        if (errMessage != null)
                        {
                            _parentView.Dispatcher.BeginInvoke(() => MessageBox.Show(_parentView, @"Error while creating ""protocols.txt"":" + "\n" + errMessage,
                                ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Error));
                            ok = false;
                            return;
                        }

                        // Reached only after all four files were written.
                        ok = true;
                    }
                }), new object[0]);

            return ok;
        }

        public string CreateInfoText()
        {
            using (Project.GetUpdateScope())
            {
                var infoTXT = new StringBuilder();
                infoTXT.AppendLine("# info.txt");
                infoTXT.AppendLine("# ------------");
                infoTXT.AppendLine();
                infoTXT.AppendLine("RtuName=" + Name);
                infoTXT.AppendLine("RtuNumber=" + Number);
                infoTXT.AppendLine("RtuIpAddress=" + GetDebugIpAddress(ProcessorId));
                infoTXT.AppendLine();

                var currentTime = DateTime.Now;
                var o = new object[] {currentTime.Day, currentTime.Month, currentTime.Year, currentTime.Hour, currentTime.Minute, currentTime.Second};
                // The date is written day first with zero padding. For example, 7 March 2024 at
                // 09:05:03 becomes "07-03-2024 09:05:03".
                var timeDateString = string.Format("{0:00}-{1:00}-{2:0000} {3:00}:{4:00}:{5:00}", o);
                infoTXT.AppendLine("Date=" + timeDateString);

                //Get seconds since 2010
                var utc2010Time = new DateTime(2010, 1, 1, 0, 0, 0);
                // Both values are local-clock DateTime values. For example, a current time of 2
                // Jan 2010 00:00:30 gives 86430 seconds.
                var diffDateTime = currentTime.Subtract(utc2010Time);
                infoTXT.AppendLine("SecondsSince2010=" + (int) diffDateTime.TotalSeconds);
                infoTXT.AppendLine();

                infoTXT.AppendLine("ComputerName=" + Environment.MachineName);
                infoTXT.AppendLine("UserName=" + Environment.UserName);
                infoTXT.AppendLine();

                infoTXT.AppendLine("ProgramName=" + ToolboxApplication.PROGRAMNAMEVERSION);
                var iVerInfo = IsaGrafPropi.DpmVersionInfo;
                if (iVerInfo != null)
                {
                    // Only the minor, build and private parts of the DPM file version are written.
                    // The line is omitted when no version information is available.
                    var iVer = iVerInfo.FileMinorPart + "." + iVerInfo.FileBuildPart + "." + iVerInfo.FilePrivatePart;
                    infoTXT.AppendLine("IsaGrafVersion=" + iVer);
                }

                return infoTXT.ToString();
            }
        }

        /// <summary>
        ///     Gets a set of files with names and their content that contain the configuration for an RTU needed for validation.
        ///     These are: IsaGraf.dsp, isacfg.txt and all .lst files except for hdcomp.lst as these files contain the piece of
        ///     code
        ///     for each IO.
        /// </summary>
        /// <param name="files">
        ///     Dictionary with the file name as the key and the contents of the file as the value. On success,
        ///     the files will be added to the dictionary, otherwise this parameter will be undefined, as it's possible some
        ///     files
        ///     have been added to it. The use of this parameter is to avoid Colletion-Modified-exceptions if the method
        ///     returns
        ///     data.
        /// </param>
        /// <param name="configVersion">The configuration version of the file to create.</param>
        /// <returns>True on success</returns>
        public bool GetISaGRAFConfigFiles(Dictionary<string, string> files, int configVersion)
        {
            // Files are read from the RTU's folder under the project path. See the parameter notes
            // above for how the dictionary is filled.
            return DownloadPackager.GetISaGRAFConfigFiles(Project.ProjectPath, Name, files, configVersion);
        }

        /// <summary>
        ///     Gets a set of files with names and their content that contain the RTU configuration for an RTU needed for
        ///     validation.
        ///     These are: rtu.txt
        /// </summary>
        /// <param name="files">
        ///     Dictionary with the file name as the key and the contents of the file as the value. On success,
        ///     the files will be added to the dictionary, otherwise this parameter will be undefined, as it's possible some
        ///     files
        ///     have been added to it. The use of this parameter is to avoid Colletion-Modified-exceptions if the method
        ///     returns
        ///     data.
        /// </param>
        /// <returns>True on success</returns>
        public bool GetRTUConfigFiles(Dictionary<string, string> files)
        {
            return DownloadPackager.GetRTUConfigFiles(Project.ProjectPath, Name, files);
        }

        public bool OpenNewProperties(IAccessControl accessController)
        {
            // Program versions starting with "3.0." skip the type dialog and report success.
            if (ToolboxApplication.PROGRAMVERSION.StartsWith("3.0."))
            {
                return true;
            }
            return PromptUserToSelectRtuType(accessController);
        }

        public void OpenProperties(IAccessControl accessController)
        {
            // Open module status dialogs are closed before the configuration dialog is shown.
            ModuleStatusManager.CloseModuleStatusDialogs();

            // There's a race-condition here. if the dictionary is being loaded, don't show config-dialog
            using (var waitingLogger = new WaitingLogger(TimeSpan.FromSeconds(5), "ISaGRAF data set to load", _logger))
            {
                // Polls every 500 ms while the dictionary loads. The waiting logger reports the
                // wait once it passes five seconds.
                while (CurrentIsaDataSet.LoadState == LoadState.Loading)
                {
                    Thread.Sleep(500);
                    waitingLogger.Tick();
                }
            }

            // The dialog opens only for a fully loaded dictionary. A failed or merely queued load
            // returns without showing anything.
            if (CurrentIsaDataSet.LoadState != LoadState.Loaded) // hardware-dictionary load failed
                return;

            _configDialog = new RtuConfigDialog(this, (ToolboxProject) Project, false,
                _portConfigDialogFactory, _contextService, LegacyInterop, _subscriptionService, _modules, accessController, _rtuLoader, _parentView, _navigationController, _logger);
            // ShowDialog is modal, so _configDialog is non-null only while the dialog is open.
            _configDialog.ShowDialog();
            _configDialog = null;
            // Update RTU node tooltip (because the form could change name and description)
            var rtuNode = ToolboxApplication.RootForm.Presenter.ProjectTreeView.GetRtuNode(this);
            if (rtuNode != null)
            {
                rtuNode.UpdateToolTip();
            }
        }

        public void OpenStatus()
        {
            var init = GetKFInitialiser(false);
            _showStatusCommand.Execute(init.p);
        }

        /// <summary>
        ///     Deletes the module with the given module id and slot number.
        /// </summary>
        /// <param name="moduleId">Module slotId</param>
        /// <param name="slotId">Slot number</param>
        public void RemoveModule(int moduleId, int slotId)
        {
            // Without modify permission, the module stays in place and nothing else happens.
            if (!UserHasPermission(PermissionID.DEVICE_Modify))
            {
                return;
            }

            // Status dialogs are closed first. The module is then removed from the ISaGRAF system
            // collection, and the network routes on its slot are removed.
            ModuleStatusManager.CloseModuleStatusDialogs();
            // remove from hardware dictionary
            IsaGraf.IsaSysCollection.Remove(moduleId);

            // remove any port routes from this slot
            RemoveRoutesFromSlot(slotId);
        }

        public void Save()
        {
            // Either permission is enough, because UserHasPermission passes both to one check.
            if (!UserHasPermission(PermissionID.DEVICE_Modify, PermissionID.DEVICE_Create))
            {
                return;
            }

            // Locks on this instance so that two Save calls on the same RTU do not overlap.
            lock (this)
            {
                // A deleted RTU is not saved. Its ISaGRAF data has already been removed by Delete.
                if (!Deleted)
                {
                    IsaGraf.Save(); // save the hardware dictionary
                }
            }
        }

        /// <summary>
        /// The LIKE filter matches this RTU's Ports that start with oldSlotId followed by ':'. For
        /// example, slot 1 matches "1:2" but not "11:2". Only the slot part is replaced.
        /// </summary>
        public void UpdateRoutesFromSlot(int oldSlotId, int newSlotId)
        {
            // Equal slots are a no-op. For example, moving slot 1 to slot 3 rewrites "1:2" as
            // "3:2".
            if (oldSlotId != newSlotId)
            {
                //update routes
                new RouteList((ToolboxProject) Project, this, _logger);

                var sub = "RTUID = " + Id + " AND Port like '" + oldSlotId + ":%'";
                var rows = Project.Database.TblNetworkList.Select(sub);
                for (var i = rows.Length - 1; i >= 0; i--)
                {
                    var portString = (string) rows[i]["Port"];
                    // Everything after the first colon is kept as the port part.
                    var portParts = portString.Substring(portString.IndexOf(":") + 1);
                    rows[i]["Port"] = newSlotId + ":" + portParts;
                }
            }
        }

        /// <summary>
        /// Does nothing until a model has been assigned, which is the case during construction.
        /// </summary>
        public override void UpdateModel()
        {
            if (Model != null)
            {
                Model.UpdateFrom(this);
            }
        }

        /// <summary>
        /// The hash uses only Id, matching Equals, which compares only the Id or PersistenceId.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// An RTU equals an IRtuModel with the same PersistenceId, or any IRtu with the same Id.
        /// Other objects fall back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IRtuModel)
            {
                return ((IRtuModel) obj).PersistenceId == Id;
            }

            if (obj is IRtu)
            {
                return ((IRtu) obj).Id == Id;
            }

            return base.Equals(obj);
        }

        #endregion Actions

        #region Support methods

        /// <summary>
        ///     Add the passed protocol to the RTU.
        /// </summary>
        /// <param name="rtuProtocolType"></param>
        /// <param name="processorId"></param>
        public void AddProtocol(RtuProtocolType rtuProtocolType, int processorId)
        {
            // check the protocol doesn't exist
            var protocol = GetProtocol(rtuProtocolType, processorId);

            // if it doesn't add it 
            if (protocol == null)
            {
                ((ToolboxProject) Project).Protocols.AddDevice(Id, rtuProtocolType, processorId);
            }
        }

        /// <summary>
        /// Keeps letters, digits and spaces only. For example, "RTU-1_a" becomes "RTU1a" and "--"
        /// becomes null.
        /// </summary>
        public static string FixName(string name)
        {
            // make a name safe
            if (name == null)
            {
                return null;
            }

            var sb = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (char.IsLetterOrDigit(c) || c == ' ')
                {
                    sb.Append(c);
                }
            }
            // A name with no usable characters gives null, the same result as a null input.
            if (sb.Length == 0)
            {
                return null;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Processor id 0 gives null without searching.
        /// </summary>
        public virtual Port GetDebugEthernetPort(int processorId)
        {
            if (processorId == 0)
            {
                return null;
            }
            // The first CPU Ethernet port whose ParentId equals the processor id is returned.
            var ports = GetPortsOfType(RTUModuleType.CPU, RTUPortType.Ethernet);
            foreach (var port in ports)
            {
                if (port.ParentId == processorId)
                {
                    return port;
                }
            }

            return null;
        }

        public KfInitialiser GetKFInitialiser(bool connect = true)
        {
            // Connection settings come from the project's connection setup for the current
            // processor. With connect false, no connection is opened.
            var comms = ConnectionSetupParams.InitKFProtocol((ToolboxProject) Project, this, ProcessorId, _logger, connect);
            return comms;
        }

        public KfInitialiser GetKingfisherInitialiser(string ipAddress, string userName, string password, int retries, int timeout)
        {
            // Starts from an unconnected initialiser so that the address, retries and timeout are
            // replaced before Connect runs.
            var comms = GetKFInitialiser(false);
            comms.p.IpAddress = ipAddress;
            comms.p.Retries = retries;
            comms.p.Timeout = timeout;
            comms.Connect();
            return comms;
        }

        /// <summary>
        /// The single-argument overload looks up card 0 in the slot.
        /// </summary>
        public Module GetModule(int slot)
        {
            return ((ToolboxProject) Project).Modules.FindModule(Id, slot, 0);
        }

        public Module GetModule(int slot, int card)
        {
            var mod = ((ToolboxProject) Project).Modules.FindModule(Id, slot, card);
            return mod;
        }

        /// <summary>
        /// Ids come from the cached module table, in row order.
        /// </summary>
        public IEnumerable<int> GetModuleIds()
        {
            var table = GetModuleDataTable();
            var modIds = new List<int>();
            foreach (DataRow row in table.Rows)
            {
                var id = (int) row["ComponentID"];
                modIds.Add(id);
            }
            return modIds;
        }

        public ICollection<int> GetModuleIdsOfType(RTUModuleType moduleType)
        {
            var table = GetModuleDataTable();
            var modIds = new List<int>();
            foreach (DataRow row in table.Rows)
            {
                // Deleted rows are skipped before any column is read.
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                var typ = (int) row["ComponentType"];
                if (typ == (int) moduleType)
                {
                    var id = (int) row["ComponentID"];
                    modIds.Add(id);
                }
            }
            return modIds;
        }

        /// <summary>
        /// Ids that the project's module collection does not resolve are left out of the result.
        /// </summary>
        public IEnumerable<Module> GetModules()
        {
            var modIds = GetModuleIds();
            var mods = new List<Module>();
            foreach (var modId in modIds)
            {
                var mod = ((ToolboxProject) Project).Modules.GetModule(modId);
                if (mod != null)
                {
                    mods.Add(mod);
                }
            }
            return mods;
        }

        public List<Port> GetPorts(RedundancyLevel redundLevel)
        {
            var ports = new List<Port>();
            var portIds = GetPortIds();
            foreach (var id in portIds)
            {
                var port = Project.Ports.GetPort(id, null, Model);
                // Ports with RedundancyLevel.None belong to both sides and are always included.
                if (port.RedundLevel == redundLevel || port.RedundLevel == RedundancyLevel.None)
                {
                    ports.Add((Port) port);
                }
            }

            return ports;
        }

        /// <summary>
        ///     Get the processor id for the specified redundancy.
        /// </summary>
        /// <param name="redund"></param>
        /// <returns>-1 if not found</returns>
        public int GetProcessorId(RedundancyLevel redund)
        {
            // The mapping from redundancy side to processor id is held by the model.
            return Model.GetProcessorId(redund);
        }

        public Protocol GetProtocol(RtuProtocolType wantedProtocol, int processorId)
        {
            var rows = GetProtocolDataRows(processorId);
            foreach (var row in rows)
            {
                var protocolId = (int) row["ProtocolID"];
                // Builds a Protocol wrapper for each row and returns the first whose type matches.
                // Returns null when none matches.
                var protocol = new Protocol((ToolboxProject) Project, row, _logger, LegacyInterop.Protocols.GetById(protocolId));
                if (protocol.Type == wantedProtocol)
                {
                    return protocol;
                }
            }

            return null;
        }

        public bool IsFull()
        {
            if (Project != null)
            {
                // CP30 is full at exactly MAXNAMELEN (64) module rows and G30SA at exactly 4. Any
                // other type always counts as full, and an RTU without a project never does.
                switch (RtuType)
                {
                    case RtuTypes.CP30:
                    {
                        if (GetModuleDataTable().Rows.Count != MAXNAMELEN)
                        {
                            return false;
                        }
                        return true;
                    }
                    case RtuTypes.G30SA:
                    {
                        if (GetModuleDataTable().Rows.Count != 4)
                        {
                            return false;
                        }
                        return true;
                    }
                    default:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Remove the passed protocol from the RTU.
        /// </summary>
        /// <param name="rtuProtocolType"></param>
        /// <param name="processorId"></param>
        public void RemoveProtocol(RtuProtocolType rtuProtocolType, int processorId)
        {
            // check the protocol exists
            var protocol = GetProtocol(rtuProtocolType, processorId);

            // if it does, delete it
            if (protocol != null && protocol.DeviceRow != null)
            {
                // Only the protocol row is marked deleted. Its parameter rows stay in the
                // parameter table.
                protocol.DeviceRow.Delete();
            }
        }

        /// <summary>
        /// Written for logging. Note that no space precedes "ProcId=".
        /// </summary>
        public string ToString()
        {
            var s = Name
                    + " ID=" + Id
                    + " Project=" + Project
                    + " PrimId=" + PrimaryProcId
                    + " SecId=" + SecondaryProcId
                    + "ProcId=" + ProcessorId;
            return s;
        }

        /// <summary>
        /// Uses the RTU's name as the project name in the current ISaGRAF data set.
        /// </summary>
        public void SetIsaGrafProjectName()
        {
            IsaGraf.CurrentIsaDataSet.SetISaGRAFProjectName(Name);
        }

        /// <summary>
        ///     Tests if specified IP address is used anywhere in the RTU. Searches all modules/ports of all types.
        /// </summary>
        /// <param name="ipAddress">IP address to search for.</param>
        /// <returns>true if RTU contains address, otherwise false</returns>
        public bool UsesIpAddress(IpAddress ipAddress)
        {
            // The explicit conversion turns the address into text for comparison with port
            // parameters.
            var soughtAddress = (string) ipAddress;

            // Module types are checked in the order CPU, XIO, MXIO, PPANEL. The search stops at
            // the first match.
            if (UsesIpAddress(RTUModuleType.CPU, soughtAddress))
            {
                return true;
            }

            if (UsesIpAddress(RTUModuleType.XIO, soughtAddress))
            {
                return true;
            }

            if (UsesIpAddress(RTUModuleType.MXIO, soughtAddress))
            {
                return true;
            }

            if (UsesIpAddress(RTUModuleType.PPANEL, soughtAddress))
            {
                return true;
            }
            return false;
        }

        public void RemoveFromQueue()
        {
            IsaGraf.RemoveFromQueue();
        }

        public void Selected()
        {
            IsaGraf.Selected();
        }

        public void AddToLoadQueue(ICompletedListener<IIsaGrafDataSet> listener)
        {
            // The state is set to Queued before the request is queued, so readers never see the
            // old state while the load is pending.
            LoadState = LoadState.Queued;
            IsaGraf.AddToLoadQueue(listener);
        }

        public ICommandDispatcher Dispatcher
        {
            get { return Project.Dispatcher; }
        }

        /// <summary>
        /// Runs the action through the project's command queue at the given priority.
        /// </summary>
        public IQueuedOperation Invoke(Action action, CommandQueuePriority priority = CommandQueuePriority.Normal)
        {
            return Project.Dispatcher.Invoke(action, priority);
        }

        #endregion Support methods

        private bool PromptUserToSelectRtuType(IAccessControl accessController)
        {
            var ok = false;
            // Runs on the owning window's dispatcher and waits, so ok is set before it is
            // returned.
            _parentView.Dispatcher.Invoke(new Action(() =>
                {
                    _configDialog = new RtuConfigDialog(this, (ToolboxProject) Project, true,
                        _portConfigDialogFactory,
                        _contextService, LegacyInterop,
                        _subscriptionService, _modules, accessController, _rtuLoader, _parentView, _navigationController, _logger);
                    // Only an OK result counts as success. Cancelling or closing the dialog
                    // returns false.
                    ok = _configDialog.ShowDialog() == DialogResult.OK;
                    _configDialog = null;
                    // Update RTU node tooltip (because the form could change name and description)
                    var rtuNode = ToolboxApplication.RootForm.Presenter.ProjectTreeView.GetRtuNode(this);
                    if (rtuNode != null)
                    {
                        rtuNode.UpdateToolTip();
                    }
                }));

            return ok;
        }

        /// <summary>
        /// Load-state changes are passed straight on to the project's listener.
        /// </summary>
        void IChangeListener<LoadState>.OnChange(LoadState state)
        {
            ((IListener<LoadState>) Project).OnChange(state);
        }

        private void ProcessorIdRepair()
        {
            // We add this method for 3.15.2 where we are adding a ProcessorId indicator to the database.  We found we needed
            // to add this for a couple of RTU's
            CalcNumProcessors();

            // The processor ids are read once, after CalcNumProcessors has updated the processor
            // count.
            var primaryProcessorId = PrimaryProcId;
            var secondaryProcessorId = SecondaryProcId;

            //get all the protocol entries for this RTU based on the RtuId
            //Get all the modules for this RTU
            //get all the ports for this RTU.  Change the processor Id for all the CPU ports only - other port Id's will
            // already be correct.
            //Set the value to the primary processor ID if the primary processor ID is not 0.  Otherwise set it to zero
            var sub = "RTUID = " + Id + " AND ProcessorId = 0";

            // Protocol and network rows of this RTU with ProcessorId 0 are moved to the primary
            // processor.
            var rows = Project.Database.TblProtocol.Select(sub);
            foreach (var row in rows)
            {
                row["ProcessorId"] = primaryProcessorId;
            }

            rows = Project.Database.TblNetworkList.Select(sub);
            foreach (var row in rows)
            {
                row["ProcessorId"] = primaryProcessorId;
            }

            // The port table is queried without an RTU filter, so this RTU's port ids restrict the
            // update to its own ports.
            var portIds = GetPortIds();
            sub = "ProcessorId = 0";
            rows = Project.Database.TblPort.Select(sub);
            foreach (var row in rows
                ) //here we should get all the processor ports with a processorId of zero and set the value to the correct processor Id
            {
                var portId = (int) row["PortID"];
                if (portIds.Contains(portId))
                {
                    var module = ((ToolboxProject) Project).Modules.GetModule((int) row["ComponentID"]);
                    // Only ports on processor modules are given the primary id. Other ports keep
                    // their stored processor id.
                    if (module.IsProcessor())
                    {
                        row["ProcessorId"] = primaryProcessorId;
                    }
                }
            }

            var modules = GetModules();
            // Module parameters are repaired only when a non-zero primary processor id exists.
            if (primaryProcessorId != 0)
            {
                foreach (var mod in modules)
                {
                    mod.RepairParams(primaryProcessorId, secondaryProcessorId);
                }
            }
        }

        /// <summary>
        ///     Create the protocols.txt config file
        /// </summary>
        /// <param name="processorId">Processor</param>
        /// <returns>Error string else null</returns>
        private string WriteProtocolsConfigFile(int processorId)
        {
            // protocols.txt goes into the same RTU download folder as rtu.txt, and its header has
            // the same shape.
            var rtuPath = Downloader.MakeRtunetPath(this);

            try
            {
                var sb = new StringBuilder();
                sb.Append("#protocols.txt\n");
                var info = "#Created: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                sb.Append(info + "\n");
                info = "#RTU Name: " + Name;
                sb.Append(info + "\n");
                sb.Append("\n");

                // The body is the protocol text for this RTU and processor, taken from the
                // project's protocol collection.
                sb.Append(((ToolboxProject) Project).Protocols.MakeProtocolsConfigText(this, processorId));

                //filename
                rtuPath += "\\protocols.txt";
                var fileText = sb.ToString();
                // Any exception is logged and its message returned, which CreateConfigFiles shows
                // to the user.
                File.WriteAllText(rtuPath, fileText);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while writing configuration file.", ex);
                return ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Removes the RTU from the project: its ISaGRAF data sets, protocols, backplanes with their
        /// slots, modules and ports, its settings and its row.
        /// </summary>
        public void Delete()
        {
            // Calling Delete again on an already deleted RTU does nothing.
            if (Deleted)
            {
                return;
            }
            // Deletes the ISaGRAF data first. Then protocol rows are deleted with their parameter
            // rows, each parameter row before the row it belongs to.
            IsaGraf.Delete();
            foreach (var row in Project.Database.TblProtocol.Select(string.Format("RTUID = {0}", Id)))
            {
                foreach (var param in Project.Database.TblProtocolParam.Select(string.Format("ID = {0}", (int) row["ProtocolID"])))
                {
                    param.Delete();
                }
                row.Delete();
            }
            // Backplanes are removed before the RTU's own parameter rows and device row.
            DeleteBackplanes();
            foreach (var row in ParamTable.Select(string.Format("ID = {0}", Id)))
            {
                row.Delete();
            }
            // The device row goes last among the table rows. The model is then deleted if one
            // exists.
            DeviceRow.Delete();
            Model?.Delete();
        }

        /// <summary>
        /// Deletes top-down, each level clearing its children before the row itself: backplane,
        /// slots, components, ports, then port parameters.
        /// </summary>
        private void DeleteBackplanes()
        {
            var rows = Project.Database.TblBp.Select(string.Format("RTUID = {0}", Id));
            foreach (var row in rows)
            {
                DeleteSlots((int) row["BPID"]);
                row.Delete();
            }
        }

        private void DeleteSlots(int backplaneId)
        {
            var rows = Project.Database.TblSlot.Select(string.Format("BPID = {0}", backplaneId));
            foreach (var row in rows)
            {
                DeleteComponents((int) row["SlotID"]);
                row.Delete();
            }
        }

        private void DeleteComponents(int slotId)
        {
            var rows = Project.Database.TblComponent.Select(string.Format("SlotID = {0}", slotId));
            foreach (var row in rows)
            {
                DeletePorts((int) row["ComponentID"]);
                row.Delete();
            }
        }

        private void DeletePorts(int componentId)
        {
            var rows = Project.Database.TblPort.Select(string.Format("ComponentID = {0}", componentId));
            foreach (var row in rows)
            {
                DeletePortParams((int) row["PortID"]);
                row.Delete();
            }
        }

        private void DeletePortParams(int portId)
        {
            var rows = Project.Database.TblPortParam.Select(string.Format("ID = {0}", portId));
            foreach (var row in rows)
            {
                row.Delete();
            }
        }

        /// <summary>
        /// The result comes from the project's authentication service. Callers return early when it
        /// is false.
        /// </summary>
        private bool UserHasPermission(params PermissionID[] soughtPermissions)
        {
            return Project.Authentication.NotifyIfUserMayPerformOperation(soughtPermissions);
        }

        private string WriteConfigFile(int processorId)
        {
            string cfgPath = null;
            try
            {
                cfgPath = Downloader.MakeRtunetPath(this);
                // The text is built before the path gets its file name. A failure while building
                // is caught and reported the same way as a write failure.
                var diskText = MakeRtuConfigText(processorId);
                //filename
                cfgPath += "\\rtu.txt";
                File.WriteAllText(cfgPath, diskText);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while writing configuration file.", ex);
                return ex.Message;
            }
            return null;
        }

        private void CreatePortRoutesFile()
        {
            // File.CreateText replaces any existing termservroute.txt. The stream is disposed, and
            // so flushed, when the using block ends.
            var path = Path.Combine(Downloader.MakeRtunetPath(this), "termservroute.txt");
            using (var fileStream = File.CreateText(path))
            {
                // instantiating here, to keep dependencies in one place
                var routesCompiler = new PortRoutesCompiler(Model, new Clock(), new ApplicationRevisionInfo());
                routesCompiler.Build(fileStream);
            }
        }

        /// <summary>
        /// Collects the port ids of every module on the RTU, module by module.
        /// </summary>
        private ICollection<int> GetPortIds()
        {
            var portIds = new List<int>();
            var modIds = GetModuleIds();
            foreach (var modId in modIds)
            {
                var ids = Project.Ports.GetChildIds("ComponentID", "PortID", modId);
                portIds.AddRange(ids);
            }
            return portIds;
        }

        /// <summary>
        /// The same as GetPortIds, but limited to modules of one type.
        /// </summary>
        private IEnumerable<int> GetPortIdsForModuleType(RTUModuleType moduleType)
        {
            var portIds = new List<int>();
            var modIds = GetModuleIdsOfType(moduleType);
            foreach (var modId in modIds)
            {
                var ids = Project.Ports.GetChildIds("ComponentID", "PortID", modId);
                portIds.AddRange(ids);
            }
            return portIds;
        }

        /// <summary>
        /// A processor id of 0 matches only rows that have not yet been moved by ProcessorIdRepair.
        /// </summary>
        private DataRow[] GetProtocolDataRows(int processorId)
        {
            var sub = "RTUID = " + Id + " AND ProcessorId = " + processorId;
            var rows = Project.Database.TblProtocol.Select(sub);
            return rows;
        }

        private string MakeRtuConfigText(int processorId)
        {
            var sb = new StringBuilder();

            // Returns null when the processor has no data set, in which case the trigcycles lines
            // are left out.
            var iGrafSys = IsaGraf.FindIsaDataSet(processorId);

            //some basic rtu info
            sb.Append("#rtu.txt\n");
            var info = "#Created: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            sb.Append(info + "\n");
            info = "#RTU Name: " + Name;
            sb.Append(info + "\n");
            sb.Append("\n");
            info = "rtu = " + Number; //rtu 0 means rtu not assigned - no number.  address 0 means the debug module.
            sb.Append(info + "\n");
            // The system id is written in uppercase hexadecimal. For example, 255 gives "system =
            // 0xFF".
            info = "system = 0x" + SysID.ToString("X");
            sb.Append(info + "\n");
            // Any type other than CP30 is written as G30SA.
            sb.Append("type = " + (RtuType == RtuTypes.CP30 ? "CP30" : "G30SA") + "\n");
            info = "name = " + Name;
            sb.Append(info + "\n");
            info = "description = " + Description;
            sb.Append(info + "\n");
            // The redundancy level is written as its integer value, and simplex or mirrored RTUs
            // always write Primary.
            info = "redundlevel = " + (int) RedundLevel;
            sb.Append(info + "\n");

            // cytiming is written only when trigger cycles are on.
            if (iGrafSys != null)
            {
                var trigCycles = iGrafSys.TrigCycles ? 1 : 0;
                info = "trigcycles = " + trigCycles;
                sb.Append(info + "\n");
                if (trigCycles == 1)
                {
                    info = "cytiming = " + iGrafSys.CycleTiming;
                    sb.Append(info + "\n");
                }
            }

            info = "eventsMaximum = " + EventsMaximum;
            sb.Append(info + "\n");

            // Coordinates are written with five decimal places, such as "longitude = 153.02500".
            info = "longitude = " + String.Format("{0:0.00000}", Longitude);
            sb.Append(info + "\n");
            info = "latitude = " + String.Format("{0:0.00000}", Latitude);
            sb.Append(info + "\n");

            // Time zone lines are added by TimeZoneConfigBrain, which is given this RTU's stored
            // time zone settings.
            var timeZoneConfig = new TimeZoneConfigBrain(this);
            timeZoneConfig.AppendRtuTxtInfoTo(sb);

            //RTU protocol info
            var sub = "RTUID = " + Id + " AND ProcessorId = " + processorId;
            // Protocol types are read from this RTU's rows for the given processor.
            var rows = Project.Database.TblProtocol.Select(sub);
            var prots = "";
            foreach (var row in rows)
            {
                prots += row["ProtocolType"] + ",";
            }

            // The trailing comma is trimmed. For example, types 3 and 7 give "protocols = 3,7",
            // and no protocols give "protocols = ".
            sb.Append("protocols = " + prots.TrimEnd(',') + "\n");

            // clearEvents is written for redundant RTUs only.
            if (HasRedundancy)
            {
                sb.Append("clearEvents = " + (ClearEvents ? "1" : "0") + "\n");
            }

            sb.Append("\n");

            //Shared Port Configuration -- RTU page - TCP/IP Address 
            if (HasRedundancy && EnableSharedAddress)
            {
                // Slot 0, port 0 is used for the shared address, the same slot that SharedPortData
                // uses.
                sb.Append("port[0:0].type = eth" + "\n");
                sb.Append("port[0:0].address = " + SharedIpAddress + "\n");
                sb.Append("port[0:0].netmask = " + SharedNetmask + "\n\n");
            }

            //Port configuration - RTU page -- addresses, etc.
            var ports = GetPorts(RedundLevel); //Gets ports for the current redundancy setting.
            // Uses the ports of the current redundancy side, plus ports with no redundancy level.
            // Each port's text is followed by a blank line.
            foreach (var port1 in ports)
            {
                var str = port1.MakeConfigText();
                sb.Append(str);
                sb.Append("\n");
            }

            //modules
            sb.Append(((ToolboxProject) Project).Modules.MakeModulesConfigText(this, processorId));

            //Phone Numbers  - RTU page
            var pHones = Phones.GetConfigText();
            // Phone and I/O symbol blocks are written only when they are non-empty.
            if ((pHones != null) && (pHones.Length > 0))
            {
                sb.Append(pHones);
                sb.Append("\n");
            }

            // I/O symbols are generated for the same processor as the rest of the file.
            var ioSymbols = ToolboxIoSymbols.MakeConfigText(this, processorId);
            if ((ioSymbols != null) && (ioSymbols.Length > 0))
            {
                sb.Append(ioSymbols);
                sb.Append("\n");
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Removes any routes that have slotId as the slot number
        /// </summary>
        /// <param name="slotId">Slot</param>
        private void RemoveRoutesFromSlot(int slotId)
        {
            new RouteList((ToolboxProject) Project, this, _logger);

            // The same prefix match as in UpdateRoutesFromSlot, so slot 1 does not delete routes
            // on slot 11.
            var sub = "RTUID = " + Id + " AND Port like '" + slotId + ":%'";
            // This uses the same "slot:" prefix match as UpdateRoutesFromSlot.
            var rows = Project.Database.TblNetworkList.Select(sub);
            // Deleting marks each row, while the selected array stays as it was, so every selected
            // row is visited.
            for (var i = rows.Length - 1; i >= 0; i--)
            {
                rows[i].Delete();
            }
        }

        /// <summary>
        ///     Update module table and module params when RTU address is changed
        /// </summary>
        /// <param name="oldNum"></param>
        /// <param name="newNum"></param>
        /// <param name="processorId"></param>
        private void Renumber(int oldNum, int newNum, int processorId)
        {
            // A processor id of 0 means no processor, so nothing is readdressed.
            if (processorId == 0)
            {
                return;
            }
            // The old and new RTU numbers are passed on to readdress the Kingfisher entries of
            // that processor's ISaGRAF data.
            IsaGraf.MultiSym.ReAddressKingfisher(oldNum, newNum, processorId);
        }

        /// <summary>
        ///     Tests if specified IP address is used by any module/port of the given type.
        /// </summary>
        /// <param name="moduleType">Type of modules/ports to search for specified address.</param>
        /// <param name="soughtAddress">IP address to search for.</param>
        /// <returns>true if RTU contains address with specified type, otherwise false</returns>
        private bool UsesIpAddress(RTUModuleType moduleType, string soughtAddress)
        {
            // Ethernet ports are checked first, then TCP master ports.
            if (UsesIpAddress(moduleType, RTUPortType.Ethernet, soughtAddress))
            {
                return true;
            }

            if (UsesIpAddress(moduleType, RTUPortType.TCPMaster, soughtAddress))
            {
                return true;
            }
            return false;
        }

        private bool UsesIpAddress(RTUModuleType moduleType, RTUPortType portType, string soughtAddress)
        {
            var ports = GetPortsOfType(moduleType, portType);
            foreach (var port in ports)
            {
                // The address is read for the RTU's current processor, whichever processor the
                // port belongs to.
                var portIpAddress = port.GetParam("IPAddress", ProcessorId);
                // Unset addresses never match. The comparison uses invariant-culture rules and is
                // case-sensitive.
                if (portIpAddress != null && portIpAddress.Equals(soughtAddress, StringComparison.InvariantCulture))
                {
                    return true;
                }
            }
            return false;
        }

        #region IRtu

        /// <summary>
        /// Every parameter write made through the base class is also passed on to the model.
        /// </summary>
        protected override void OnParamSet(string paramName, object value)
        {
            _model.OnParameterSet(paramName, value);
        }

        /// <summary>
        /// Ports are resolved with the RTU's model, and only those of the requested port type are
        /// kept.
        /// </summary>
        protected IEnumerable<Port> GetPortsOfType(RTUModuleType moduleType, RTUPortType portType)
        {
            var ports = new List<Port>();
            var portIds = GetPortIdsForModuleType(moduleType);
            foreach (var id in portIds)
            {
                var port = Project.Ports.GetPort(id, null, Model);
                if (port.PortType == portType)
                {
                    ports.Add((Port) port);
                }
            }

            return ports;
        }

        #region local time zone parameters

        /// <summary>
        /// The raw parameter value is returned, which can be null when the parameter is unset, as
        /// with the other GetParam reads here.
        /// </summary>
        public string TimeZoneId
        {
            get { return GetParam("TimeZoneId"); }
            set { SetParam("TimeZoneId",  value); }
        }

        /// <summary>
        /// The offset is in minutes and defaults to 0 when unset. For example, UTC+10:30 is stored
        /// as 630 and UTC-05:00 as -300.
        /// </summary>
        public int MinutesTimeZoneIsAfterUtc
        {
            get { return GetIntParam("MinutesTimeZoneIsAfterUtc", 0); }
            set { SetIntParam("MinutesTimeZoneIsAfterUtc", value); }
        }

        #endregion

        #endregion
    }
}
