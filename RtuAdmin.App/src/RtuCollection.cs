/*
 * Keeps the in-memory list of RTU objects for a project and builds them from rows of the device
 * DataTable, choosing the RTU subclass from each row's type column. New RTUs come from two paths:
 * AddDefaultDevice creates one interactively after a properties dialog and fills in its backplane,
 * modules, protocols and ISaGRAF data, while AddImportedRTU builds one from supplied values
 * without a dialog. GetEnumerator and NewRtu create an Rtu for any table row that has none, so the
 * list follows the table. Most context-menu handlers either call the root form directly or queue
 * work on the project's command queue through Invoke, with menu items enabled according to the
 * user's permissions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Components;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.G30SA;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Properties;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views.Ports;
using System.ComponentModel;
using NDependencyInjection.interfaces;
using Zalnemex.Utilities;

namespace RtuAdmin.App
{
    public class RtuCollection : DeviceCollection, IRtuCollection, Framework.ModelLayer.IDeviceCollection
    {
        /// <summary>
        /// The fields below are passed unchanged into every Rtu created, so each Rtu shares the
        /// collection's services.
        /// </summary>
        private readonly IChangeListener<object> _dictionaryChangedListener;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        private readonly ICurrentContextService _contextService;
        private readonly LegacyEntitiesInterop _legacyInterop;
        private readonly ILogger _logger;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ModuleCollection _modules;
        private readonly IOwningWindow _parent;
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;
        private readonly IRtuLoader _rtuLoader;
        /// <summary>
        /// Live list of Rtu objects. Entries flagged Deleted can remain in it, which is why the
        /// lookups and flags below skip them.
        /// </summary>
        private readonly LinkedList<Rtu> _rtus;
        private readonly ISynchronizeInvoke _dispatcher;
        private ICommandQueue _commandQueue;

        public RtuCollection(DataTable devTable, DataTable paramTable, ToolboxProject tbproject, IChangeListener<object> dictionaryChangedListener, PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, LegacyEntitiesInterop legacyInterop, ILogger logger,
            ISubscriptionService subscriptionService, ModuleCollection modules, IOwningWindow parent, Func<ISystemDefinition> getSystem, ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, ISynchronizeInvoke dispatcher)
            : base(devTable, paramTable, tbproject)
        {
            // Only rtuLoader is checked here. The other dependencies are stored as given.
            if (rtuLoader == null)
            {
                throw new RtuAdminException();
            }
            _dictionaryChangedListener = dictionaryChangedListener;
            _portConfigDialogFactory = portConfigDialogFactory;
            _contextService = contextService;
            _legacyInterop = legacyInterop;
            _subscriptionService = subscriptionService;
            _modules = modules;
            _parent = parent;
            _getSystem = getSystem;
            _selectByDiscoveryController = selectByDiscoveryController;
            _rtuLoader = rtuLoader;
            _dispatcher = dispatcher;
            // Every Rtu created by this collection receives this child logger, not the logger that
            // was passed in.
            _logger = logger.GetChild("Rtus");
            _rtus = new LinkedList<Rtu>();
            _commandQueue = tbproject.CommandQueue;
        }

        /// <summary>
        /// Wraps the base SelectedDevice as an Rtu.
        /// </summary>
        public Rtu SelectedRtu
        {
            get
            {
                return (Rtu) SelectedDevice;
            }
            set
            {
                // Assigning the RTU that is already selected does nothing, so Selected() is not
                // called twice and the selected module is not cleared.
                if (value != SelectedDevice)
                {
                    if (value != null)
                    {
                        // Selected() runs on the new RTU before it is stored as SelectedDevice. A
                        // null value simply clears the selection.
                        value.Selected();
                    }
                    SelectedDevice = value;
                    // Any module selection is cleared whenever the selected RTU changes, so a
                    // module and an RTU are never selected at the same time.
                    Project.Modules.SelectedModule = null;
                }
            }
        }

        /// <summary>
        /// True if any RTU that is not deleted has unsaved changes. It stops at the first such RTU
        /// and returns false for an empty list.
        /// </summary>
        public bool Changed
        {
            get
            {
                foreach (var rtu in _rtus)
                {
                    if (!rtu.Deleted && rtu.Changed)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Counts every entry in the list, including any still flagged Deleted.
        /// </summary>
        public int Count
        {
            get
            {
                return _rtus.Count;
            }
        }

        /// <summary>
        /// Follows the same pattern as Changed: deleted RTUs are ignored and the first RTU that is
        /// saving returns true.
        /// </summary>
        public bool IsSaving
        {
            get
            {
                foreach (var rtu in _rtus)
                {
                    if (!rtu.Deleted && rtu.IsSaving)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void Delete(Rtu rtu)
        {
            try
            {
                // An ISaGRAF project that is still opening is aborted before the RTU is deleted.
                if (rtu.LoadState == LoadState.Loading)
                {
                    rtu.IsaGraf.AbortOpenProject();
                }
                rtu.Delete();
                // The RTU is removed only if the list still holds it. LinkedList.Remove would
                // return false rather than throw, so this check just avoids a second search.
                if (_rtus.Contains(rtu))
                {
                    _rtus.Remove(rtu);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported in a message box and is not rethrown, so
                // callers cannot tell success from failure.
                _logger.ErrorException("Exception deleting RTU.", ex);
                DebugUtil.DebugWriteLine(ex.Message);
                MessageBox.Show(@"Error while deleting RTU.", ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Returns a copy made by ToArray, so callers can iterate it while the list changes.
        /// Deleted entries are not filtered out.
        /// </summary>
        public IEnumerable<IRtu> GetAll()
        {
            return _rtus.Cast<IRtu>().ToArray();
        }

        /// <summary>
        /// Returns the first RTU with this Id that is not deleted, or null if there is none.
        /// </summary>
        public Rtu FindRtu(int id)
        {
            foreach (var rtu in _rtus)
            {
                if (!rtu.Deleted && rtu.Id == id)
                {
                    return rtu;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts a bare RTU name, a folder path, or a path ending in the ISaGRAF library file. It
        /// reduces the input to its last path segment and compares it, ignoring case, with either
        /// the RTU name or its ISaGRAF project name.
        /// </summary>
        public Rtu FindRtu(string name)
        {
            var modulePath = false;
            // A path to the library database is stepped up two levels with FileUtil.GetParent. The
            // remaining segment is then matched against the ISaGRAF project name instead of the
            // RTU name.
            if (name.EndsWith(@"\PrjLibrary.mdb"))
            {
                name = FileUtil.GetParent(name);
                name = FileUtil.GetParent(name);
                modulePath = true;
            }

            // Strip back-slashes
            if (name.EndsWith(@"\"))
            {
                name = name.Substring(0, name.Length - 1);
            }

            // Check for a system name only.
            var slash = name.LastIndexOf('\\');
            // For example, "C:\Projects\Plant\" loses its trailing backslash to become
            // "C:\Projects\Plant", and the text after the last backslash, "Plant", is what is
            // compared. A name with no backslash is used as it is.
            if (slash >= 0)
            {
                name = name.Substring(slash + 1);
            }

            // Check names in project tree
            foreach (var rtu in _rtus)
            {
                if (!rtu.Deleted)
                {
                    string projectName;
                    if (modulePath)
                    {
                        // In module-path mode every live RTU must have a CurrentIsaSystem, because
                        // it is read without a null check.
                        projectName = rtu.IsaGraf.CurrentIsaSystem.ProjectName;
                    }
                    else
                    {
                        projectName = rtu.Name;
                    }
                    if (projectName.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        return rtu;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Appends the shared RTU commands to a context menu. Two permission checks control them:
        /// RtuWrite enables the download and restart items, and ControlWrite together with an
        /// installed ISaGRAF enables the editing, build and upload items.
        /// </summary>
        public void AddBasicMenuItems(ContextMenuStrip cmenu, IAccessControl accessController)
        {
            var cmiCut = new ToolStripMenuItem(@"Cu&t", null, CutRtu) { Name = @"Cut" };
            var cmiCopy = new ToolStripMenuItem(@"&Copy", null, CopyRtu) { Name = @"Copy" };
            var cmiDelete = new ToolStripMenuItem(@"&Delete", Resources.del, DeleteRtuFromProject) { Name = @"Delete" };
            var cmiRename = new ToolStripMenuItem(@"&Rename", null, Rename) { Name = @"Rename" };
            var cmiIsaGraf = new ToolStripMenuItem(@"ISaGRAF", Resources.isagraf, OpenISaGRAF) { Name = @"ISaGRAF" };
            var cmiProperties = new ToolStripMenuItem(@"&Properties", null, OpenProperties) { Name = @"Properties" };
            var cmiStatus = new ToolStripMenuItem(@"Status", Resources.status_16, OpenStatus) { Name = @"Status" };

            // Only RtuWrite is checked here. The parent Download item and every download sub-item
            // use this flag.
            var permitWithAuthentication = accessController.HasPermission(PermissionID.RtuWrite);
            var cmiCommDownload = new ToolStripMenuItem(@"Configuration", null, DownloadConfiguration)
            {
                Name = @"Configuration",
                Enabled = permitWithAuthentication
            };
            // The logic download items also need ISaGRAF installed. The plain configuration and
            // firmware downloads do not.
            var cmiIsaDownload = new ToolStripMenuItem(@"Logic", null, DownloadLogic)
            {
                Name = @"Logic",
                Enabled = (ToolboxApplication.IsaGrafInstalled && permitWithAuthentication)
            };
            var cmiCommIsaDownload = new ToolStripMenuItem(@"Configuration and Logic", null,
                DownloadConfigLogic)
            {
                Name = @"ConfAndLogic",
                Enabled = (ToolboxApplication.IsaGrafInstalled && permitWithAuthentication)
            };
            var cmiCommIsaPrjDownload = new ToolStripMenuItem(@"Configuration, Logic and Project", null,
                DownloadConfigLogicProject)
            {
                Name = @"ConfigLogicProject",
                Enabled = (ToolboxApplication.IsaGrafInstalled && permitWithAuthentication)
            };
            var cmiFirmwareDownload = new ToolStripMenuItem(@"Firmware", null, DownloadFirmware)
            {
                Name = @"Firmware",
                Enabled = permitWithAuthentication
            };

            var cmiDownload = new ToolStripMenuItem(@"Download", Resources.download16_16)
            {
                Name = @"Download",
                Enabled = permitWithAuthentication
            };
            cmiDownload.DropDownItems.Add(cmiCommDownload);
            cmiDownload.DropDownItems.Add(cmiIsaDownload);
            cmiDownload.DropDownItems.Add(cmiCommIsaDownload);
            cmiDownload.DropDownItems.Add(cmiCommIsaPrjDownload);
            cmiDownload.DropDownItems.Add(new ToolStripSeparator());
            cmiDownload.DropDownItems.Add(cmiFirmwareDownload);

            var cmiCommUpload = new ToolStripMenuItem(@"Configuration", null, UploadConfig)
            {
                Name = @"UploadConfig"
            };
            // Service Report has no Enabled setting of its own. It can still only be reached when
            // its parent Upload item is enabled, and that depends on ControlWrite.
            var cmiServiceReportUpload = new ToolStripMenuItem(@"Service Report", null, UploadServiceReport)
            {
                Name = @"UploadServiceReport"
            };
            var cmiUpload = new ToolStripMenuItem(@"Upload")
            {
                Name = @"Upload"
            };
            cmiUpload.DropDownItems.Add(cmiCommUpload);
            cmiUpload.DropDownItems.Add(cmiServiceReportUpload);

            // The Enabled value given here is replaced further down by rtusHasWritePermission,
            // which also requires ControlWrite.
            var cmiBuild = new ToolStripMenuItem(@"&Build", Resources.Build16_16, Build)
            {
                Name = @"Build",
                Enabled = ToolboxApplication.IsaGrafInstalled
            };
            // Restart is enabled by RtuWrite alone, like the downloads, not by ControlWrite.
            var cmiWarmStart = new ToolStripMenuItem(@"Restart", null, WarmStartRTU)
            {
                Name = @"WarmStartRTU",
                Enabled = permitWithAuthentication
            };

            var cmiTools = new ToolStripMenuItem(@"Tools")
            {
                Name = @"Tools"
            };
            // The name "Separator7" is kept exactly as written, in case other code looks items up
            // by name.
            var cmiSeparator5 = new ToolStripSeparator {Name = @"Separator7"};
            var cmiLocate = new ToolStripMenuItem(@"&Locate", null, Locate) {Name = @"Locate"};

            cmiTools.DropDownItems.Add(cmiIsaGraf);
            cmiTools.DropDownItems.Add(cmiBuild);
            cmiTools.DropDownItems.Add(new ToolStripSeparator());
            cmiTools.DropDownItems.Add(cmiDownload);
            cmiTools.DropDownItems.Add(cmiUpload);
            cmiTools.DropDownItems.Add(new ToolStripSeparator());
            cmiTools.DropDownItems.Add(cmiWarmStart);

            cmenu.Items.Add(new ToolStripSeparator());
            cmenu.Items.Add(cmiCut);
            cmenu.Items.Add(cmiCopy);
            cmenu.Items.Add(new ToolStripSeparator());
            cmenu.Items.Add(cmiDelete);
            cmenu.Items.Add(cmiRename);
            cmenu.Items.Add(new ToolStripSeparator());
            cmenu.Items.Add(cmiTools);
            cmenu.Items.Add(new ToolStripSeparator());
            cmenu.Items.Add(cmiProperties);
            cmenu.Items.Add(cmiStatus);
            cmenu.Items.Add(cmiSeparator5);
            cmenu.Items.Add(cmiLocate);

            // Update menu items.
            var rtusHasWritePermission = (ToolboxApplication.IsaGrafInstalled &&
                                          accessController.HasPermission(PermissionID.ControlWrite));
            cmiIsaGraf.Enabled = rtusHasWritePermission;
            cmiBuild.Enabled = rtusHasWritePermission;
            cmiUpload.Enabled = rtusHasWritePermission;
            cmiCut.Enabled = rtusHasWritePermission;
            cmiCopy.Enabled = rtusHasWritePermission;
            cmiDelete.Enabled = rtusHasWritePermission;
            cmiRename.Enabled = rtusHasWritePermission;
            cmiCommUpload.Enabled = rtusHasWritePermission;
            cmiProperties.Enabled = true;
        }

        /// <summary>
        ///     Add a default device into the collection.
        /// </summary>
        /// <returns>New device cast to Device type if added, null otherwise.</returns>
        public Device AddDefaultDevice(int parentId, IAccessControl accessController,
            ICompletedListener<IIsaGrafDataSet> listener)
        {
            // Returns null both when the permission check fails and when the properties dialog is
            // cancelled.
            _logger.Debug("Adding default RTU");

            if (!UserHasPermission(PermissionID.ControlWrite))
            {
                return null;
            }

            // A new model is taken from the legacy store before the user confirms anything, so the
            // cancel branch below must delete it again.
            var model = _legacyInterop.Rtus.GetNew();

            // The row is created but not added to DeviceTable until the dialog is accepted, so a
            // cancelled dialog leaves the table unchanged.
            var newRow = DeviceTable.NewRow();
            // This first Rtu only supplies the defaults and runs the properties dialog. After
            // confirmation it is replaced by the typed object from NewRtuObject.
            Rtu rtu = new Rtu(Project, newRow, _dictionaryChangedListener, _portConfigDialogFactory, _contextService, _legacyInterop, _logger, _subscriptionService, model, _modules, _parent, Project.Navigation, _getSystem, _selectByDiscoveryController, _rtuLoader, _dispatcher);
            // The name is made unique in the project, with 64 passed as a limit, and starts from
            // "New RTU". The number also comes from UniqueNumber.
            rtu.Name = UniqueName("New RTU", 64, Project);
            rtu.Number = UniqueNumber();
            rtu.ParentId = parentId;
            rtu.RtuType = RtuTypes.Cp30;
            // The fixed SysID value is copied unchanged into the new RTU.
            rtu.SysID = 174;
            rtu.GroupId = parentId;
            if (rtu.OpenNewProperties(accessController))
            {
                // Primary redundancy is set on the root form before the row is added and the
                // processor-dependent steps run.
                ToolboxApplication.RootForm.SetRedundancy(RedundancyLevel.Primary);
                DeviceTable.Rows.Add(newRow);

                // The same new Guid is stored both as the RTU's "id" parameter and on the model,
                // which keeps the two linked.
                var rtuId = Guid.NewGuid();
                rtu.SetParam("id", rtuId);
                model.Id = rtuId;

                Project.Modules.IncEditCount();

                // NewRtuObject picks RtuCp30 or RtuG30SA from the row's RTUType column, so the
                // RtuType chosen in the dialog decides the final class. If the type is unknown,
                // the result is null.
                rtu = NewRtuObject(Project, newRow, model);
                _rtus.AddLast(rtu);

                // The steps that follow depend on one another in order. Default parameters are set
                // first. The backplane needs NumSlots. The preinstalled modules feed
                // IsaGraf.DoInit. The protocols need the primary processor id, and the legacy
                // model is refreshed in between.
                AddDefaultDeviceSettings(rtu);
                AddBackplane(newRow, rtu.NumSlots);
                var modules = Project.Modules.AddPreInstalledModules(rtu.RtuType, rtu.Id);
                _legacyInterop.Rtus.UpdateFrom(rtu);

                var processorId = rtu.GetProcessorId(RedundancyLevel.Primary);
                Project.Protocols.AddPreInstalledProtocols(rtu.Id, processorId, rtu);

                rtu.IsaGraf.DoInit(modules, listener);
                rtu.CalcNumProcessors(); // Calculate after IsaGraf.DoInit because that's what creates the backup processors.

                // This second refresh happens after DoInit and CalcNumProcessors, so the model
                // sees the processor count just calculated.
                _legacyInterop.Rtus.UpdateFrom(rtu);
            }
            else
            {
                _legacyInterop.Rtus.Delete(model);
                // Cancelling moves NextDeviceIndex back by one and returns null in place of the
                // dialog RTU.
                NextDeviceIndex--;
                rtu = null;
            }
            return rtu;
        }

        /// <summary>
        ///     Add a Device that is from IsaGraf.
        /// </summary>
        /// <param name="groupId">The Group under which to place this device.</param>
        /// <param name="rtuName">Name of this device.</param>
        /// <param name="rtuNumber">The variable number of this device.</param>
        /// <param name="rtuSysID">The clientversion+datapointcount value of this device.</param>
        /// <returns>The added device on success, null otherwise.</returns>
        public Rtu AddImportedRTU(int groupId, RtuTypes rtuType, string rtuName, int rtuNumber, int rtuSysID)
        {
            // Unlike AddDefaultDevice, this path has no permission check and no dialog. It adds no
            // modules or protocols, and it does not set up the ISaGRAF project.
            var model = _legacyInterop.Rtus.GetNew();

            var rtuRow = DeviceTable.NewRow();
            var rtu = new Rtu(Project, rtuRow, _dictionaryChangedListener, _portConfigDialogFactory,
                _contextService, _legacyInterop, _logger, _subscriptionService, model, _modules, _parent,
                Project.Navigation, _getSystem, _selectByDiscoveryController, _rtuLoader, _dispatcher);
            rtu.GroupId = groupId;
            rtu.ParentId = groupId;
            rtu.Name = rtuName;
            rtu.Number = rtuNumber;
            rtu.RtuType = rtuType;
            rtu.SysID = rtuSysID;

            // The row has to be in DeviceTable, with its type already set, before NewRtuObject
            // reads its RTUID and RTUType columns just below.
            DeviceTable.Rows.Add(rtuRow);

            rtu = NewRtuObject(Project, rtuRow, model);

            // Backplane slots are sized from the typed RTU's NumSlots. The RTU is added to the
            // list only after the backplane exists.
            AddBackplane(rtuRow, rtu.NumSlots);
            _rtus.AddLast(rtu);
            return rtu;
        }

        /// <summary>
        /// Creates the ISaGRAF project for the primary processor, and for the redundant one when
        /// the RTU has more than one processor. Each dataset found is marked Loaded if its project
        /// was created and Unloaded if not.
        /// </summary>
        public static void AddImportedRtuIsaGraf(Rtu rtu)
        {
            var projectCreated = false;
            projectCreated = rtu.IsaGraf.CreateProject(RedundancyLevel.Primary);
            var primaryDataset = rtu.IsaGraf.FindIsaDataSet(RedundancyLevel.Primary);
            // If no dataset exists for a level, that level is skipped and its load state is left
            // as it was.
            if (primaryDataset != null)
            {
                if (projectCreated)
                {
                    primaryDataset.LoadState = LoadState.Loaded;
                }
                else
                {
                    primaryDataset.LoadState = LoadState.Unloaded;
                }
            }

            // The redundant project is only attempted for multi-processor RTUs. projectCreated is
            // reused, so the primary result is overwritten here.
            if (rtu.HasMultipleProcessors)
            {
                projectCreated = rtu.IsaGraf.CreateProject(RedundancyLevel.Redundant);
                var redundantDataset = rtu.IsaGraf.FindIsaDataSet(RedundancyLevel.Redundant);
                if (redundantDataset != null)
                {
                    if (projectCreated)
                    {
                        redundantDataset.LoadState = LoadState.Loaded;
                    }
                    else
                    {
                        redundantDataset.LoadState = LoadState.Unloaded;
                    }
                }
            }
        }

        public void Clear()
        {
            // This is needed because removing the RTU disposes it which results in the RTU being
            // removed from the _rtus list and so a call to RemoveRTU would then throw.
            while (_rtus.Count > 0)
            {
                // Each pass takes the first table row and removes the matching RTU from the list
                // before deleting it, so the loop ends when the list is empty.
                var row = DeviceTable.Rows[0];
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                {
                    var id = (int) row["RTUID"];
                    var rtu = FindRtu(id);
                    if (rtu != null)
                    {
                        _rtus.Remove(rtu);
                        rtu.Delete();
                    }
                }
            }
            // This call leaves the list empty even if an RTU was removed some other way during the
            // loop.
            _rtus.Clear();
        }

        /// <summary>
        /// Hides the base enumerator. It first walks every non-deleted row in DeviceTable and
        /// creates an Rtu through NewRtu for any row whose RTUID has no live RTU, then enumerates
        /// the list.
        /// </summary>
        public new IEnumerator<Rtu> GetEnumerator()
        {
            // The lock covers only the top-up pass and the creation of the enumerator. The
            // iteration that follows runs after the lock has been released.
            lock (this)
            {
                Rtu rtu = null;
                foreach (DataRow row in DeviceTable.Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                    {
                        var id = (int) row["RTUID"];
                        rtu = FindRtu(id);
                        if (rtu == null)
                        {
                            rtu = NewRtu(row, true);
                        }
                    }
                }
                return _rtus.GetEnumerator();
            }
        }

        /// <summary>
        ///     Generate the context menu for an RTU.
        /// </summary>
        /// <returns>The menu that can be used as an RTU's context menu.</returns>
        public ContextMenuStrip MakeRtuContextMenuStrip(RtuTypes rtuType, IAccessControl accessController)
        {
            // Project-level items such as New Module are added first, and the shared RTU commands
            // after them.
            var cmenu = new ContextMenuStrip();
            AddProjectMenuItems(cmenu, rtuType, accessController);
            AddBasicMenuItems(cmenu, accessController);
            return cmenu;
        }

        /// <summary>
        /// Returns null for a null or deleted row. Otherwise it always returns a new typed Rtu,
        /// even when one with the same Id is already listed and this object is not added.
        /// </summary>
        public Rtu NewRtu(DataRow row, bool newRtu)
        {
            Rtu rtu = null;
            if (row != null && row.RowState != DataRowState.Deleted)
            {
                rtu = NewRtuObject(Project, row, null);
                try
                {
                    // The duplicate check skips deleted entries, so a row whose earlier RTU is
                    // flagged Deleted gets a fresh entry.
                    if (FindRtu(rtu.Id) == null)
                    {
                        _rtus.AddLast(rtu);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while checking or adding is only logged. The RTU is still set up
                    // and returned.
                    _logger.ErrorException("Exception thrown while creating RTU.", ex);
                }

                // newRtu is passed straight to the ISaGRAF setup. GetEnumerator passes true.
                rtu.IsaGraf.Setup(newRtu);
            }
            return rtu;
        }

        /// <summary>
        /// Does nothing when no RTU is selected.
        /// </summary>
        public void OpenProperties(IAccessControl accessController)
        {
            if (SelectedRtu != null)
            {
                SelectedRtu.OpenProperties(accessController);
            }
        }

        public void OpenStatus()
        {
            if (SelectedRtu != null)
            {
                SelectedRtu.OpenStatus();
            }
        }

        /// <summary>
        /// Checks a single permission by wrapping it in a one-element array for the project's
        /// authentication check.
        /// </summary>
        bool UserHasPermission(PermissionID soughtPermission)
        {
            return Project.Authentication.NotifyIfUserMayPerformOperation(new[] { soughtPermission });
        }

        /// <summary>
        ///     Adds "New Card" Menu Item (for Fox) or "New Module" (for non-fox)
        /// </summary>
        void AddProjectMenuItems(ContextMenuStrip cmenu, RtuTypes rtuType, IAccessControl accessController)
        {
            // Update menu item enabledness
            var isReadAllowed = accessController.HasPermission(PermissionID.ControlWrite) &&
                                ToolboxApplication.IsaGrafInstalled;

            // Fox RTUs are labelled "New Card" and all other types "New Module". Only Cp30 gets
            // its own icon; every other type uses the ports icon.
            var cmiNew =
                new ToolStripMenuItem((rtuType == RtuTypes.Fox) ? @"&New Card" : @"&New Module",
                    rtuType == RtuTypes.Cp30
                        ? Resources.cp30
                        : Resources.PortsIcon.ToBitmap(),
                    NewModule) { Name = @"New" };
            cmiNew.Enabled = isReadAllowed;
            cmenu.Items.Add(cmiNew);
        }

        /// <summary>
        /// The download handlers are static and call the presenter directly with null, not through
        /// the command queue.
        /// </summary>
        static void DownloadConfigLogic(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Presenter.DownloadConfigLogic(null);
        }

        static void DownloadConfigLogicProject(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Presenter.DownloadConfigLogicProject(null);
        }

        static void DownloadConfiguration(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Presenter.DownloadConfig(null);
        }

        static void DownloadFirmware(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Presenter.DownloadFirmware(null);
        }

        static void DownloadLogic(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Presenter.DownloadLogic(null);
        }

        /// <summary>
        /// A model passed in is refreshed from the row. Without one, the model is looked up by the
        /// row's RTUID, which is the path used when loading existing rows.
        /// </summary>
        Rtu NewRtuObject(ToolboxProject proj, DataRow row, IRtuModel model)
        {
            var id = (int) row["RTUID"];
            if (model != null)
            {
                model.OnChange(row);
            }
            else
            {
                model = _legacyInterop.Rtus.GetById(id);
            }
            var rtuType = (int) row["RTUType"];
            Rtu rtu = null;
            switch (rtuType)
            {
                case (int) RtuTypes.Cp30:
                    rtu = new RtuCp30(proj, row, _dictionaryChangedListener, _portConfigDialogFactory, _contextService,
                        _legacyInterop, _subscriptionService, model, _modules, _parent, _getSystem,
                        _selectByDiscoveryController, _rtuLoader, _dispatcher, _logger);
                    break;
                case (int) RtuTypes.Fox:
                    rtu = new RtuG30SA(proj, row, _dictionaryChangedListener, _portConfigDialogFactory, _contextService,
                        _legacyInterop, _subscriptionService, model, _modules, _parent, _getSystem,
                        _selectByDiscoveryController, _rtuLoader, _dispatcher, _logger);
                    break;
                // An unknown RTUType raises a debug assertion and returns null. Callers that then
                // use the result without checking will fail.
                default:
                    DebugUtil.Assert(false, @"Unknown RTU type");
                    break;
            }

            return rtu;
        }

        static void UploadServiceReport(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.UploadServiceReport();
        }

        static void UploadConfig(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.UploadRTUConfig();
        }

        static void WarmStartRTU(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.RestartRTU(false);
        }

        /// <summary>
        /// Creates one backplane row linked to the RTU row, then one slot row per slot numbered
        /// from zero. For example, numSlots 4 gives slots 0, 1, 2 and 3, and numSlots 0 gives a
        /// backplane with no slots.
        /// </summary>
        void AddBackplane(DataRow RTUrow, int numSlots)
        {
            // The project is locked while rows are added to the backplane and slot tables, so
            // concurrent writers that lock Project are shut out.
            lock (Project)
            {
                var drow = Project.Database.TblBp.NewRow();
                drow["RTUID"] = Convert.ToInt32(RTUrow["RTUID"]);
                drow.SetParentRow(RTUrow);

                Project.Database.TblBp.Rows.Add(drow);

                // BPID is read only after the row has been added, so it is the value the table
                // holds at that point. The slot rows and the legacy backplane use it.
                var bpId = Convert.ToInt32(drow["BPID"]);

                var backPlane = _legacyInterop.BackPlanes.OnNew(bpId, drow);

                for (var slotNumber = 0; slotNumber < numSlots; slotNumber++)
                {
                    var row = Project.Database.TblSlot.NewRow();
                    row["BPID"] = bpId;
                    row["SlotNumber"] = slotNumber;

                    Project.Database.TblSlot.Rows.Add(row);

                    // SlotID is read after Add in the same way. Each legacy slot is attached to
                    // the backplane created above.
                    var slot = _legacyInterop.Slots.OnNew((int)row["SlotID"], row);
                    slot.BackPlane = backPlane;
                }
            }
        }

        static void AddDefaultDeviceSettings(Rtu rtu)
        {
            // Only Fox RTUs get default settings here: three display string parameters. Other
            // types get none.
            switch (rtu.RtuType)
            {
                case RtuTypes.Fox:
                    rtu.SetParam("DisplayString1", "");
                    rtu.SetParam("DisplayString2", "");
                    rtu.SetParam("DisplayString3", "");
                    break;
            }
        }

        /// <summary>
        /// The queued handlers in this group, Build, Copy, Cut, Delete and New Module, go through
        /// Invoke at Normal priority rather than running at once.
        /// </summary>
        void Build(object sender, EventArgs e)
        {
            Invoke(ToolboxApplication.RootForm.Build, CommandQueuePriority.Normal);
        }

        void CopyRtu(object sender, EventArgs e)
        {
            Invoke(ToolboxApplication.RootForm.Presenter.CopyRtu, CommandQueuePriority.Normal);
        }

        void CutRtu(object sender, EventArgs e)
        {
            Invoke(ToolboxApplication.RootForm.Presenter.CutRtu, CommandQueuePriority.Normal);
        }

        void DeleteRtuFromProject(object sender, EventArgs args)
        {
            Invoke(ToolboxApplication.RootForm.Presenter.DeleteRtu, CommandQueuePriority.Normal);
        }

        static void Locate(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Locate();
        }

        /// <summary>
        /// Queues the action on the project's command queue with the project and an empty label. It
        /// reads Project.CommandQueue each time rather than the _commandQueue field.
        /// </summary>
        void Invoke(Action action, CommandQueuePriority priority)
        {
            Project.CommandQueue.Invoke(Project, action, priority, "");
        }

        void NewModule(object sender, EventArgs e)
        {
            Invoke(ToolboxApplication.RootForm.NewModule, CommandQueuePriority.Normal);
        }

        /// <summary>
        /// Runs directly on the presenter with null, without queueing.
        /// </summary>
        void OpenISaGRAF(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Presenter.OpenISaGRAF(null);
        }

        /// <summary>
        /// Serves the Properties menu item. It opens properties through the root form's current
        /// RTU, not through SelectedRtu, which the overload taking an IAccessControl uses.
        /// </summary>
        static void OpenProperties(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.OpenPropertiesForCurrentRtu();
        }

        void OpenStatus(object sender, EventArgs e)
        {
            OpenStatus();
        }

        void Rename(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Rename();
        }

        /// <summary>
        /// The base class reads device names through this override; here it takes the row's "Name"
        /// column as a string.
        /// </summary>
        protected override string GetName(DataRow row)
        {
            return (string) row["Name"];
        }

        /// <summary>
        /// Numbers come from the "RTUAddress" column through Device.GetDeviceNumber, which can
        /// return null.
        /// </summary>
        protected override int? GetNumber(DataRow row)
        {
            return Device.GetDeviceNumber("RTUAddress", row);
        }
    }
}
