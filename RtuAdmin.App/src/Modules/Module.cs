using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.G30SA;
using RtuAdmin.App.IoScaling;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Modules
{
    /// <summary>
    /// A module (card) of an RTU: one row of the project's Component table, fitted in a slot, with
    /// its settings in the component parameter table. ComponentNumber is 1-based here and 0-based
    /// in the table. The ISaGRAF reference instance of each I/O type is kept per processor.
    /// </summary>
    public class Module : Components.Device, IModule
    {
        private const string RefInstanceParam = "RefInstance";
        private readonly ModuleCollection _modules;
        private readonly ILegacyEntitiesInterop _legacyInterop;
        private readonly ILogger _logger;

        public Module(ToolboxProject project, DataRow devRow, ModuleCollection modules, ILogger logger, IComponentModel model,
            ILegacyEntitiesInterop legacyInterop)
            : this(project, devRow, modules, project.ComponentIdToRtuId((int) devRow["ComponentID"]), logger, model, legacyInterop)
        {
        }

        public Module(ToolboxProject project, DataRow devRow, ModuleCollection modules, int rtuid, ILogger logger, IComponentModel model,
            ILegacyEntitiesInterop legacyInterop)
            : base(modules.DeviceTable, modules.ParamTable, devRow, logger)
        {
            _modules = modules;
            _legacyInterop = legacyInterop;
            _logger = logger;
            Project = project;
            IdName = "ComponentID";
            NameName = "Name";
            NumberName = "ComponentNumber";
            ParentIdName = "SlotID";
            RtuId = rtuid;
            Model = model;
            IsaGraf = IsMxCard(Type) ? new MXModuleIsaGraf(this, logger) : new ModuleIsaGraf(this, logger);
        }

        public IComponentModel Model { get; private set; }

        public EntityToken Token { get; set; }

        public ModuleIsaGraf IsaGraf { get; private set; }

        public int RtuId { get; set; }

        public Rtu RTU => ((ToolboxProject) Project).Rtus.FindRtu(RtuId);

        public Rtu Rtu => RTU;

        IRtu IModule.Rtu => RTU;

        public RtuTypes RtuType => RTU.RtuType;

        public RTUModuleType Type
        {
            get { return (RTUModuleType) Convert.ToInt32(DeviceRow["ComponentType"]); }
            set
            {
                DeviceRow["ComponentType"] = (int) value;
                UpdateModel();
            }
        }

        public string Description
        {
            get { return DeviceRow["Description"] as string; }
            set
            {
                DeviceRow["Description"] = value;
                UpdateModel();
            }
        }

        /// <summary>
        /// The 1-based module number; the table holds it 0-based.
        /// </summary>
        public override int? Number
        {
            get
            {
                int? stored = base.Number;
                return stored.HasValue ? stored + 1 : null;
            }
            set { base.Number = value.HasValue ? value - 1 : null; }
        }

        public int ComponentNumber => Number ?? 0;

        public int SlotId => ParentId;

        /// <summary>
        /// Cards are addressed by their component number, other modules by their slot.
        /// </summary>
        public int SlotCard => IsCard() ? ComponentNumber : GetSlotNumber();

        public ModulePoints ModPoints => ModulePointsFactory.GetModulePointTypes(RtuType, Type);

        /// <summary>
        /// The module in the same slot that this card belongs to, or null for a module that is not
        /// a card or a slot with no other module.
        /// </summary>
        public Module ParentModule
        {
            get
            {
                if (!IsCard())
                {
                    return null;
                }
                return _modules.FindModules(RtuId, GetSlotNumber()).FirstOrDefault(x => x.Id != Id && !x.IsCard());
            }
        }

        /// <summary>
        /// Full scale of an analogue channel.
        /// </summary>
        public int DefaultMaxAiAo => 32767;

        public virtual bool IsProcessor()
        {
            return false;
        }

        public bool IsProcessor(RedundancyLevel redund)
        {
            return IsProcessor() && ProcessorRedundancy() == redund;
        }

        public virtual bool IsPrimaryProcessor()
        {
            return false;
        }

        public virtual bool IsSecondaryProcessor()
        {
            return false;
        }

        public bool IsCard()
        {
            return IsCard(RtuType, Type);
        }

        /// <summary>
        /// Cards are the I/O and power cards (and the MPU) that fit in a G30 unit.
        /// </summary>
        public static bool IsCard(RtuTypes rtuType, RTUModuleType modType)
        {
            return G30ModuleInfo.IsCard(modType);
        }

        public RedundancyLevel ProcessorRedundancy()
        {
            return IsSecondaryProcessor() ? RedundancyLevel.RTU_REDUNDANT_2 : RedundancyLevel.RTU_REDUNDANT_1;
        }

        /// <summary>
        /// The number of the slot the module is fitted in, or -1 when its slot row is missing.
        /// </summary>
        public int GetSlotNumber()
        {
            foreach (DataRow row in Project.Database.TblSlot.Select("SlotID = " + SlotId, "", DataViewRowState.CurrentRows))
            {
                return Convert.ToInt32(row["SlotNumber"]);
            }
            return -1;
        }

        public int GetRefInstance(IoType ioType, int processorId)
        {
            return GetIntParam(RefInstanceParam + (int) ioType, 0, processorId, true);
        }

        public void SetRefInstance(int refInstance, IoType ioType, int processorId)
        {
            SetIntParam(RefInstanceParam + (int) ioType, refInstance, processorId);
        }

        /// <summary>
        /// The ISaGRAF reference instances in use by the modules of the RTU on the processor.
        /// </summary>
        public static IEnumerable<int> GetAllRefInstances(Rtu rtu, int processorId)
        {
            var result = new List<int>();
            ModuleCollection modules = ((ToolboxProject) rtu.Project).Modules;
            foreach (int id in rtu.GetModuleIds())
            {
                Module module = modules.GetModule(id);
                if (module == null)
                {
                    continue;
                }
                foreach (IoType ioType in Enum.GetValues(typeof(IoType)))
                {
                    int instance = module.GetRefInstance(ioType, processorId);
                    if (instance != 0 && !result.Contains(instance))
                    {
                        result.Add(instance);
                    }
                }
            }
            return result;
        }

        public int GetTotalModuleChannels(IoType ioType)
        {
            ModulePoints points = ModPoints;
            return points == null ? 0 : points.GetNumPoints(ioType);
        }

        public List<IoScalingItem> GetIoScalingItems(IoType ioType)
        {
            ModulePoints points = ModPoints;
            var offsets = points == null ? new List<int>() : points.GetOffsets(ioType, false);
            return ((ToolboxProject) Project).IoScalings.GetIoScalingItems(this, offsets);
        }

        /// <summary>
        /// Writes the settings the configuration dialog returned.
        /// </summary>
        public void UpdateDeviceSettings(SettingsDictionary settings, int processorId)
        {
            if (settings == null)
            {
                return;
            }
            foreach (KeyValuePair<string, SettingValue> setting in settings)
            {
                if (setting.Value.SameAcrossRedundancy)
                {
                    SetParam(setting.Key, setting.Value.Value);
                }
                else
                {
                    SetParam(setting.Key, setting.Value.Value, processorId);
                }
            }
        }

        /// <summary>
        /// A new module starts with the settings its component class holds for its type.
        /// </summary>
        public void SetDefaultDeviceSettings()
        {
            Description = ((ToolboxProject) Project).CompClass.GetCompDesc(Type);
        }

        /// <summary>
        /// Appends the module's section of the configuration text for the processor: its lines read
        /// "module[&lt;slot or card&gt;].name = value", followed by the scalings of its analog
        /// channels ("module[&lt;slot or card&gt;:&lt;offset&gt;].minvalue = ...", the form the
        /// scalings take from this prefix).
        /// </summary>
        public void MakeModuleConfigText(StringBuilder confStr, int processorId)
        {
            string prefix = "module[" + SlotCard + "].";
            MakeCP30ConfigText(confStr, prefix, processorId);
            // Only a module type with I/O points has analog channels to scale.
            if (ModPoints != null)
            {
                ((ToolboxProject) Project).IoScalings.GetConfigText(confStr, prefix, this);
            }
        }

        /// <summary>
        /// One line per setting of the module for the processor; a CP30 processor writes its
        /// processor section instead.
        /// </summary>
        protected virtual void MakeCP30ConfigText(StringBuilder confStr, string prefix, int processorId)
        {
            foreach (var pair in GetParams(0).Concat(GetParams(processorId)))
            {
                string name = (string) pair.Src;
                if (name.StartsWith(RefInstanceParam, StringComparison.Ordinal) || name == "isagraffoldername")
                {
                    continue;
                }
                confStr.Append(prefix + name + " = " + pair.Dest + "\n");
            }
        }

        /// <summary>
        /// The settings a new processor starts with; only a CP30 has any.
        /// </summary>
        protected virtual void SetDefaultCp30Settings()
        {
        }

        public void ChangeProcessorId(int oldId, int newId)
        {
            foreach (DataRow row in ParamTable.Select("ID=" + Id, "", DataViewRowState.CurrentRows))
            {
                if (GetProcessorId(row) == oldId)
                {
                    SetProcessorId(row, newId);
                }
            }
        }

        /// <summary>
        /// Removes the module's settings and its row.
        /// </summary>
        public virtual void Delete()
        {
            DeleteParams(Id);
            if (DeviceRow.RowState != DataRowState.Deleted && DeviceRow.RowState != DataRowState.Detached)
            {
                DeviceRow.Delete();
            }
            Model?.Delete();
        }

        protected void DeleteParams(int id)
        {
            foreach (DataRow row in ParamTable.Select("ID=" + id, "", DataViewRowState.CurrentRows))
            {
                row.Delete();
            }
        }

        public override void UpdateModel()
        {
            Model?.UpdateFrom(this);
        }

        protected override void OnParamSet(string paramName, object value)
        {
            Model?.SetParam(paramName, value);
        }

        private static bool IsMxCard(RTUModuleType type)
        {
            return type == RTUModuleType.G30ModMX2 || type == RTUModuleType.G30ModMX3 || type == RTUModuleType.G30ModMX4;
        }
    }
}
