using System;
using System.Data;
using System.Text;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Modules;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Ports
{
    /// <summary>
    /// A communication port of a module: one row of the project's Port table (ComponentID,
    /// PortType, PortNumber, CardSlotNumber, Timeout, Retries, ProcessorId) with its settings in the
    /// port parameter table.
    /// </summary>
    public class Port : Components.Device, IPort, IPortNumberingModel
    {
        private readonly PortNumberingCalculator _numbering;
        private readonly ILogger _logger;

        public Port(IProject project, DataRow row, IPortModel model, ILogger logger, IComponentModel module, IRtuModel rtu)
            : base(((ToolboxProject) project).Ports.DeviceTable, ((ToolboxProject) project).Ports.ParamTable, row, logger)
        {
            _logger = logger;
            Project = project;
            IdName = "PortID";
            NameName = null;
            NumberName = "PortNumber";
            ParentIdName = "ComponentID";
            Model = model;
            Module = module;
            RTU = rtu;
            _numbering = new PortNumberingCalculator(this);
        }

        public IPortModel Model { get; private set; }

        public IComponentModel Module { get; private set; }

        public IRtuModel RTU { get; private set; }

        public EntityToken Token => Model == null ? null : Model.Token;

        public RTUPortType PortType
        {
            get { return (RTUPortType) Convert.ToInt32(DeviceRow["PortType"]); }
            set { DeviceRow["PortType"] = (int) value; }
        }

        int IPortNumberingModel.PortNumber
        {
            get { return Number ?? 0; }
            set { Number = value; }
        }

        public int CardSlotNumber
        {
            get { return GetRowValue("CardSlotNumber", 0); }
            set { DeviceRow["CardSlotNumber"] = value; }
        }

        public int Timeout
        {
            get { return GetRowValue("Timeout", 0); }
            set { DeviceRow["Timeout"] = value; }
        }

        public int Retries
        {
            get { return GetRowValue("Retries", 0); }
            set { DeviceRow["Retries"] = value; }
        }

        public int ProcessorId
        {
            get { return GetRowValue("ProcessorId", 0); }
            set { DeviceRow["ProcessorId"] = value; }
        }

        public PortCategory Category => ((ToolboxProject) Project).PortClass.GetCategory(PortType);

        /// <summary>
        /// The row holds no name: a port is named by its type, as PortCollection.GetName does.
        /// </summary>
        public override string Name => ((ToolboxProject) Project).PortClass.GetPortName(PortType);

        public RedundancyLevel RedundLevel => RTU == null ? RedundancyLevel.Unknown : RTU.RedundLevel;

        public string LocationOnModule
        {
            get { return _numbering.LocationOnModule; }
            set { _numbering.LocationOnModule = value; }
        }

        public int MajorLocationOnModule => _numbering.MajorLocationOnModule;

        /// <summary>
        /// The module the port is on.
        /// </summary>
        public IModule GetModule()
        {
            return ((ToolboxProject) Project).Modules.GetModule(ParentId);
        }

        /// <summary>
        /// The slot of the port's module, or -1 when the module is gone.
        /// </summary>
        public int GetSlotNumber()
        {
            IModule module = GetModule();
            return module == null ? -1 : module.GetSlotNumber();
        }

        public void AddProtocol(RtuProtocolType protocol, int processorId)
        {
            string protocols = GetParam("Protocols", processorId) ?? "";
            string number = ((int) protocol).ToString();
            foreach (string p in protocols.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries))
            {
                if (p.Trim() == number)
                {
                    return;
                }
            }
            SetParam("Protocols", protocols.Length == 0 ? number : protocols + "," + number, processorId);
        }

        /// <summary>
        /// "slot:location" of the port; with setProcessorToZero the slot is written as 0.
        /// </summary>
        public string GetPositionText(bool setProcessorToZero)
        {
            int slot = setProcessorToZero ? 0 : GetSlotNumber();
            return slot + ":" + LocationOnModule;
        }

        /// <summary>
        /// One "port[position].name = value" line for a stored setting, or "" when it is not set.
        /// </summary>
        public string GetConfigLine(string param, string configTxt, int processorId)
        {
            string value = GetParam(param, processorId);
            if (value == null)
            {
                return "";
            }
            return "port[" + GetPositionText(false) + "]." + configTxt + " = " + value + "\n";
        }

        public string MakeConfigText()
        {
            return MakeConfigText(Category);
        }

        public string MakeConfigText(PortCategory category)
        {
            if (category == PortCategory.Ethernet)
            {
                return MakeEthernetConfigText();
            }
            return MakeSerialConfigText();
        }

        public string MakeEthernetConfigText()
        {
            var sb = new StringBuilder();
            sb.Append("port[" + GetPositionText(false) + "].type = eth\n");
            sb.Append(GetConfigLine("IPAddress", "address", ProcessorId));
            sb.Append(GetConfigLine("NetMask", "netmask", ProcessorId));
            sb.Append(GetConfigLine("Gateway", "gateway", ProcessorId));
            sb.Append(GetConfigLine("Protocols", "protocols", ProcessorId));
            return sb.ToString();
        }

        public string MakeSerialConfigText()
        {
            var sb = new StringBuilder();
            string type = GetParam("PortType", ProcessorId) ?? PortCollection.CategoryStr[(int) Category];
            sb.Append("port[" + GetPositionText(false) + "].type = " + type + "\n");
            sb.Append(GetConfigLine("BaudRate", "baud", ProcessorId));
            sb.Append(GetConfigLine("DataBits", "databits", ProcessorId));
            sb.Append(GetConfigLine("Parity", "parity", ProcessorId));
            sb.Append(GetConfigLine("StopBits", "stopbits", ProcessorId));
            sb.Append(GetConfigLine("Protocols", "protocols", ProcessorId));
            sb.Append("port[" + GetPositionText(false) + "].timeout = " + Timeout + "\n");
            sb.Append("port[" + GetPositionText(false) + "].retries = " + Retries + "\n");
            return sb.ToString();
        }

        public override void UpdateModel()
        {
            Model?.UpdateFrom(this);
        }

        protected override void OnParamSet(string paramName, object value)
        {
        }
    }
}
