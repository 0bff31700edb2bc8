/*
 * Manages the ISaGRAF logic projects of one RTU, one per control processor (primary and, when
 * present, secondary), keyed by processor ID. Data sets live in the project-wide IsaHash, and
 * folder descriptions live in the private system collection; every lookup through FindIsaDataSet
 * re-attaches the matching system and the root form. The public state properties combine the two
 * processors' data sets into one answer. Setup or CreateProject registers systems and data sets,
 * DoInit and AddToLoadQueue load them, and Build waits for loading to finish before it compiles.
 * Save runs on the command queue: it saves both processors, renames the folder to match the RTU
 * name and then removes stale folders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.IoScaling;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Logging;
using RtuAdmin.App.Views;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App
{
    /// <summary>
    /// Registered as an IoScalingItem listener so that scaling changes reach the DNP parameters of
    /// every DNP symbol on both processors; see the private OnChange overload.
    /// </summary>
    public class RtuIsaGraf : IChangeListener<IoScalingItem>
    {
        /// <summary>
        /// Maps processor ID to the IsaGrafSystem that describes that processor's ISaGRAF folders.
        /// CreateIsaSystem, CreateProject and SetupIsaDataSet add entries, GetIsaSystem reads them,
        /// and AlignFolderNameToRtuName reinitialises every entry after a rename.
        /// </summary>
        private readonly IsaGrafSystemCollection _isaSys = new IsaGrafSystemCollection();
        /// <summary>
        /// Built in the constructor from the RTU and this class's child logger; used to enumerate
        /// and create protocol symbols, mainly DNP ones.
        /// </summary>
        public readonly MultiSymbols MultiSym;
        private readonly IAuthenticationService _authentication;
        private readonly ICommandQueue _commandQueue;
        private readonly IOwningWindow _parentView;
        private readonly IChangeListener<object> _dictionaryChangedBroadcaster;
        private readonly IFileSecurityWhitelist _fileSecurityWhitelist;
        private readonly IFilesWatcher _filesWatcher;
        private readonly ILogger _logger;
        private readonly Rtu _rtu;
        private readonly IRtuLoader _rtuLoader;
        /// <summary>
        /// Upper bound used by WaitForISaGRAFToLoad; once it is passed, Build fails with an
        /// RtuAdminException rather than waiting on.
        /// </summary>
        private TimeSpan ISaGRAFLoadTimeLimit = TimeSpan.FromMinutes(5);

        public RtuIsaGraf(Rtu rtu, IChangeListener<object> dictionaryChangedBroadcaster,
            IAuthenticationService authentication,
            IFilesWatcher filesWatcher,
            IFileSecurityWhitelist fileSecurityWhitelist,
            IRtuLoader rtuLoader, 
            ICommandQueue commandQueue,
            IOwningWindow parentView,
            ILogger logger)
        {
            _rtu = rtu;
            _dictionaryChangedBroadcaster = dictionaryChangedBroadcaster;
            _authentication = authentication;
            _filesWatcher = filesWatcher;
            _fileSecurityWhitelist = fileSecurityWhitelist;
            _rtuLoader = rtuLoader;
            _commandQueue = commandQueue;
            _parentView = parentView;
            // Child logger named IsaGraf; it is also handed to MultiSymbols and to the
            // initialisation command, so their messages share this prefix.
            _logger = logger.GetChild("IsaGraf");

            MultiSym = new MultiSymbols(rtu, _logger);
        }

        /// <summary>
        /// True when either processor's data set reports a change; a data set that cannot be found
        /// counts as unchanged.
        /// </summary>
        public bool Changed
        {
            get
            {
                var ret = false;
                var isaDataSet1 = FindIsaDataSet(RedundancyLevel.Primary);
                if ((isaDataSet1 != null) && isaDataSet1.Changed)
                {
                    ret = true;
                }
                var isaDataSet2 = FindIsaDataSet(RedundancyLevel.Secondary);
                if ((isaDataSet2 != null) && isaDataSet2.Changed)
                {
                    ret = true;
                }
                return ret;
            }
        }

        /// <summary>
        /// The data set for whichever redundancy level the RTU currently has selected; it is null
        /// when no data set is registered for that processor.
        /// </summary>
        public IIsaGrafDataSet CurrentIsaDataSet
        {
            get { return FindIsaDataSet(_rtu.RedundLevel); }
        }

        public IIsaGrafSystem CurrentIsaSystem
        {
            get { return GetIsaSystem(_rtu.RedundLevel); }
        }

        /// <summary>
        /// True while either data set is saving; Save(RedundancyLevel) sets the flag and then polls
        /// it until the data set clears it.
        /// </summary>
        public bool IsSaving
        {
            get
            {
                var  ret1 = false;
                var ret2 = false;
                
                var isaDataSet1 = FindIsaDataSet(RedundancyLevel.Primary);
                var isaDataSet2 = FindIsaDataSet(RedundancyLevel.Secondary);
                
                if (isaDataSet1 != null)
                {
                    ret1 = isaDataSet1.IsSaving;
                }
                if (isaDataSet2 != null)
                {
                    ret2 = isaDataSet2.IsSaving;
                }
                return (ret1 || ret2);
            }
        }

        public IsaGrafSystemCollection IsaSysCollection
        {
            get { return _isaSys; }
        }

        /// <summary>
        /// With both data sets present, the combined state takes the first match in the order
        /// Failed, Loading, Unloaded, Loaded; for example primary Loaded with secondary Loading
        /// gives Loading. With only the primary, its own state is returned. With neither, the
        /// result is Failed.
        /// </summary>
        public LoadState LoadState
        {
            get
            {
                var dataState = LoadState.Unloaded;
                
                var isaDataSet1 = FindIsaDataSet(RedundancyLevel.Primary);
                var isaDataSet2 = FindIsaDataSet(RedundancyLevel.Secondary);
                
                if (isaDataSet1 != null)
                {
                    dataState = isaDataSet1.LoadState;
                }

                // When only the secondary exists, dataState keeps its Unloaded start value, so the
                // result is Failed or Loading if the secondary is in that state and Unloaded
                // otherwise.
                if (isaDataSet2 != null)
                {
                    var state2 = isaDataSet2.LoadState;
                    if ((dataState == LoadState.Failed) || (state2 == LoadState.Failed))
                    {
                        return LoadState.Failed;
                    }
                    if ((dataState == LoadState.Loading) || (state2 == LoadState.Loading))
                    {
                        return LoadState.Loading;
                    }
                    if ((dataState == LoadState.Unloaded) || (state2 == LoadState.Unloaded))
                    {
                        return LoadState.Unloaded;
                    }
                    return LoadState.Loaded;
                }
                return isaDataSet1 != null ? dataState : LoadState.Failed;
            }
            // Writes the same state to each data set that can be found; it has no effect when none
            // is registered.
            set
            {
                var isaDataSet1 = FindIsaDataSet(RedundancyLevel.Primary);
                var isaDataSet2 = FindIsaDataSet(RedundancyLevel.Secondary);
                if (isaDataSet1 != null)
                {
                    isaDataSet1.LoadState = value;
                }
                if (isaDataSet2 != null)
                {
                    isaDataSet2.LoadState = value;
                }
            }
        }

        /// <summary>
        /// Short-circuits: the secondary is looked up only when the primary is missing or clean.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                var isaDataSet1 = FindIsaDataSet(RedundancyLevel.Primary);
                // As in the other properties, the primary data set is null-checked here.
                if ((isaDataSet1 != null) && isaDataSet1.IsDirty())
                {
                    return true;
                }
                var isaDataSet2 = FindIsaDataSet(RedundancyLevel.Secondary);
                return (isaDataSet2 != null) && isaDataSet2.IsDirty();
            }
        }

        /// <summary>
        /// Reads the RTU parameter isagrafname. When it is empty, the RTU name is used and also
        /// stored back, so the first read persists the default. The setter is used after a folder
        /// rename.
        /// </summary>
        private string IsaGraphFolderName
        {
            get
            {
                var ret = _rtu.GetParam("isagrafname");
                if (string.IsNullOrEmpty(ret))
                {
                    ret = _rtu.Name;
                     _rtu.SetParam("isagrafname", ret);
                }
                return ret;
            }
            set { _rtu.SetParam("isagrafname", value); }
        }

        /// <summary>
        /// The project-wide table of data sets keyed by processor ID, shared by every RTU in the
        /// project.
        /// </summary>
        private IsaGrafHash IsaHash
        {
            get { return Project.IsaHash; }
        }

        /// <summary>
        /// The cast assumes the RTU belongs to a ToolboxProject; any other project type throws
        /// InvalidCastException here.
        /// </summary>
        private ToolboxProject Project
        {
            get { return (ToolboxProject) _rtu.Project; }
        }

        /// <summary>
        /// Forwards the change to both redundancy levels; the private overload skips a level whose
        /// processor ID is 0.
        /// </summary>
        public void OnChange(IoScalingItem item)
        {
            OnChange(item, RedundancyLevel.Primary);
            OnChange(item, RedundancyLevel.Secondary);
        }

        /// <summary>
        /// Stops any open in progress on each data set that exists; Delete calls this before
        /// removing the entries.
        /// </summary>
        public void AbortOpenProject()
        {
            var isaDataSet1 = FindIsaDataSet(RedundancyLevel.Primary);
            var isaDataSet2 = FindIsaDataSet(RedundancyLevel.Secondary);
            if (isaDataSet1 != null)
            {
                isaDataSet1.AbortOpenProject();
            }
            if (isaDataSet2 != null)
            {
                isaDataSet2.AbortOpenProject();
            }
        }

        public void RemoveFromQueue()
        {
            OnDataSets(dataset => dataset.RemoveFromQueue());
        }

        public void Selected()
        {
            OnDataSets(dataset => dataset.Selected());
        }

        /// <summary>
        /// Applies the action to the primary data set first and then to the secondary, skipping
        /// either one when it cannot be found.
        /// </summary>
        private void OnDataSets(Action<IIsaGrafDataSet> action)
        {
            IIsaGrafDataSet ds;

            ds = FindIsaDataSet(RedundancyLevel.Primary);
            if(ds != null)
            {
                action.Invoke(ds);
            }

            ds = FindIsaDataSet(RedundancyLevel.Secondary);
            if (ds != null)
            {
                action.Invoke(ds);
            }
        }

        /// <summary>
        /// Both levels are attempted before the check below. A data set that exists but is not
        /// Unloaded makes the private overload throw first, so InvalidOperationException is raised
        /// only when neither processor has a data set.
        /// </summary>
        public void AddToLoadQueue(ICompletedListener<IIsaGrafDataSet> listener)
        {
            var ds1 = FindIsaDataSet(RedundancyLevel.Primary);
            AddToLoadQueue(ds1, RedundancyLevel.Primary, listener, string.Format("Loading RTU {0} primary CP.", _rtu.Name));
            var ds2 = FindIsaDataSet(RedundancyLevel.Secondary);
            AddToLoadQueue(ds2, RedundancyLevel.Secondary, listener, string.Format("Loading RTU {0} secondary CP.", _rtu.Name));

            if ((ds1 == null) && (ds2 == null))
            {
                _logger.Error("Not added to load queue as data set could not be found.");
                throw new InvalidOperationException("Not added to load queue as data set could not be found.");
            }
        }

        /// <summary>
        /// Looks up default DNP parameters once per run of symbols that share a DNP type. For
        /// example, the types AI, AI, BI cause two lookups, because the setting is re-read only
        /// when a symbol's type differs from the previous one. A null setting leaves the parameters
        /// without a default string, but they are still saved.
        /// </summary>
        public void ApplyDefaultDnpSettings(LinkedList<ToolboxSymbol> symbols)
        {
            var settings = "";
            var type = "";
            foreach (var symbol in symbols)
            {
                string type2 = symbol.GetVarType("DNP");
                if (type2 != type)
                {
                    type = type2;
                    var settingName = "defaultdnp_" + type;

                    settings = DBParams.Get(_rtu.Project.Database.TblProjectParam, settingName, 0);
                }
                // A NullChangeListener is passed, so building and saving these parameters notifies
                // no one.
                var dnpP = new DnpSymbolParams(_rtu, symbol, type, _logger, new NullChangeListener<DnpSymbolParams>());
                if (settings != null)
                {
                    dnpP.ParamString = settings;
                    symbol.DnpParams.ParamString = settings;
                }
                dnpP.Save();
            }
        }

        /// <summary>
        /// Checks the caller's permission before touching anything, then suspends file
        /// notifications for the whole build. The finally block resumes them on every exit,
        /// including the early returns and any exception. resultStr carries a user-facing message
        /// for each outcome.
        /// </summary>
        public ActionResult Build(bool checkUpToDate, int processorId, ref string resultStr, PermissionID requiredPermissionId)
        {
            _logger.Debug("Checking RTU {0} processor ISaGRAF logic.", _rtu.Name);
            if (! _authentication.CurrentUser.HasPermission(requiredPermissionId))
            {
                throw new RtuAdminSecurityException();
            }
            _filesWatcher.SuspendNotifications();
            try
            {
                // Looked up by processor ID, so either processor of a redundant RTU can be built.
                var isaDataSet = FindIsaDataSet(processorId);
                if (isaDataSet == null)
                {
                    resultStr =
                        "Unable to find the ISaGRAF project files.\nA project file may be missing. Contact support.";
                    return ActionResult.Failed;
                }
                // Checked before the wait below, because a Failed data set would otherwise keep
                // the caller polling until the time limit.
                if (isaDataSet.LoadState == LoadState.Failed)
                {
                    resultStr = "Project not loaded";
                    return ActionResult.Failed;
                }

                // Blocks the calling thread, polling until the data set reports Loaded; it throws
                // after ISaGRAFLoadTimeLimit.
                WaitForISaGRAFToLoad(isaDataSet);

                var isaSystem = GetIsaSystem(processorId);
                // For example, a project path of C:\P and an RTU named R1 give
                // C:\P\download\R1\isagraf.
                var databasePath = string.Format("{0}\\download\\{1}\\isagraf", isaSystem.GetFolder(IsaFolder.ProjectPath),
                    _rtu.Name);

                // Compares the stored CRC with the current one. When nothing has changed, the
                // method returns Succeeded at once without asking the user.
                if (checkUpToDate)
                {
                    var needsBuild = NeedsBuild(isaDataSet, processorId);
                    if (needsBuild == false)
                    {
                        _logger.Info("RTU {0} logic is up to date, skipping ISaGRAF build.", _rtu.Name);
                        resultStr = "ISaGRAF is up to date";
                        return ActionResult.Succeeded;
                    }

                    string message;
                    string title;
                    // A non-mirrored RTU with two processors builds each processor separately, so
                    // the prompt names which one is out of date.
                    if ((_rtu.HasMultipleProcessors) && (! _rtu.IsMirrored))
                    {
                        message = "ISaGRAF for " + _rtu.RedundLevelString + " Processor\r\nis not up to date.\r\nBuild ISaGRAF Project?";
                        title = "Build ISaGRAF - " + _rtu.RedundLevelString;
                    }
                    else
                    {
                        message = "ISaGRAF is not up to date.\r\nBuild ISaGRAF Project?";
                        title = "Build ISaGRAF";
                    }

                    var result = DialogResult.None;
                    _logger.Debug("Prompt user - need to build logic.");
                    // The message box is shown through the parent view's dispatcher because Build
                    // may run off the UI thread. Invoke waits for the answer, so result is set
                    // before it is read below.
                    _parentView.Dispatcher.Invoke(new Action(() =>
                        result = MessageBox.Show(_parentView, message, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question)));

                    // No keeps the existing build and still counts as success; Cancel stops with
                    // Canceled; Yes falls through to the rebuild.
                    if (result == DialogResult.No)
                    {
                        resultStr = "Existing ISaGRAF Project used";
                        return ActionResult.Succeeded;
                    }
                    if (result == DialogResult.Cancel)
                    {
                        resultStr = "Build Canceled";
                        return ActionResult.Canceled;
                    }

                    // Deletes the isagrafModified.txt marker in the download folder before
                    // rebuilding, when it exists.
                    var filePath = isaSystem.DownloadIsagrafPath + "\\isagrafModified.txt";
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    // With unsaved changes, the user is asked through AskOpenIsaGraf; a false
                    // answer cancels the build.
                    if (isaDataSet.Changed && (IsaGrafPropi.AskOpenIsaGraf(_parentView) == false))
                    {
                        resultStr = "Build canceled";
                        return ActionResult.Canceled;
                    }
                }

                // The RTU is saved first, so the pre-download step works from what was just
                // stored.
                _rtu.Save();

                // On success, a CRC file is written for this processor; NeedsBuild compares
                // against it, so the next build with checkUpToDate can be skipped.
                var buildResult = IsaGrafPropi.PreDownload(isaDataSet.RefResource, databasePath, isaSystem, ref resultStr, _rtuLoader);

                if (buildResult)
                {
                    var crc = new IsaGrafCrc(isaDataSet);
                    crc.WriteCrcFile(processorId);
                    
                    return ActionResult.Succeeded;
                }
                
                return ActionResult.Failed;
            }
            finally
            {
                _filesWatcher.ResumeNotifications();
            }
        }

        /// <summary>
        /// Polls every 500 ms. The waiting logger ticks on each pass, a slow-load warning is logged
        /// on every pass after one minute, and an exception is thrown once ISaGRAFLoadTimeLimit is
        /// exceeded.
        /// </summary>
        private void WaitForISaGRAFToLoad(IIsaGrafDataSet isaDataSet)
        {
            using (var waitingLogger = new WaitingLogger(TimeSpan.FromSeconds(5), "ISaGRAF dataset loading", _logger))
            {
                var limitTimer = new Stopwatch();
                limitTimer.Start();
                var loadingTimer = new Stopwatch();
                loadingTimer.Start();
                while (isaDataSet.LoadState != LoadState.Loaded)
                {
                    // loadingTimer is never reset, so after the first minute the warning repeats
                    // on each 500 ms poll, about 480 times before a five-minute limit is reached.
                    if (loadingTimer.Elapsed > TimeSpan.FromMinutes(1))
                    {
                        _logger.Warn("Slow loading RTU {0} ISaGRAF dataset. Load state = {1}.", _rtu.Name, isaDataSet.LoadState);
                    }
                    if (limitTimer.Elapsed > ISaGRAFLoadTimeLimit)
                    {
                        throw new RtuAdminException("Unable to load ISaGRAF data set in reasonable time.");
                    }
                    Thread.Sleep(500);
                    waitingLogger.Tick();
                }

                loadingTimer.Stop();
                limitTimer.Stop();

            }
        }

        /// <summary>
        /// Runs synchronously on the project's command queue at High priority, inside the project's
        /// update scope. It returns false when the default template is missing or when anything
        /// throws, and it tells the user in both cases.
        /// </summary>
        public bool CreateProject(RedundancyLevel redund)
        {
            var ok = true;
            try
            {
                Project.CommandQueue.Invoke(Project, () =>
                {
                    using (_rtu.Project.GetUpdateScope())
                    {
                        // The template folder lives under the application directory; its
                        // PrjLibrary.mdb, made from its script at first use, is the marker that
                        // the template is usable.
                        var defaultIsa = DefaultProjectDatabase.EnsureDatabase(Application.StartupPath + "\\Default ISaGRAF\\ISaGRAF_Project", "PrjLibrary.mdb");
                        var connFilePath = defaultIsa + "\\PrjLibrary.mdb";
                        // Registers a new system for this processor, deleting any leftover
                        // database folder of the same name.
                        var isaSys = CreateIsaSystem(redund);
                        var ds = FindIsaDataSet(redund);
                        // An existing data set is reused; only a missing one is created and linked
                        // to the system.
                        if (ds == null)
                        {
                            ds = NewIsaDataSet(redund);
                            if (ds == null) ds = NewIsaDataSet(redund);
                            int processorId = _rtu.GetProcessorId(redund);

                            // CreateIsaSystem has normally registered this ID already; in that
                            // case NewIsaDataSet has attached the system through GetIsaSystem.
                            if (!_isaSys.ContainsKey(processorId))
                            {
                                _isaSys.Add(processorId, isaSys);
                                ds.IsaSystem = isaSys;
                            }
                        }

                        // Marked Loading before the copy, so the combined LoadState reports
                        // Loading and WaitWhileLoadingThread keeps waiting meanwhile.
                        ds.LoadState = LoadState.Loading;
                        if (File.Exists(connFilePath))
                        {
                            var filePath = isaSys.GetFolder(IsaFolder.RtuPath);
                            var fileName = filePath + "\\PrjLibrary.mdb";

                            _logger.Debug("Copying default ISaGRAF project from '{0}' to '{1}'.", connFilePath, fileName);
                            // The template is copied only when the target PrjLibrary.mdb is
                            // absent; otherwise the existing files are kept and opened.
                            if (!File.Exists(fileName))
                            {
                                FileUtil.CopyDirectory(defaultIsa,
                                    isaSys.GetFolder(IsaFolder.RtuPath));
                            }
                            else
                            {
                                _logger.Warn(fileName + " already exists");
                            }
                            // Opens the project synchronously with a null listener, then records
                            // the creation in the project history and takes the project name from
                            // the system.
                            ds.SynchronousOpen(isaSys, new NullCompletedListener<IIsaGrafDataSet>());
                            ds.AddToProjectHistory("Created by {0}", ToolboxApplication.PROGRAMNAMEVERSION);
                            ds.ProjectName = isaSys.ISaGRAF_Project;
                        }
                        else
                        {
                            // Without the template database, the data set is marked Failed so that
                            // waiters stop, and the user sees an error.
                            ds.LoadState = LoadState.Failed;
                            _logger.Error("Cannot create project. Unable to find file '{0}'.", connFilePath);
                            ToolboxApplication.RootForm.ShowError("Cannot Create Project.\n\rDefault ISaGRAF folder is damaged.");
                            ok = false;
                        }
                    }
                }, CommandQueuePriority.High, "");
            }
            catch (Exception ex)
            {
                // The error box is queued with BeginInvoke, so this method returns without waiting
                // for the user.
                _logger.ErrorException("Exception while creating project.", ex);
                var parentView = ToolboxApplication.RootForm;
                parentView.Dispatcher.BeginInvoke(new Action(() => 
                    MessageBox.Show(parentView, string.Format("There was an error creating the project:\n\n{0}", ex.Message),
                    "Error Creating Project", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Aborts any open first, then removes both processors' entries from the shared IsaHash;
        /// the folders on disk are not touched here.
        /// </summary>
        public void Delete()
        {
            AbortOpenProject();
            IsaHash.Remove(_rtu.PrimaryProcId);
            IsaHash.Remove(_rtu.SecondaryProcId);
        }

        /// <summary>
        /// Creates a data set and queues an initialisation command for each processor ID; an ID
        /// that yields no data set, such as 0, queues nothing.
        /// </summary>
        public void DoInit(Module[] mods, ICompletedListener<IIsaGrafDataSet> listener)
        {
            var primaryId = _rtu.PrimaryProcId;
            var secondaryId = _rtu.SecondaryProcId;
            InitLoadQueue(primaryId, mods, listener);
            InitLoadQueue(secondaryId, mods, listener);
        }

        public IIsaGrafDataSet FindIsaDataSet(RedundancyLevel redundLevel)
        {
            var processorId = _rtu.GetProcessorId(redundLevel);
            return FindIsaDataSet(processorId);
        }

        /// <summary>
        /// Re-attaches the current system and the root form on every lookup, so a data set always
        /// points at the current entry, for example after AlignFolderNameToRtuName has
        /// reinitialised the systems.
        /// </summary>
        public IIsaGrafDataSet FindIsaDataSet(int processorId)
        {
            var ret = Project.IsaHash.Find(processorId);
            if (ret != null)
            {
                ret.IsaSystem = GetIsaSystem(processorId);
                ret.Displayer = ToolboxApplication.RootForm;
            }
            return ret;
        }

        public IsaGrafSystem GetIsaSystem(RedundancyLevel redund)
        {
            var processorId = _rtu.GetProcessorId(redund);
            return GetIsaSystem(processorId);
        }

        public IsaGrafSystem GetIsaSystem(int processorId)
        {
            var ret = _isaSys.Get(processorId);
            return ret;
        }

        /// <summary>
        /// Stores the name on the processor module's IsaGraf object, where GetIsaGrafFolderName
        /// reads it back. An ID of 0 is logged and ignored.
        /// </summary>
        public void SetIsaGrafFolderName(string name, int processorId)
        {
            if (processorId == 0)
            {
                _logger.Warn("ISaGRAF folder name not set as processor ID is 0");
                return;
            }

            var module = Project.Modules.GetModule(processorId);
            module.IsaGraf.IsaGrafFolderName = name;
        }

        /// <summary>
        /// A null data set is skipped silently. Only an Unloaded data set may start loading; any
        /// other state throws.
        /// </summary>
        private void AddToLoadQueue(IIsaGrafDataSet dataSet, RedundancyLevel redundancyLevel, ICompletedListener<IIsaGrafDataSet> listener, string name)
        {
            if (dataSet != null)
            {
                if (dataSet.LoadState == LoadState.Unloaded)
                {
                    _logger.Debug("Adding to {0} data set to load queue.", redundancyLevel);
                    dataSet.Load(listener, name);
                }
                else
                {
                    throw new RtuAdminException("AddToLoadQueue");
                }
            }
        }

        /// <summary>
        /// Builds a system from the RTU's folder name and picks a new project folder name for the
        /// level. A stale folder with that name is deleted recursively. The system is registered
        /// and its folder name recorded on the processor module; for a duplicate ID this is only
        /// logged, and the returned system stays unregistered. Exceptions are logged and rethrown.
        /// </summary>
        private IsaGrafSystem CreateIsaSystem(RedundancyLevel redund)
        {
            IsaGrafSystem ret = null;
            try
            {
                var processorId = _rtu.GetProcessorId(redund);
                var folderName = IsaGraphFolderName;
                ret = _isaSys.NewIsaSystem(_rtu.Project, folderName, _rtu.Name, null, _fileSecurityWhitelist);
                var dbName = ret.GetNewIsaGRAFProjectFolderName(redund);
                var path = Path.Combine(ret.RtuPath, dbName);
                if (Directory.Exists(path))
                {
                    _logger.Error("ISaGRAF database '{0}' folder already existed. Possibly caused if redundant CP added and project closed without save.", path);
                    Directory.Delete(path, true);
                }
                ret.ISaGRAF_Project = dbName;
                if (! _isaSys.ContainsKey(processorId))
                {
                    _isaSys.Add(processorId, ret);
                    SetIsaGrafFolderName(dbName, processorId);
                }
                else
                {
                    _logger.Warn("duplicate ProcessorId = " + processorId);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while creating ISaGRAF system.", ex);
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Returns the placeholder ??? for processor ID 0 instead of reading a module.
        /// </summary>
        private string GetIsaGrafFolderName(int processorId)
        {
            if (processorId == 0)
            {
                _logger.Error("Attempt to get ISaGRAF folder name when processor ID is zero.");
                return "???";
            }

            var module = GetProcessor(processorId);
            var ret = module.IsaGraf.IsaGrafFolderName;
            return ret;
        }

        /// <summary>
        /// Returns null for processor ID 0 without consulting the module list.
        /// </summary>
        private Module GetProcessor(int processorId)
        {
            if (processorId == 0)
            {
                return null;
            }
            else
            {
                return Project.Modules.GetModule(processorId);
            }
            }

        /// <summary>
        /// Runs from the queued initialisation command. It creates the primary project and then
        /// installs each module's ISaGRAF content for the RTU's current processor, bracketing the
        /// installs with Loading and Loaded, and reloads the workspace when it is selected. On
        /// failure, it marks the data set Failed and raises its loaded event so that listeners are
        /// not left waiting.
        /// </summary>
        private void InitMods(Module[] mods)
        {
            try
            {
                // A detached or deleted device row is only logged; initialisation continues.
                if ((_rtu.DeviceRow.RowState == DataRowState.Detached) ||
                    (_rtu.DeviceRow.RowState == DataRowState.Deleted))
                {
                    _logger.Debug("Bad Row in InitRtuThread");
                }

                var ok = CreateProject(RedundancyLevel.Primary);
                
                if (ok && (CurrentIsaDataSet.LoadState != LoadState.Failed))
                {
                    if (CurrentIsaDataSet != null)
                    {
                        CurrentIsaDataSet.LoadState = LoadState.Loading;

                        foreach (var mod in mods)
                        {
                            mod.IsaGraf.Install(_rtu.ProcessorId);
                        }
                        
                        CurrentIsaDataSet.LoadState = LoadState.Loaded;
                        ToolboxApplication.RootForm.ReloadWorkSpaceIfSelected(_rtu);
                    }
                }
                else
                {
                    CurrentIsaDataSet.LoadState = LoadState.Failed;
                    CurrentIsaDataSet.DoLoadedEvent();
                }
            }
            catch (ThreadAbortException)
            {
                _logger.Debug("InitRtuThread aborted");
                CurrentIsaDataSet.LoadState = LoadState.Failed;
            }
        }

        /// <summary>
        /// A build is needed whenever the data set's current CRC differs from the one stored for
        /// this processor.
        /// </summary>
        private bool NeedsBuild(IIsaGrafDataSet isaDataSet, int processorId)
        {
            var crc = new IsaGrafCrc(isaDataSet);

            var needsBuild = ! crc.IsCrcUnchanged(processorId);
            return needsBuild;
        }

        private IIsaGrafDataSet NewIsaDataSet(RedundancyLevel redundLevel)
        {
            var processorId = _rtu.GetProcessorId(redundLevel);
            return NewIsaDataSet(processorId);
        }

        /// <summary>
        /// Processor ID 0 gives null. Otherwise, a data set is created in the shared IsaHash and
        /// wired to the registered system and the root form.
        /// </summary>
        private IIsaGrafDataSet NewIsaDataSet(int processorId)
        {
            IsaGrafDataSet ret = null;
            if (processorId != 0)
            {
                ret = Project.IsaHash.NewIsaDataSet(processorId, _rtu);
                if (ret != null)
                {
                    ret.IsaSystem = GetIsaSystem(processorId);
                    ret.Displayer = ToolboxApplication.RootForm;
                }
            }
            return ret;
        }

        /// <summary>
        /// Saves one processor's data set. An ID of 0 returns at once, and only the primary case
        /// logs an error, so a missing secondary is silent. IsSaving is raised before the work and
        /// polled at the end; on an exception it is cleared and the exception is rethrown.
        /// </summary>
        private void Save(RedundancyLevel redund)
        {
            var processorId = _rtu.GetProcessorId(redund);
            if (processorId == 0)
            {
                if (redund == RedundancyLevel.Primary)
                {
                    _logger.Error("Could not find the primary CP. Project not saved.");
                }
                return;
            }

            _logger.Info("Saving RTU '{0}' ({1}) settings.", _rtu.Name, redund);
            var isaDataSet = FindIsaDataSet(processorId);
            if (isaDataSet == null)
            {
                _logger.Warn("ISaGRAF dataset not found.");
            }
            else
            {
                try
                {
                    isaDataSet.IsSaving = true;

                    // Updates the DNP variable count and enumerates the DNP symbols before the
                    // data set is saved; the symbol list itself is not used here.
                    var dnp = new DnpVariables(_rtu, processorId, _logger);
                    dnp.UpdateVariableCount();

                    MultiSym.GetProtocolSymbols(ProtocolVarInfos.DNP, processorId);

                    // When an IP address can be derived, it is written into the connection
                    // parameters and, if the RTU folder exists, into its debug IP address file.
                    var ipAddress = _rtu.GetIpAddressGuidedByConnectionSetupParams();
                    if ((ipAddress != null) && (isaDataSet != null))
                    {
                        isaDataSet.EditInstanceOfConnectPara(ipAddress);
                        var databasePath = isaDataSet.IsaSystem.GetFolder(IsaFolder.RtuPath);
                        if (Directory.Exists(databasePath))
                        {
                            var debug = new DebugIpAddressFile(databasePath, ipAddress);
                            debug.ChangeIpAddress();
                        }
                    }

                    isaDataSet.Displayer = ToolboxApplication.RootForm;
                    isaDataSet.Save();

                    // Passes the data set's reference-instance changes to every module of the RTU
                    // for this processor.
                    foreach (var module in _rtu.GetModuleIds())
                    {
                        Project.Modules.UpdateRefInstances(module, isaDataSet.RefInstanceChanges, processorId);
                    }

                    // Waits in 200 ms steps, with no time limit, until the data set clears
                    // IsSaving.
                    while (isaDataSet.IsSaving)
                    {
                        Thread.Sleep(200);
                    }
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Exception while saving ISaGRAF database.", ex);
                    isaDataSet.IsSaving = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Reconciles the DNP symbols with the slave protocol's NumVars&lt;type&gt; parameters. The
        /// first pass deletes local symbols whose register falls outside a changed count. The
        /// second pass recreates the series 0 to newNumVars-1 for each changed type and broadcasts
        /// one change. For example, AI going from 10 to 6 deletes registers 6 to 9 and creates a
        /// series 0 to 5. Without a slave protocol, the whole DNP group is removed.
        /// </summary>
        private void UpdateDnpSlaveVars(int processorId)
        {
            var secondary = _rtu.GetProtocol(RtuProtocolType.Slave, processorId);
            var isaDataSet = FindIsaDataSet(processorId);
            if ((secondary != null) && (isaDataSet != null) && (isaDataSet.Symbols != null))
            {
                var dnpSyms = MultiSym.GetProtocolSymbols(ProtocolVarInfos.DNP, processorId);
                var varCountDictionary = DnpVariables.GetNumVarsDictionary(_rtu, processorId);
                var info = ProtocolVarInfos.DnpInfo;
                var types = info.Types;
                var count = types.Length;
                foreach (var symbol in dnpSyms)
                {
                    if (symbol.IsLocal(info.Prefix))
                    {
// ReSharper disable UnusedVariable
                        var varName = symbol.Name;
// ReSharper restore UnusedVariable
                        var register = symbol.GetRegister();
                        var address = symbol.GetAddress(info.Prefix);
                        var type = symbol.GetVarType(info.Prefix);
                        var typeVarInfo = info.FindTypeVarInfo(type);
                        var numVars = varCountDictionary[type];
                        var newNumVars = secondary.GetIntParam("NumVars" + type, 0);
                        secondary.SetParam("NumVarsUsed", true);
                        // A symbol is deleted only when its type's count changed and its register
                        // is negative or not below the new count.
                        if ((numVars != newNumVars) && ((register < 0) || (register >= newNumVars)))
                        {
                            var sym = symbol;
                            if (symbol.ToolboxIoSym != null)
                            {
                                // An absorbed symbol is detached from its I/O symbol, and the
                                // parent returned, when not null, is what gets deleted.
                                var parent = symbol.ToolboxIoSym.Unabsorb(symbol);
                                if (parent != null)
                                {
                                    sym = parent;
                                }
                            }
                            isaDataSet.Symbols.Delete(sym);
                            // Types with a child variable also lose the child symbol, looked up by
                            // name with index 1 in the resource.
                            if (typeVarInfo.ChildName != null)
                            {
                                var child = typeVarInfo.GetChildVarName(type);
                                var childSym = isaDataSet.Symbols.Get(child, 1, isaDataSet.RefResource);
                                if (childSym != null)
                                {
                                    isaDataSet.Symbols.Delete(childSym);
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.Debug("Remote !!!");
                    }
                }
                {
                    // addedNew makes the dictionary change broadcast once, after all types, rather
                    // than once per type.
                    var addedNew = false;
                    for (var i = 0; i < count; i++)
                    {
                        var typeVarInfo = info.Types[i];
                        var type = typeVarInfo.Name;
                        var numVars = varCountDictionary[type];
                        var newNumVars = secondary.GetIntParam("NumVars" + type, 0);
                        if (numVars != newNumVars)
                        {
                            addedNew = true;
                            var series = MultiSym.Create(info.Prefix, _rtu.Number.Value, type,
                                0, newNumVars - 1, typeVarInfo.RefDefType(isaDataSet),
                                isaDataSet.Groups.DnpGroup, 3, processorId);
                            if (typeVarInfo.ChildName != null)
                            {
                                // The child series spans the same register range as its parent and
                                // is appended to it, so ApplyDefaultDnpSettings covers both.
                                var forceForChange = MultiSym.Create(info.Prefix, _rtu.Number.Value, typeVarInfo.ChildName,
                                    0, newNumVars - 1, typeVarInfo.RefDefType(isaDataSet),
                                    isaDataSet.Groups.DnpGroup, 3, processorId);
                                foreach (var sym in forceForChange)
                                {
                                    series.AddLast(sym);
                                }

                            }
                            ApplyDefaultDnpSettings(series);
                        }
                    }
                    if (addedNew)
                    {
                        _dictionaryChangedBroadcaster.OnChange(this);
                    }
                }
            }
            else if (isaDataSet != null)
            {
                isaDataSet.Symbols.RemoveRowsInGroup(isaDataSet.Groups.DnpGroup);
            }
        }

        /// <summary>
        /// Updates the primary and then, on a multi-processor RTU, the secondary, but only when the
        /// primary returned null. It returns null on success, or the first error text, which is
        /// also logged.
        /// </summary>
        public string UpdateToLatestTdb()
        {
            var result = UpdateToLatestTdb(RedundancyLevel.Primary);
            if (_rtu.HasMultipleProcessors && (result == null))
            {
                result = UpdateToLatestTdb(RedundancyLevel.Secondary);
            }

            if (!string.IsNullOrEmpty(result))
            {
                _logger.Error("Error updating ISaGRAF: {0}", result);
            }

            return result;
        }

        /// <summary>
        /// Saves the data set, applies the update script to its database and then forces a reload
        /// by setting Unloaded and calling Load, waiting for the load to finish. The reload also
        /// runs when a file was missing.
        /// </summary>
        private string UpdateToLatestTdb(RedundancyLevel redundancyLevel)
        {
            _logger.Info("Updating {0} ISaGRAF database.", redundancyLevel);
            string ret = null;
            var isaDataSet = FindIsaDataSet(redundancyLevel);
            if (isaDataSet != null)
            {
                isaDataSet.Save();
                var databasePath = isaDataSet.IsaSystem.GetFolder(IsaFolder.RtuPath);
                var connPath = databasePath + "\\PrjLibrary.mdb";
                var updatePath = Application.StartupPath + "\\Updates\\ISaGRAF\\updateISaGRAF.txt";
                if (File.Exists(connPath))
                {
                    if (File.Exists(updatePath))
                    {
                        var success = IsaGrafUpdater.Update(databasePath, updatePath);
                        if (!success)
                        {
                            ret = IsaGrafUpdater.Error;
                        }
                    }
                    else
                    {
                        ret = '"' + updatePath + "\" not found.";
                    }
                }
                else
                {
                    ret = '"' + connPath + "\" not found.";
                }

                isaDataSet.LoadState = LoadState.Unloaded;
                var dataSet = isaDataSet.Load(new NullCompletedListener<IIsaGrafDataSet>(), "Update");
                dataSet.Wait();
            }
            else
            {
                ret = "Database not found.";
            }

            return ret;
        }

        /// <summary>
        /// Starts a background thread that waits while the RTU is loading and then invokes the
        /// delegate on the control's UI thread. When the control has no handle yet, the thread is
        /// returned unstarted.
        /// </summary>
        public Thread WaitWhileLoading(Control ctrl, Delegate method)
        {
            return WaitWhileLoading(ctrl, method, null);
        }

        private Thread WaitWhileLoading(Control ctrl, Delegate method, object[] parameters)
        {
            var thrd = new Thread(WaitWhileLoadingThread)
                {
                    Name = "RtuIsaGraf.WaitWhileLoadingThread: " + method.Method.Name
                };
            // Packed into one object array because the thread start method accepts a single
            // object.
            object[] args = { ctrl, method, parameters };
            if (ctrl.IsHandleCreated)
            {
                thrd.Start(args);
            }
            else
            {
                _logger.Debug("Bad Handle:" + ctrl.Text);
            }
            return thrd;
        }

        /// <summary>
        /// Deletes each subdirectory of the collection's RTU path that is not the RTU folder of a
        /// registered system. Full paths are compared, so differently written forms of the same
        /// folder still match.
        /// </summary>
        private void DeleteOldFolders()
        {
            using (_rtu.Project.GetUpdateScope())
            {
                if ((_isaSys != null) && Directory.Exists(_isaSys.RtuPath))
                {
                    var dirs = Directory.GetDirectories(_isaSys.RtuPath);
                    foreach (var dir in dirs)
                    {
                        var ignore = false;
                        foreach (var sys in _isaSys.Values)
                        {
                            if (Path.GetFullPath(sys.GetFolder(IsaFolder.RtuPath)).Equals(Path.GetFullPath(dir)))
                            {
                                ignore = true;
                            }
                        }
                        if (! ignore)
                        {
                            FileUtil.DeleteFolder(dir);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Polls every 250 ms while the combined state is Loading; an exception during the sleep
        /// ends the wait. Failed, or a state still at Loading, returns without calling the
        /// delegate. Otherwise, the delegate runs through Control.Invoke if the control still has a
        /// handle.
        /// </summary>
        private void WaitWhileLoadingThread(object o)
        {
            try
            {
                var args = (object[])o;
                var ctrl = (Control)args[0];
                var method = (Delegate)args[1];
                object[] parameters = null;
                if (args[2] != null)
                {
                    parameters = (object[])args[2];
                }

                var stop = false;
                using (var waitingLogger = new WaitingLogger(TimeSpan.FromSeconds(5), "while RTU ISaGRAF data set loading", _logger))
                {
                    while ((LoadState == LoadState.Loading) && (!stop))
                    {
                        try
                        {
                            Thread.Sleep(250);
                            waitingLogger.Tick();
                        }
                        catch (Exception ex)
                        {
                            _logger.DebugException("Exception while loading RTU ISaGRAF data set.", ex);
                            stop = true;
                        }
                    }
                }

                if (LoadState == LoadState.Failed)
                {
                    return;
                }
                if(LoadState == LoadState.Loading)
                {
                    return;
                }
                var call = method.Method.ToString();
                var obctrl = method.Target.ToString();
                if (ctrl.IsHandleCreated)
                {
                    if(o == null)
                    {
                        ctrl.Invoke(method);
                    }
                    else
                    {

                        ctrl.Invoke(method, parameters);
                    }
                }
                else
                {
                    _logger.Debug("Bad Handle:" + ctrl.Text);
                }

            }
            catch (ThreadInterruptedException ex)
            {
                _logger.Debug("Interrupted: " + ex.Message);
            }
        }

        /// <summary>
        /// The command is queued only when a data set could be created for the processor ID.
        /// </summary>
        private void InitLoadQueue(int processorId, Module[] mods, ICompletedListener<IIsaGrafDataSet> listener)
        {
            var isaDataSet = NewIsaDataSet(processorId);
            if (isaDataSet != null)
            {
                Project.CommandQueue.Enqueue(new IsaGrafDataSetInitialiseSynchronisedCommand(this, mods, listener, _logger));
            }
        }

        /// <summary>
        /// Runs on the command queue. While loading, it re-queues itself at Normal priority and
        /// returns, deferring the save until the load is finished; a state other than Loaded is
        /// only warned about. The order is primary, progress step, secondary, folder rename, then
        /// removal of stale folders.
        /// </summary>
        public void Save()
        {
            _commandQueue.Invoke(Project,
                () =>
                {
                    if (LoadState == LoadState.Loading)
                    { 
                        _commandQueue.Enqueue(Project, Save, CommandQueuePriority.Normal, "Save");
                        return;
                    }
                    if (LoadState != LoadState.Loaded)
                    {
                        _logger.Warn("Attempt to save a project that was not loaded");
                        return;
                    }
                    Save(RedundancyLevel.Primary);
                    SavingFormInstance.Step();
                    Save(RedundancyLevel.Secondary);

                    AlignFolderNameToRtuName(_rtu.Name);
                    DeleteOldFolders();
                }, CommandQueuePriority.Normal, "");
        }

        /// <summary>
        /// Renames the project folder to match the RTU name; a null name, or one equal to the
        /// current project name, does nothing. It waits up to ten tries of 100 ms for an existing
        /// target folder to disappear before moving. It then reinitialises every system under the
        /// new name and stores it as the folder-name parameter. Exceptions are logged and rethrown.
        /// </summary>
        private void AlignFolderNameToRtuName(string newName)
        {
            if (newName == null)
            {
                return;
            }
            if (newName.Equals(CurrentIsaSystem.ProjectName))
            {
                return;
            }

            _logger.Info("Renaming folder from '{0}' to '{1}'.", CurrentIsaSystem.ProjectName, newName);
            // For example, renaming to B targets RtuTempPath\B.
            var newFolderName = CurrentIsaSystem.GetFolder(IsaFolder.RtuTempPath) + "\\" + newName;
            int retries;

            try
            {
                for (retries = 0; Directory.Exists(newFolderName) && retries < 10; retries++)
                {
                    Thread.Sleep(100);
                }

                lock (_rtu.Project.GetUpdateScope())
                {
                    var oldFolderName = CurrentIsaSystem.GetFolder(IsaFolder.RtuProject);
                    _logger.Info("Renaming ISaGRAF folder from '{0}' to '{1}'.", oldFolderName, newFolderName);
                    Directory.Move(oldFolderName, newFolderName);
                    foreach (var isaSys in _isaSys.Values)
                    {
                        isaSys.Initialize(_rtu.Project, newName, _rtu.Name, isaSys.ISaGRAF_Project);
                    }
                    IsaGraphFolderName = newName;
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while renaming project.", ex);
                throw;
            }
        }

        /// <summary>
        /// Only logs when folder existence disagrees with newRtu; either way, it goes on to
        /// register systems and data sets for both processor IDs.
        /// </summary>
        public void Setup(bool newRtu)
        {
            var isaName = IsaGraphFolderName;
            // For example, GetRtuIsaGrafFolderName with C:\P and R1 gives C:\P\ISaGRAF\R1.
            var exists = GetRtuIsaGrafFolderName(_rtu.Project.ProjectPath, IsaGraphFolderName);
            if (newRtu)
            {
                if (Directory.Exists(exists))
                {
                    _logger.Error("ISaGRAF folder for new RTU '{0}' ({1}) does exist.", _rtu.Name, exists);
                }
            }
            else
            {
                if (!Directory.Exists(exists))
                {
                    _logger.Error("ISaGRAF folder for RTU '{0}' ({1}) does not exist.", _rtu.Name, exists);
                }
            }

            var primaryId = _rtu.PrimaryProcId;
            SetupIsaDataSet(primaryId, isaName);
            
            var secondaryId = _rtu.SecondaryProcId;
            SetupIsaDataSet(secondaryId, isaName);
        }

        /// <summary>
        /// Adds only what is missing: a system when the ID has none, then a data set when IsaHash
        /// lacks one. Processor ID 0 is ignored, so repeated calls are harmless.
        /// </summary>
        private void SetupIsaDataSet(int processorId, string isaName)
        {
            if (processorId != 0)
            {
                if (!_isaSys.ContainsKey(processorId))
                {
                    var folderName = GetIsaGrafFolderName(processorId);
                    var isaSys = _isaSys.NewIsaSystem(_rtu.Project, isaName, _rtu.Name, folderName, _fileSecurityWhitelist);
                    _isaSys.Add(processorId, isaSys);
                }
                if (!Project.IsaHash.ContainsKey(processorId))
                {
                    NewIsaDataSet(processorId);
                }
            }
        }

        public static string GetRtuIsaGrafFolderName(string projectPath, string rtuName)
        {
            return projectPath + "\\ISaGRAF\\" + rtuName;
        }

        /// <summary>
        /// Processor ID 0 is skipped; otherwise the DNP slave variables are reconciled.
        /// </summary>
        public void UpdateProtocolVars(int processorId)
        {
            if (processorId != 0)
            {
                UpdateDnpSlaveVars(processorId);
            }
        }

        /// <summary>
        /// Passes the scaling change to the DNP parameters of every DNP symbol on the processor at
        /// this level.
        /// </summary>
        private void OnChange(IoScalingItem item, RedundancyLevel redundancyLevel)
        {
            var procId = _rtu.GetProcessorId(redundancyLevel);
            if (procId != 0)
            {
                var syms = MultiSym.GetProtocolSymbols(ProtocolVarInfos.DNP, procId);
                foreach (var sym in syms)
                {
                    sym.DnpParams.OnChange(item);
                }
            }
        }

        /// <summary>
        /// Queued by InitLoadQueue to run InitMods and then report the primary data set to the
        /// listener. It can execute only while the combined state is Unloaded, so when DoInit
        /// queues one per processor, the second reports false once the first has moved the state
        /// off Unloaded.
        /// </summary>
        private class IsaGrafDataSetInitialiseSynchronisedCommand : ISynchronisedCommand
        {
            private readonly RtuIsaGraf _rtuIsaGraf;
            private readonly Module[] _modules;
            private readonly ICompletedListener<IIsaGrafDataSet> _listener;
            private readonly ILogger _logger;

            public IsaGrafDataSetInitialiseSynchronisedCommand(RtuIsaGraf rtuIsaGraf, Module[] modules, ICompletedListener<IIsaGrafDataSet> listener, ILogger logger)
            {
                _rtuIsaGraf = rtuIsaGraf;
                _modules = modules;
                _listener = listener;
                _logger = logger;
            }

            public CommandQueuePriority Priority
            {
                get { return CommandQueuePriority.Normal; }
            }

            public bool CanExecute
            {
                get { return (_rtuIsaGraf.LoadState == LoadState.Unloaded); }
            }

            public void Execute()
            {
                _rtuIsaGraf.InitMods(_modules);
                _listener.OnCompleted(_rtuIsaGraf.FindIsaDataSet(RedundancyLevel.Primary));
            }

            /// <summary>
            /// Matches when the other object is the RtuIsaGraf this command was created for.
            /// </summary>
            public bool TokenEquals(object other)
            {
                return _rtuIsaGraf.Equals(other);
            }
        }
    }
}
