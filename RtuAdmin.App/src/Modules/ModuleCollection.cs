/*
 * Manages the module rows of a project's device table: it creates modules through a dialog, from
 * imports or as pre-installed defaults, looks them up by RTU, slot and component or type, deletes
 * them, edits their properties and opens their status. Each Module object is built fresh from a
 * DataRow plus a legacy component model, and the module type picks the subclass. Lookups go
 * through a ModuleCache and a one-entry memo. IncEditCount clears both, and the add and edit paths
 * call it directly or through Project.Modules. Context-menu handlers use the access controller
 * captured when the menu is built, and deletion runs on the project's command queue.
 */
namespace RtuAdmin.App.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using Framework;
    using Framework.Binding;
    using Framework.LegacyInterop;
    using Framework.ModelLayer;
    using Framework.ModelLayer.Models;
    using Framework.ModelLayer.Repositories;
    using Framework.ModelLayer.Repositories.Security;
    using Framework.ProtocolDrivers;
    using Framework.Security.RBAC;
    using Framework.Synchronisation;

    using Components;

    using Framework.DataLayer;
    using Framework.DataLayer.AccessDb.Entities;

    using IsaGrafCs;
    using Properties;
    using Utilities;
    using Views;
    using Views.Ports;

    using IEntity = Framework.DataLayer.IEntity;

    public class ModuleCollection : DeviceCollection, IModuleCollection
    {
        /// <summary>
        /// Module types that IsDeleteable refuses to delete unless the owning RTU has multiple
        /// processors.
        /// </summary>
        private static readonly RTUModuleType[] UNDELETEABLE =
        {
            RTUModuleType.cp30Cp,
            RTUModuleType.G30Base_Cp,
            RTUModuleType.G30Base_Cp_B,
            RTUModuleType.G30SA_Base_RTUBase_CPUBase
        };

        /// <summary>
        /// Shared logger passed to every Module, Cp30Module and G30Module built here, separate from
        /// the instance _logger.
        /// </summary>
        private static readonly global::Zalnemex.Utilities.Logging.ILogger StaticLogger =
            global::Zalnemex.Utilities.Logging.ZenmezoLogger.GetRootLogger("Static.Modules");

        /// <summary>
        /// Modules keyed by slot number, component number and RTU id. FindModules fills it and
        /// IncEditCount empties it.
        /// </summary>
        private readonly ModuleCache _cache = new ModuleCache();

        /// <summary>
        /// Not used directly here; it is handed to ShowModuleStatusCommand when a module status is
        /// shown.
        /// </summary>
        private readonly Func<NDependencyInjection.interfaces.ISystemDefinition> _getSystem;

        private readonly ILegacyEntitiesInterop _legacyInterop;

        private readonly IChangedBroadcaster<ILifecycleScope> _lifecycleScope;

        private readonly global::Zalnemex.Utilities.Logging.ILogger _logger;

        private readonly IOwningWindow _parent;

        private readonly PortConfigDialogFactory _portConfigDialogFactory;

        /// <summary>
        /// Set only by MakeModuleContextMenuStrip. The Delete and Properties menu handlers read it,
        /// so the menu must be built before those handlers run.
        /// </summary>
        private IAccessControl _accessController;

        /// <summary>
        /// Result of the last type-based FindModule lookup, together with the three fields below.
        /// It is reused only while it is non-null, so a lookup that found nothing is searched again
        /// next time.
        /// </summary>
        private Module _prevModule;

        private int _prevRtuId;

        private RTUModuleType _prevModuleType = RTUModuleType.cp30Cp;

        /// <summary>
        /// Starts at -1, which never matches a lookup, because FindModule returns early for
        /// negative slots before it checks the memo. In the same way, the initial _prevRtuId of 0
        /// is excluded by the rtuId == 0 check.
        /// </summary>
        private int _prevSlotNum = -1;

        public ModuleCollection(
            DataTable devTable,
            DataTable paramTable,
            ToolboxProject tbproject,
            PortConfigDialogFactory portConfigDialogFactory,
            ILegacyEntitiesInterop legacyInterop,
            Func<NDependencyInjection.interfaces.ISystemDefinition> getSystem,
            IOwningWindow parent,
            IChangedBroadcaster<ILifecycleScope> lifecycleScope,
            global::Zalnemex.Utilities.Logging.ILogger logger)
            : base(devTable, paramTable, tbproject)
        {
            _portConfigDialogFactory = portConfigDialogFactory;
            _legacyInterop = legacyInterop;
            _getSystem = getSystem;
            _parent = parent;
            _lifecycleScope = lifecycleScope;
            _logger = logger;
        }

        /// <summary>
        /// Incremented only by IncEditCount, so it counts cache invalidations rather than distinct
        /// edits.
        /// </summary>
        public int EditCount { get; private set; }

        public Module SelectedModule
        {
            // Casts the base selection, so the getter throws if SelectedDevice holds a device that
            // is not a Module.
            get { return (Module) SelectedDevice; }
            set { SelectedDevice = value; }
        }

        #region IModuleCollection Members

        /// <summary>
        /// Entry point for adding a module to an RTU by id. The permission check comes before the
        /// RTU lookup, so a user without Modify permission never reaches the dialog.
        /// </summary>
        public void AddDevice(int rtuId, IAccessControl accessController)
        {
            if (!UserHasPermission(PermissionID.Modify))
            {
                return;
            }

            var rtu = Project.Rtus.FindRtu(rtuId);
            AddDevice(rtu, accessController);
        }

        /// <summary>
        ///     Used while loading G30 rtus from file.
        /// </summary>
        /// <param name="modType">The module type.</param>
        /// <param name="componentNumber">The component number.</param>
        /// <param name="slotNumber">The slot number.</param>
        /// <param name="rtuid">The rtu id.</param>
        /// <returns>The added module.</returns>
        public Module AddImportedModule(RTUModuleType modType, int componentNumber, int slotNumber, int rtuid)
        {
            // Despite the method name, this turns a slot number into a SlotID, and 0 means the RTU
            // has no such slot.
            int slotId = SlotIdToSlotNum(slotNumber, rtuid);

            // Returns null when the slot does not exist or modType is not a defined enum value, so
            // an unknown type read from a file adds no row.
            if (slotId != 0 && Enum.IsDefined(typeof(RTUModuleType), modType))
            {
                // Called before and after the row is added, so any lookup made in between cannot
                // reuse a stale cached module.
                Project.Modules.IncEditCount();

                lock (Project)
                {
                    // All module properties are set on the detached row before it is added to
                    // DeviceTable.
                    DataRow devRow = DeviceTable.NewRow();

                    Module mod = NewModule(Project, devRow, rtuid, modType, slotId);
                    mod.Name = Project.CompClass.GetName(modType);
                    mod.Number = componentNumber;
                    mod.Description = Project.CompClass.GetCompDesc(modType);
                    mod.ParentId = slotId;

                    DeviceTable.Rows.Add(devRow);
                    Project.Modules.IncEditCount();

                    return mod;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the default modules for a new RTU. A plain RTU gets cp30Cp in slot 1 and CPUBase
        /// in slot 0. A G30_SA gets three modules in slot 0, with component numbers 0, 0 and 2.
        /// Other RTU types return null, and any entry can be null if its slot is missing.
        /// </summary>
        public Module[] AddPreInstalledModules(RtuTypes RTUType, int RTUID)
        {
            Module[] modules = null;

            switch (RTUType)
            {
                case RtuTypes.RTU:
                    modules = new Module[2];
                    modules[0] = (Module) AddPreInstalledModule(RTUModuleType.cp30Cp, 0, 1, RTUID);
                    modules[1] = (Module) AddPreInstalledModule(RTUModuleType.CPUBase, 0, 0, RTUID);
                    break;
                case RtuTypes.G30_SA:
                    modules = new Module[3];
                    modules[0] = (Module) AddPreInstalledModule(RTUModuleType.G30Base_Cp_B, 0, 0, RTUID);
                    modules[1] = (Module) AddPreInstalledModule(RTUModuleType.G30Base_Cp, 0, 0, RTUID);
                    modules[2] = (Module) AddPreInstalledModule(RTUModuleType.PS30ACDC, 2, 0, RTUID);
                    break;
            }
            return modules;
        }

        /// <summary>
        /// Gives newProcessorId a copy of every parameter row whose Name ends in "." plus
        /// oldProcessorId. The target's existing rows are deleted first, so the copies replace them
        /// instead of sitting beside them.
        /// </summary>
        public void CopyParamsToProcessorId(int oldProcessorId, int newProcessorId)
        {
            if (oldProcessorId == newProcessorId)
            {
                return;
            }

            // Both selections are taken before anything changes, so the deletes below cannot
            // affect which source rows get copied.
            DataRow[] rows = ParamTable.Select("Name like '%." + oldProcessorId + "'");
            DataRow[] trows = ParamTable.Select("Name like '%." + newProcessorId + "'");
            foreach (DataRow row in trows)
            {
                row.Delete();
            }

            int oldIdLength = oldProcessorId.ToString().Length;
            foreach (DataRow row in rows)
            {
                string name = (string) row["Name"];
                // Replaces only the trailing id digits. For example, with old id 12 and new id 7,
                // "Gain.12" loses its last 2 characters and becomes "Gain.7".
                string newName = name.Substring(0, name.Length - oldIdLength) + newProcessorId;

                DataRow newRow = ParamTable.NewRow();
                // The copied row keeps the source row's ID value; only Name changes.
                newRow["ID"] = row["ID"];
                newRow["Name"] = newName;
                newRow["Val"] = row["Val"];

                ParamTable.Rows.Add(newRow);
            }

            Project.Modules.IncEditCount();
        }

        /// <summary>
        /// Must run on the project's command queue, as the assert checks. The menu handler
        /// DeleteModule(sender, args) queues it with user-command priority.
        /// </summary>
        public void DeleteModule()
        {
            Project.AssertRunningFromCommandQueue();
            Module mod = SelectedModule;
            if (mod != null)
            {
                // premature exit making sure that the selected module refers to a relevant rtu type
                try
                {
                    // Uses the access controller captured when the context menu was built, not one
                    // passed in.
                    if (!IsDeleteable(mod, _accessController))
                    {
                        return;
                    }

                    Module delMod = SelectedModule;
                    // The selection is cleared before Delete, so the selection no longer points at
                    // the module being removed.
                    SelectedModule = null;

                    delMod.Delete();
                    ToolboxApplication.RootForm.ReloadCurrentWorkSpaceCtrl();
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Exception while deleting module.", ex);
                    // The error box is posted with BeginInvoke to the owning window's dispatcher,
                    // because this code runs on the command queue rather than the UI thread.
                    _parent.Dispatcher.BeginInvoke(() => MessageBox.Show(_parent,
                                                                         "Error while deleting module.",
                                                                         ToolboxApplication.PROGRAMNAME,
                                                                         MessageBoxButtons.OK,
                                                                         MessageBoxIcon.Error));
                }
            }
        }

        /// <summary>
        /// Looks up one module by component number within a slot. A cache hit is returned directly.
        /// Otherwise FindModules scans the slot and refills the cache along the way. Zero RTU ids
        /// and negative slot or component numbers return null.
        /// </summary>
        public Module FindModule(int rtuId, int slotNum, int componentNum)
        {
            if (rtuId == 0 || slotNum < 0 || componentNum < 0)
            {
                return null;
            }

            Module module = _cache.GetModule(slotNum, componentNum, rtuId);
            if (module == null)
            {
                var modules = FindModules(rtuId, slotNum);
                var searchResult = new LinkedList<Module>();

                foreach (Module mod in modules)
                {
                    if (mod.ComponentNumber == componentNum)
                    {
                        searchResult.AddLast(mod);
                    }
                }

                // With one match, that module is returned. With several, the first card wins, and
                // if none is a card the result stays null. With none, the loop does nothing and
                // null is returned.
                if (searchResult.Count == 1)
                {
                    module = searchResult.First.Value;
                }
                else
                {
                    foreach (Module mod in searchResult)
                    {
                        //Prefer to return a card over a type component.
                        if (mod.IsCard())
                        {
                            module = mod;
                            break;
                        }
                    }
                }
            }

            return module;
        }

        /// <summary>
        /// Returns the first module in the slot whose Type equals moduleType, or null. Repeating
        /// the previous successful lookup returns the memoised module without scanning the tables.
        /// </summary>
        public Module FindModule(int rtuId, int slotNum, RTUModuleType moduleType)
        {
            if (rtuId == 0 || slotNum < 0)
            {
                return null;
            }

            if (rtuId == _prevRtuId && slotNum == _prevSlotNum && moduleType == _prevModuleType && _prevModule != null)
            {
                return _prevModule;
            }
            Module result = null;
            LinkedList<Module> modules = FindModules(rtuId, slotNum);
            foreach (Module mod in modules)
            {
                if (mod.Type == moduleType)
                {
                    result = mod;
                    break;
                }
            }

            // The memo is cleared by IncEditCount, so after a module is deleted or moved the
            // lookup is searched again.
            _prevRtuId = rtuId;
            _prevSlotNum = slotNum;
            _prevModuleType = moduleType;
            _prevModule = result;

            return result;
        }

        /// <summary>
        /// Resolves the slot through the tables. The first backplane row for the RTU gives BPID,
        /// and BPID plus the slot number give SlotId. It then collects every non-deleted device row
        /// in that slot that belongs to rtuId. Each hit becomes a new Module and is also stored in
        /// _cache.
        /// </summary>
        public LinkedList<Module> FindModules(int rtuId, int slotNum)
        {
            int slotId = 0;
            LinkedList<Module> modules = new LinkedList<Module>();
            DataRow[] bprows = Project.Database.TblBp.Select("RTUID = " + rtuId, "", DataViewRowState.CurrentRows);

            if (bprows == null || bprows.Length == 0)
            {
                // An RTU with no backplane row has no slots, so the result is an empty list.
                return modules;
            }

            int bpId = (int) bprows[0]["BPID"];

            DataRow[] rows = Project.Database.TblSlot.Select("SlotNumber = " + slotNum + " AND BPID = " + bpId,
                                                             "",
                                                             DataViewRowState.CurrentRows);
            if (rows != null && rows.Length > 0)
            {
                // If no slot row matches, slotId stays 0, and only device rows whose SlotID is 0
                // are collected below.
                slotId = (int) rows[0]["SlotId"];
            }

            foreach (DataRow dr in DeviceTable.Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }

                var id = (int) dr["ComponentID"];
                var rowSlotId = (int) dr["SlotID"];

                if (rowSlotId != slotId)
                {
                    continue;
                }

                // The SlotID check alone is not enough, so the owning RTU is resolved from the
                // component id and compared as well.
                int rtuid = Project.ComponentIdToRtuId(id);
                if (rtuid != rtuId)
                {
                    continue;
                }

                Module mod = GetModule(id, rtuid);
                var componentNum = mod.Number.Value;

                _cache.AddModule(slotNum, componentNum, rtuId, mod);

                if (mod != null)
                {
                    modules.AddLast(mod);
                }
            }

            return modules;
        }

        /// <summary>
        /// Returns the first port whose ConfigName equals portPos using a case-sensitive ordinal
        /// comparison, or null if none matches.
        /// </summary>
        public IPortModel FindPortData(string portPos, IPortModel[] ports)
        {
            foreach (var dr in ports)
            {
                if (dr.ConfigName.Equals(portPos))
                {
                    return dr;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the module through GetModule(project, row), which does not pass an RTU id to the
        /// constructor. Each call creates a new Module object for the row.
        /// </summary>
        public Module GetModule(int componentId)
        {
            Module mod = null;
            DataRow devRow = GetRow(componentId);

            if (devRow != null)
            {
                mod = GetModule(Project, devRow);
            }

            return mod;
        }

        /// <summary>
        /// Like GetModule(int), but it builds through NewModule with the given RTU id. FindModules
        /// uses this overload.
        /// </summary>
        public Module GetModule(int componentId, int rtuId)
        {
            Module mod = null;
            DataRow devRow = GetRow(componentId);

            if (devRow != null)
            {
                mod = NewModule(Project, devRow, rtuId);
            }

            return mod;
        }

        /// <summary>
        /// For G30_SA RTUs, the icon from G30ModuleInfo takes priority. Otherwise, or if that
        /// returns null, the switch maps groups of module types to shared resources, and unlisted
        /// types return null.
        /// </summary>
        public static Icon GetModuleImage(RtuTypes rtuType, RTUModuleType ModType)
        {
            Icon icon = null;

            if (rtuType == RtuTypes.G30_SA)
            {
                icon = G30SA.G30ModuleInfo.GetIcon(ModType);
            }

            if (icon != null)
            {
                return icon;
            }

            Icon bmp = null;
            switch (ModType)
            {
                case RTUModuleType.I8:
                case RTUModuleType.I8RelInput:
                case RTUModuleType.I24:
                case RTUModuleType.I24Input:
                case RTUModuleType.I24A:
                    bmp = Resources.InputModuleIcon;
                    break;

                case RTUModuleType.O8:
                case RTUModuleType.O8Relay:
                case RTUModuleType.O24:
                case RTUModuleType.O24Output:
                    bmp = Resources.OutputModuleIcon;
                    break;

                case RTUModuleType.MIXTYPES:
                case RTUModuleType.MIXTYPES_CURRENTLOOP:
                case RTUModuleType.MIXTYPES_CURRENTLOOP43:
                case RTUModuleType.G30DNP_Cp:
                    bmp = Resources.MultiIOIcon;
                    break;

                case RTUModuleType.CPUBase:
                    bmp = Resources.PS11Icon;
                    break;

                case RTUModuleType.cp30Cp:
                    bmp = Resources.cp30Icon;
                    break;

                case RTUModuleType.G30AC_DI16_DO7:
                case RTUModuleType.G30AO4_AI8:
                case RTUModuleType.G30DC_DI16_DO7:
                    bmp = Resources.MC30Icon;
                    break;
            }

            if (bmp != null)
            {
                // Returns a new 16x16 Icon built from the resource rather than the resource
                // itself.
                return new Icon(bmp, 16, 16);
            }
            return null;
        }

        /// <summary>
        /// Splits a comma-separated string into integers and silently drops parts that do not
        /// parse. For example, "3,x,,7" gives [3, 7], and a trailing comma ends the loop without
        /// adding an entry.
        /// </summary>
        public List<int> GetRouteProtocolList(string protocols)
        {
            var list = new List<int>();
            while (protocols.Length != 0)
            {
                string strVal;
                int index = protocols.IndexOf(",");

                if (index == -1)
                {
                    strVal = protocols;
                    protocols = "";
                }
                else
                {
                    strVal = protocols.Substring(0, index);
                    protocols = protocols.Substring(index + 1);
                }

                try
                {
                    list.Add(Convert.ToInt32(strVal));
                }
                catch
                {
                }
            }

            return list;
        }

        public void IncEditCount()
        {
            // Dropping the cache and the memo forces the next FindModule calls to rescan the
            // tables after a change.
            _cache.Clear();
            _prevModule = null;
            EditCount++;
        }

        /// <summary>
        /// The checks run in a fixed order. The user needs IsaGraf installed and Modify permission,
        /// the module must not already be deleted, and its RTU must not be capturing. Any type
        /// outside UNDELETEABLE can then be deleted, and a type on that list can be deleted only
        /// when the RTU has multiple processors.
        /// </summary>
        public bool IsDeleteable(Module module, IAccessControl accessController)
        {
            if (!ToolboxApplication.IsaGrafInstalled || !accessController.HasPermission(PermissionID.Modify))
            {
                return false;
            }

            if (module.Deleted)
            {
                return false;
            }

            int rtuId = Project.ComponentIdToRtuId(module.Id);
            Rtu rtu = Project.Rtus.FindRtu(rtuId);

            if (rtu.IsCapturing)
            {
                return false;
            }

            if (Array.IndexOf(UNDELETEABLE, module.Type) < 0)
            {
                return true;
            }

            if (rtu.HasMultipleProcessors)
            {
                return true;
            }

            return false;
        }

        public ContextMenuStrip MakeModuleContextMenuStrip(IAccessControl accessController)
        {
            // Captured for the Delete and Properties handlers, which have no other way to get the
            // caller's access controller.
            _accessController = accessController;
            var menu = new ContextMenuStrip();

            var item = new ToolStripMenuItem("&Delete", Resources.del, DeleteModule);
            item.Name = "Delete";

            var separator = new ToolStripSeparator();

            var openItem = new ToolStripMenuItem("&Properties", null, OpenProperties);
            openItem.Name = "Properties";

            var separator2 = new ToolStripSeparator();
            var statusItem = new ToolStripMenuItem("Status", null, OpenStatus);
            statusItem.Name = "Status";
            // The menu holds Delete, a separator, Properties and Status, in that order.
            menu.Items.Clear();

            menu.Items.Add(item);
            menu.Items.Add(separator);
            menu.Items.Add(openItem);
            menu.Items.Add(statusItem);

            return menu;
        }

        /// <summary>
        /// Appends each module's configuration text for processorId in the row order of the RTU's
        /// module table, building a new Module for each row.
        /// </summary>
        public string MakeModulesConfigText(Rtu rtu, int processorId)
        {
            var sb = new StringBuilder();

            DataTable dt = rtu.GetModuleDataTable();
            foreach (DataRow dr in dt.Rows)
            {
                Module mod = GetModule((int) dr["ComponentID"]);
                mod.MakeModuleConfigText(sb, processorId);
            }

            return sb.ToString();
        }

        #endregion

        protected override string GetName(DataRow row)
        {
            return (string) row["Name"];
        }

        protected override int? GetNumber(DataRow row)
        {
            return Components.Device.GetDeviceNumber("ComponentNumber", row);
        }

        /// <summary>
        /// Reads "ComponentId", sets the legacy model's PersistenceId to it, and picks the
        /// subclass: Cp30Module for cp30Cp, G30Module for G30Base_Cp, and Module for all other
        /// types, G30Base_Cp_B included. The model is then refreshed from the new object.
        /// </summary>
        public Module GetModule(ToolboxProject project, DataRow devRow)
        {
            var id = (int) devRow["ComponentId"];
            IComponentModel modulemodel = _legacyInterop.Modules.GetById(id);
            modulemodel.PersistenceId = id;
            var modType = (RTUModuleType) devRow["ComponentType"];

            Module result = null;
            switch (modType)
            {
                case RTUModuleType.cp30Cp:
                    result = new Cp30Module(project, devRow, this, StaticLogger, modulemodel, _legacyInterop);
                    break;
                case RTUModuleType.G30Base_Cp:
                    result = new G30Module(project, devRow, this, StaticLogger, modulemodel, _legacyInterop);
                    break;
                default:
                    result = new Module(project, devRow, this, StaticLogger, modulemodel, _legacyInterop);
                    break;
            }

            modulemodel.UpdateFrom(result);
            return result;
        }

        /// <summary>
        /// Edits the selected module's properties. Without Modify permission the dialog is forced
        /// to read-only. The selection is cleared afterwards whatever the dialog result.
        /// </summary>
        public void OpenProperties(bool readOnly, IAccessControl accessController)
        {
            if (SelectedDevice == null)
            {
                return;
            }

            var selectedModule = (Module) SelectedDevice;
            if (selectedModule == null)
            {
                // This should only happen when the GUI is in a bad state
                return;
            }

            var rtu = selectedModule.RTU;
            if (rtu == null)
            {
                return;
            }

            // This can only tighten the caller's readOnly value, never loosen it.
            readOnly |= !accessController.HasPermission(PermissionID.Modify);
            OpenPropertiesOfSelectedDevice(readOnly, accessController, rtu, selectedModule);

            SelectedDevice = null;
        }

        private void OpenPropertiesOfSelectedDevice(bool readOnly, IAccessControl accessController, Rtu rtu, Module module)
        {
            int processorId = rtu.ProcessorId;

            DataTable dt = rtu.GetModuleDataTable();
            ModuleConfigDlg dlg = NewModuleConfigDlg(false, module, rtu, Project, dt, readOnly, accessController);

            // All edits are applied inside one update scope on the module's model.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                using (module.Model.GetUpdateScope())
                {
                    module.Name = dlg.ModuleName;
                    module.Type = dlg.ModuleType;
                    module.Number = dlg.ModuleNumber;
                    module.Description = dlg.ModuleDescription;
                    // The slot number is read before and after ParentId changes, so IsaGraf can
                    // move the IO symbols from the old slot to the new one.
                    int oldSlotNum = module.GetSlotNumber();
                    module.ParentId = dlg.ModuleSlotID;
                    int newSlotNum = module.GetSlotNumber();

                    if (dlg.Ports != null)
                    {
                        Project.Ports.UpdateModulePorts(module.Id, dlg.Ports, processorId);
                    }

                    // Runs after the port update, so route rows are checked against the ports the
                    // dialog just saved.
                    UpdateRoutePortData(rtu);

                    if (dlg.ModuleSettings != null)
                    {
                        module.UpdateDeviceSettings(dlg.ModuleSettings, processorId);
                    }

                    module.IsaGraf.ChangeIOSymbolSlot(oldSlotNum, newSlotNum);

                    _legacyInterop.Modules.UpdateFrom(module);
                }

                // The slot or number may have changed, so the lookup caches are cleared before the
                // workspace reloads.
                IncEditCount();
                ToolboxApplication.RootForm.ReloadCurrentWorkSpaceCtrl();
            }

            // Runs whether or not the dialog was accepted. The WAN protocol is added for the
            // processor if any port at the RTU's redundancy level is WAN, and removed otherwise.
            bool wanPortExists = false;
            foreach (var port in rtu.GetPorts(rtu.RedundLevel))
            {
                if (port.Category == PortCategory.WAN)
                {
                    wanPortExists = true;
                }
            }

            if (wanPortExists)
            {
                rtu.AddProtocol(RtuProtocolType.WAN, processorId);
            }
            else
            {
                rtu.RemoveProtocol(RtuProtocolType.WAN, processorId);
            }
        }

        /// <summary>
        /// Goes on only when a module with an RTU is selected, and passes that RTU's number along.
        /// </summary>
        public void OpenStatus(int processorId)
        {
            if (SelectedDevice != null && SelectedModule != null && SelectedModule.RTU != null)
            {
                OpenStatus(processorId, SelectedModule.RTU.Number.Value);
            }
        }

        /// <summary>
        /// Returns the SlotID column of the slot row for slot number num on rtuId, or 0 when there
        /// is no such row. Callers treat 0 as "no slot".
        /// </summary>
        public int SlotIdToSlotNum(int num, int rtuId)
        {
            int result = 0;
            DataRow sr = Project.GetRowForSlot(rtuId, num);
            if (sr != null)
            {
                result = (int) sr["SlotID"];
            }
            return result;
        }

        /// <summary>
        /// For each old-to-new reference pair in changes, every IO type index from 0 up to the
        /// count for the module's RTU type is checked. A reference equal to the old value is
        /// rewritten. For example, {4: 9} turns an IO type whose reference is 4 into 9 and leaves
        /// the others alone.
        /// </summary>
        public void UpdateRefInstances(int moduleId, Dictionary<int, int> changes, int processorId)
        {
            var module = GetModule(moduleId);
            if (module != null)
            {
                foreach (int prev in changes.Keys)
                {
                    int newRef = changes[prev];
                    int count = IsaGrafDevices.NumIoTypes((int)module.RtuType);
                    for (int i = 0; i < count; i++)
                    {
                        //if changed reference was used set the new reference in the module.
                        IoType ioType = (IoType)i;
                        if (module.GetRefInstance(ioType, processorId) == prev)
                        {
                            module.SetRefInstance(newRef, ioType, processorId);
                        }
                    }
                }
            }
        }

        private void AddDevice(Rtu rtu, IAccessControl accessController)
        {
            DataTable dtRTUModules = rtu.GetModuleDataTable();

            // An RTU is capped at 64 module rows. Once it has 64, the warning is shown on the UI
            // thread and nothing is added.
            if (dtRTUModules.Rows.Count >= 64)
            {
                _parent.Dispatcher.Invoke(() => MessageBox.Show(_parent,
                                                                "You can not add more than 64 modules to RTU.",
                                                                ToolboxApplication.PROGRAMNAME,
                                                                MessageBoxButtons.OK,
                                                                MessageBoxIcon.Warning));
                return;
            }

            DialogResult result = DialogResult.None;
            RTUModuleType moduleType = RTUModuleType.cp30Cp;
            int moduleSlotId = 0;
            int moduleNumber = 0;
            string description = string.Empty;

            // The dialog is created and shown on the owning window's dispatcher. Its results are
            // copied into locals because the rest of the method uses them off that call.
            _parent.Dispatcher.Invoke(() =>
            {
                ModuleConfigDlg dlg = NewModuleConfigDlg(true, null, rtu, Project, dtRTUModules, false, accessController);
                result = dlg.ShowDialog();
                moduleType = dlg.ModuleType;
                moduleSlotId = dlg.ModuleSlotID;
                moduleNumber = dlg.ModuleNumber;
                description = dlg.ModuleDescription;
            });

            if (result == DialogResult.OK)
            {
                // delegate this to the status bar as sometimes compiling can take a
                // long time and the MDI won't paint while this is operating
                ToolboxApplication.RootForm.SetStatusTextWithProgress("Creating Module");

                Module module = null;

                // Creating the row, setting its properties and adding it to DeviceTable all happen
                // under the project lock, inside one model update scope.
                lock (Project)
                {
                    DataRow devRow = DeviceTable.NewRow();
                    module = NewModule(Project, devRow, rtu.Id, moduleType, moduleSlotId);

                    using (module.Model.GetUpdateScope())
                    {
                        module.Name = Project.CompClass.GetName(moduleType);
                        module.Number = moduleNumber;
                        module.Description = description;
                        module.ParentId = moduleSlotId;

                        DeviceTable.Rows.Add(devRow);

                        _legacyInterop.Modules.UpdateFrom(module);
                    }

                    Project.Modules.IncEditCount();
                }

                // Runs before the IsProcessor check, so the RTU's processor count already includes
                // the new module.
                rtu.CalcNumProcessors();

                // A new processor gets its pre-installed protocols, a fresh IsaGraf project at its
                // redundancy level and its protocol variables. Every existing non-processor module
                // then installs IsaGraf for it, and the RTU is marked mirrored.
                if (module.IsProcessor())
                {
                    int moduleId = module.Id;
                    Project.Protocols.AddPreInstalledProtocols(rtu.Id, moduleId, rtu);
                    RedundancyLevel redLevel = module.ProcessorRedundancy();
                    rtu.IsaGraf.CreateProject(redLevel);
                    rtu.IsaGraf.UpdateProtocolVars(moduleId);

                    // Tell all the modules that they want it
                    foreach (int id in rtu.GetModuleIds())
                    {
                        Module mod = GetModule(id);
                        if (mod != null && !mod.IsProcessor())
                        {
                            mod.IsaGraf.Install(moduleId);
                        }
                    }

                    rtu.IsMirrored = true;
                }

                Project.Ports.AddOnboardPorts(module);

                int primary = rtu.PrimaryProcId;
                int secondary = rtu.SecondaryProcId;

                module.SetDefaultDeviceSettings();
                // Every new module, processors included, installs IsaGraf for both the primary and
                // the secondary processor ids.
                module.IsaGraf.Install(primary);
                module.IsaGraf.Install(secondary);

                _legacyInterop.Modules.UpdateFrom(module);
                _legacyInterop.Rtus.UpdateFrom(rtu);

                ToolboxApplication.RootForm.ReloadCurrentWorkSpaceCtrl();
                ToolboxApplication.RootForm.SetStatusText("Module created");
                _logger.Info("Added {0} module to RTU '{1}'.", module.Name, rtu.Name);
            }
        }

        /// <summary>
        /// Unlike AddImportedModule, this adds the empty row to DeviceTable first and fills in the
        /// module's properties, onboard ports and default settings afterwards, inside the model's
        /// update scope. It returns null when the slot is missing or the type is undefined.
        /// </summary>
        private Device AddPreInstalledModule(RTUModuleType modType, int componentNumber, int slotNumber, int rtuid)
        {
            _logger.Debug("Adding pre-installed module: {0} in slot {1}.", modType, slotNumber);
            int slotId = SlotIdToSlotNum(slotNumber, rtuid);

            if (slotId != 0 && Enum.IsDefined(typeof (RTUModuleType), modType))
            {
                var devRow = DeviceTable.NewRow();

                lock (Project)
                {
                    Project.Modules.IncEditCount();
                    DeviceTable.Rows.Add(devRow);
                }

                Module mod = NewModule(Project, devRow, rtuid, modType, slotId);
                using (mod.Model.GetUpdateScope())
                {
                    mod.Name = Project.CompClass.GetName(modType);
                    mod.Number = componentNumber;
                    mod.Description = Project.CompClass.GetCompDesc(modType);
                    mod.ParentId = slotId;

                    Project.Ports.AddOnboardPorts(mod);

                    mod.SetDefaultDeviceSettings();

                    mod.Model.UpdateFrom(mod);
                }

                return mod;
            }

            return null;
        }

        private void DeleteModule(object sender, EventArgs args)
        {
            // Queues the parameterless DeleteModule on the project's command queue with
            // user-command priority instead of deleting on the UI thread.
            Project.Invoke(DeleteModule, CommandQueuePriority.UserCommand);
        }

        private DataRow GetRow(int id)
        {
            return GetByPrimaryKey(id);
        }

        private bool UserHasPermission(PermissionID soughtPermission)
        {
            // Returns whether the current user may perform the operation.
            return Project.Authentication.NotifyIfUserMayPerformOperation(new[] {soughtPermission});
        }

        /// <summary>
        /// Closes the RTU's open module status dialogs, then builds the dialog class for the RTU
        /// type. Plain RTUs get ModuleConfigDlg and G30_SA RTUs get G30SAModuleConfigDlg. For any
        /// other type, dlg stays null and the second assert fires.
        /// </summary>
        private ModuleConfigDlg NewModuleConfigDlg(bool createNew,
                                                   Module mod,
                                                   Rtu rtu,
                                                   ToolboxProject project,
                                                   DataTable dtRTUModules,
                                                   bool readOnly,
                                                   IAccessControl accessController)
        {
            ModuleConfigDlg dlg = null;

            DebugUtil.Assert(rtu != null, "RTU==null in NewModuleConfigDlg()");

            if (rtu != null)
            {
                rtu.ModuleStatusManager.CloseModuleStatusDialogs();

                switch (rtu.RtuType)
                {
                    case RtuTypes.RTU:
                        dlg = new ModuleConfigDlg(_parent, createNew, mod, rtu, project, dtRTUModules, readOnly,
                                                  _portConfigDialogFactory, _legacyInterop, this, _logger,
                                                  accessController);
                        break;
                    case RtuTypes.G30_SA:
                        dlg = new G30SA.G30SAModuleConfigDlg(_parent, createNew, mod, rtu, project, dtRTUModules, readOnly,
                                                             _portConfigDialogFactory, _legacyInterop, this, _logger,
                                                             accessController);
                        break;
                }
            }

            DebugUtil.Assert(dlg != null, "dlg==null in NewModuleConfigDlg()");
            return dlg;
        }

        /// <summary>
        /// Wraps an existing row and its existing legacy model, looked up by component id, in the
        /// subclass for its ComponentType, and passes rtuId to the constructor.
        /// </summary>
        private Module NewModule(ToolboxProject project, DataRow devRow, int rtuId)
        {
            var id = (int) devRow["ComponentID"];
            var modType = (RTUModuleType) devRow["ComponentType"];

            IComponentModel modulemodel = _legacyInterop.Modules.GetById(id);

            Module result = null;
            switch (modType)
            {
                case RTUModuleType.cp30Cp:
                    result = new Cp30Module(project,
                                            devRow,
                                            this,
                                            rtuId,
                                            StaticLogger,
                                            modulemodel,
                                            _legacyInterop);
                    break;
                case RTUModuleType.G30Base_Cp:
                    result = new G30Module(project, devRow, this, rtuId, StaticLogger, modulemodel, _legacyInterop);
                    break;
                default:
                    result = new Module(project,
                                        devRow,
                                        this,
                                        rtuId,
                                        StaticLogger,
                                        modulemodel,
                                        _legacyInterop);
                    break;
            }

            modulemodel.UpdateFrom(result);
            return result;
        }

        /// <summary>
        /// Used for rows that are not yet stored. SlotID and ComponentType are written into the row
        /// before OnNew, so the legacy model is created from a row that already carries them.
        /// </summary>
        private Module NewModule(ToolboxProject project,
                                 DataRow devRow,
                                 int rtuid,
                                 RTUModuleType modType,
                                 int slotId)
        {
            _logger.Debug("Adding module: {0}.", modType);
            devRow["SlotID"] = slotId;
            devRow["ComponentType"] = modType;

            IComponentModel modulemodel = _legacyInterop.Modules.OnNew(devRow);

            Module result = null;
            switch (modType)
            {
                case RTUModuleType.cp30Cp:
                    result = new Cp30Module(project,
                                            devRow,
                                            this,
                                            rtuid,
                                            StaticLogger,
                                            modulemodel,
                                            _legacyInterop);
                    break;
                case RTUModuleType.G30Base_Cp:
                    result = new G30Module(project,
                                           devRow,
                                           this,
                                           rtuid,
                                           StaticLogger,
                                           modulemodel,
                                           _legacyInterop);
                    break;
                default:
                    result = new Module(project, devRow, this, rtuid, StaticLogger, modulemodel, _legacyInterop);
                    break;
            }

            // Type is set explicitly after construction, then the model is synchronised from the
            // new module.
            result.Type = modType;
            modulemodel.UpdateFrom(result);
            return result;
        }

        /// <summary>
        /// Menu handler that uses the application's read-only flag and the access controller
        /// captured by MakeModuleContextMenuStrip.
        /// </summary>
        private void OpenProperties(object sender, EventArgs e)
        {
            OpenProperties(ToolboxApplication.ReadOnly, _accessController);
        }

        private void OpenStatus(object sender, EventArgs e)
        {
            OpenStatus(SelectedModule.RTU.ProcessorId);
        }

        private void OpenStatus(int processorId, int rtuNumber)
        {
            if (SelectedDevice != null)
            {
                _logger.Info("Opening module status");

                var module = SelectedModule;
                if (module == null)
                {
                    // This should not happen as SelectedDevice is not null
                    return;
                }

                var rtu = module.RTU;

                // The cp30Cp and G30Base_Cp types open the RTU-wide status view, and every other
                // type gets its own module status command.
                if (module.Type == RTUModuleType.cp30Cp || 
                    module.Type == RTUModuleType.G30Base_Cp)
                {
                    Project.Rtus.OpenStatus();
                }
                else
                {
                    ShowModuleStatus(processorId, rtuNumber, rtu, module);
                }
            }
        }

        private void ShowModuleStatus(int processorId, int rtuNumber, Rtu rtu, Module module)
        {
            // The command is given this class's OpenStatus as a callback along with the project,
            // window and lifecycle scope. It runs immediately with a null parameter.
            var command = new ShowModuleStatusCommand(
                processorId,
                rtuNumber,
                rtu,
                module,
                Project,
                _getSystem,
                _parent,
                _lifecycleScope,
                OpenStatus,
                _logger);
            command.Execute(null);
        }

        /// <summary>
        /// Rechecks the network-list rows for the RTU's current processor against its ports. Routes
        /// whose port is gone are deleted, and each kept route's protocol list is trimmed to what
        /// its port can carry.
        /// </summary>
        private void UpdateRoutePortData(IRtu rtu)
        {
            _logger.Debug("Updating routes.");
            string filter = "RTUID = " + rtu.Id + "AND ProcessorId = " + rtu.ProcessorId;

            DataRow[] rows = Project.Database.TblNetworkList.Select(filter);
            IPortModel[] ports = Project.Repositories.Rtus.GetByReference(rtu.Model).Ports;

            var deleteList = new List<DataRow>();

            foreach (DataRow row in rows)
            {
                // Only the two low bits of RouteType are compared, so for example RouteType 5 (5 &
                // 3 = 1) is processed and RouteType 2 is skipped.
                int routeTypes = Convert.ToInt32(row["RouteType"]) & 3;

                if (routeTypes == 1)
                {
                    var portPos = row["Port"].ToString();
                    IPortModel portData = FindPortData(portPos, ports);
                    if (portData == null)
                    {
                        // Rows are collected and deleted after the pass, so the scan finishes over
                        // the original set of rows.
                        deleteList.Add(row);
                        continue;
                    }

                    List<int> protocolList = GetRouteProtocolList(row["Protocol"].ToString());
                    PortCategory category = Project.PortClass.GetCategory(portData.PortType);
                    switch (category)
                    {
                        case PortCategory.Dialout:
                        case PortCategory.RS232:
                        case PortCategory.RS485:
                            var str = "";
                            // Keeps only the protocols the port's RTU has selected, in their
                            // original order. For example, "3,7,9" with 3 and 9 selected becomes
                            // "3,9". If none survive, the field is set to "1".
                            foreach (int protocol in protocolList)
                            {
                                if (portData.Rtu.SelectedProtocols.Any(x => ((int)x.Type == protocol)))
                                {
                                    str += protocol + ",";
                                }
                            }

                            if (str.Equals(""))
                            {
                                str = 1.ToString();
                            }
                            row["Protocol"] = str.TrimEnd(',');
                            break;
                        case PortCategory.Serial300:
                        case PortCategory.Serial1200:
                        case PortCategory.Serial2400:
                        case PortCategory.USB:
                        case PortCategory.WAN:
                            // For single-protocol port categories, a port with exactly one
                            // selected protocol sets protType, and any other count gives -1. The
                            // continue skips to the next row when there is no single protocol or
                            // the row lists none.
                            int protType = portData.SelectedProtocols.Count == 1 ? (int)portData.SelectedProtocols.First().ProtocolType : -1;

                            if (protType == -1 || protocolList.Count == 0)
                            {
                                continue;
                            }

                            // Only the first listed protocol is compared. For example, "5,6" on a
                            // port using 6 becomes "6", while "6,5" is left unchanged.
                            if (protocolList[0] != protType)
                            {
                                row["Protocol"] = protType.ToString();
                            }
                            break;
                    }
                }
            }

            foreach (DataRow row in deleteList)
            {
                row.Delete();
            }
        }
    }
}
