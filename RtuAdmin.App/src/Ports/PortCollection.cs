/*
 * Manages the port rows of an RTU project: it adds, copies, updates and deletes ports in the
 * device and parameter tables, and keeps the port models reached through LegacyEntitiesInterop in
 * step with those rows. Ports are created through AddDevice, which adds a DataTable row and then
 * wraps it and an IPortModel in a Port inside the model's update scope. Each port's settings are
 * stored as named parameters. The Get*Settings methods read them into PortConfig objects, the
 * Set*Settings methods write a PortConfig back, and the SetDefault* methods write initial values;
 * each family picks its method by PortCategory. For TCP/IP and Wiz ports, MakeUniqueDefaultSubnet
 * chooses a default address whose subnet is not used by the other ports in the list it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Components;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataLayer.AccessDb;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Modules;

namespace RtuAdmin.App.Ports
{
    /// <summary>
    /// Extends DeviceCollection, whose DeviceTable holds the port rows and whose ParamTable holds
    /// their named parameters. GetName and GetNumber at the end of the class supply each row's name
    /// and number to the base class.
    /// </summary>
    public class PortCollection : DeviceCollection, IPortCollection
    {
        /// <summary>
        /// Port-type text written to the PortType parameter. GetSettings, GetDefaultSettings and
        /// SetDefaultSettings index it by the integer value of a PortCategory, so a category value
        /// outside 0 to 9 throws IndexOutOfRangeException. Other methods use fixed indexes: 1 for
        /// Ethernet, 2 for serial, 5 for line2, 6 for hart, 7 for radio, and 8 and 9 for the Wiz
        /// types. Entries 2 and 3 hold the same text.
        /// </summary>
        public static string[] CategoryStr = { "", "eth", "rs232", "rs232", "usb", "line2", "hart", "radio", "wiz3", "wiz5" };

        /// <summary>
        /// Used by the static GetPortData, which cannot reach the instance logger.
        /// </summary>
        private static readonly ILogger _staticLogger = CseLogger.GetRootLogger("Ports");
        private readonly LegacyEntitiesInterop _legacyInterop;
        private readonly ILogger _logger;

        /// <summary>
        /// The tables and the project go to the base collection. The interop is kept for creating,
        /// loading and deleting port models, and the logger for diagnostics.
        /// </summary>
        public PortCollection(DataTable devTable, DataTable paramTable, ToolboxProject tbproject, LegacyEntitiesInterop legacyInterop, ILogger logger) : base(devTable, paramTable, tbproject)
        {
            _legacyInterop = legacyInterop;
            _logger = logger;
        }

        /// <summary>
        /// Creates a port row and its Port wrapper and returns the Port. When no model is passed, a
        /// new one is obtained for the module's RTU and given the type, number and slot. A model
        /// that is passed is used as given, except that its PersistenceId is overwritten.
        /// </summary>
        public IDevice AddDevice(RTUPortType portType, int portNumber, int cardSlotNumber, int timeout, int retries, int portComponentId, int processorId, IModule module, IPortModel portModel = null)
        {
            var row = DeviceTable.NewRow();
            DeviceTable.Rows.Add(row);

            if (portModel == null)
            {
                portModel = _legacyInterop.Ports.GetNew(module.Model.Rtu);
                portModel.PortType = portType;
                portModel.PortNumber = portNumber;
                portModel.CardSlotNumber = cardSlotNumber;
            }

            // The PersistenceId and the Port's properties are changed inside the model's update
            // scope, which ends when the using block disposes it, after the return value has been
            // computed.
            using (portModel.GetUpdateScope())
            {
                // The owning component id is stored both as the model's PersistenceId and as the
                // Port's ParentId.
                portModel.PersistenceId = portComponentId;
                var newPort = new Port(Project, row, portModel, _logger, module.Model, module.Model.Rtu)
                {
                    PortType = portType,
                    Number = portNumber,
                    CardSlotNumber = cardSlotNumber,
                    ParentId = portComponentId,
                    Timeout = timeout,
                    Retries = retries,
                    ProcessorId = processorId
                };

                // Copies the Port's values back into the model, so the model and the Port describe
                // the same port.
                portModel.UpdateFrom(newPort);

                _logger.Debug("Added new port {0}", portModel);
                return newPort;
            }
        }

        /// <summary>
        /// Adds one port for each non-empty entry in the component type's list of port types, then
        /// writes default settings for it. The list position gives the port number, starting at 1,
        /// and the card slot is one less than the number, so the third entry becomes port 3 in slot
        /// 2. Every port gets a timeout of 2000 and 3 retries.
        /// </summary>
        public void AddOnboardPorts(IModule module)
        {
            var type = module.Type;
            var rtuID = module.Id;
            var portTypes = Project.CompClass.GetCompPortTypesList(type);
            var rtu = module.Rtu;
            for (var i = 0; i < portTypes.Count; i++)
            {
                var portType = portTypes[i];

                // Empty entries are skipped but still use up a number, so the list [A, Empty, B]
                // produces ports 1 and 3.
                var portCategory = Project.PortClass.GetCategory(portType);
                if (portType == RTUPortType.Empty) 
                    continue;

                // Ports on a non-processor module get processor id 0; ports on a processor module
                // get the module's own id.
                var processorId = 0;
                if (module.IsProcessor())
                {
                    processorId = module.Id;
                }
                // The list of the RTU's ports is rebuilt for each port added, and that list is
                // what subnet uniqueness is checked against when defaults are written.
                var ports = GetPortData(rtu, processorId);

                var number = i + 1;
                var newPort = (Port) AddDevice(portType, number, number - 1, 2000, 3, rtuID, processorId, module);
                newPort.Model.Rtu = rtu.Model;

                SetDefaultPortSettings(newPort, portCategory, ports);
            }
        }

        /// <summary>
        /// Renames each parameter row whose Name has exactly the old id after its first dot, and
        /// returns how many rows changed. With oldId 3 and newId 7, 'BaudRate.3' becomes
        /// 'BaudRate.7'. 'BaudRate.13' and 'A.B.3' are left alone, because the whole text after the
        /// first dot must equal '3'. Equal ids change nothing and return 0.
        /// </summary>
        public int ChangePortParamProcessorId(int oldId, int newId)
        {
            var numrows = 0;
            if (oldId != newId)
            {
                try
                {
                    var oldIdStr = oldId.ToString();
                    var newIdStr = newId.ToString();
                    foreach (DataRow row in ParamTable.Rows)
                    {
                        // Deleted rows are skipped because reading their fields throws.
                        if (row.RowState != DataRowState.Deleted)
                        {
                            var name = (string) row["Name"];
                            var dotPos = name.IndexOf('.');
                            // A name with no dot, or one that ends in a dot, has no id suffix and
                            // is skipped.
                            if (dotPos >= 0 && dotPos < name.Length - 1)
                            {
                                var end = name.Substring(dotPos + 1);
                                if (end == oldIdStr)
                                {
                                    var start = name.Substring(0, dotPos + 1);
                                    var newName = start + newIdStr;
                                    row["Name"] = newName;
                                    numrows++;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the loop. Renames already made remain in place, and the
                    // count so far is returned.
                    _logger.ErrorException("Exception while changing processor ID.", ex);
                }
            }
            return numrows;
        }

        /// <summary>
        /// Replaces the destination module's ports with copies of the source module's ports. The
        /// destination ports and their models are deleted first. Each current source row that
        /// matches the source processor and component is then wrapped in a Port and re-added
        /// through AddDevice under the destination ids, and its parameters are copied from the
        /// source processor id to the destination processor id. With exceptMainPort set, the
        /// RTUExpansion port is neither deleted nor copied.
        /// </summary>
        public void DuplicatePorts(int srcModuleId, int srcProcessorId, int destModuleId, int destProcessorId, bool exceptMainPort, IRtuModel rtuModel, IModule destinationModule)
        {
            _logger.Debug("Duplicating ports.");
            DeletePorts(destModuleId, destProcessorId, exceptMainPort, destinationModule);

            // A DataTable.Select expression built from the integer ids.
            var filter = "ProcessorId=" + srcProcessorId + " and ComponentID=" + srcModuleId;
            if (exceptMainPort)
            {
                filter += " and PortType <> " + (int) RTUPortType.RTUExpansion;
            }
            var destModuleModel = _legacyInterop.Modules.GetById(destModuleId);
            // CurrentRows leaves out deleted rows, so when source and destination are the same,
            // the rows DeletePorts just removed are not copied.
            var rows = DeviceTable.Select(filter, "", DataViewRowState.CurrentRows);
            foreach (var row in rows)
            {
                // This new model wraps the source row and is then passed to AddDevice, so the copy
                // uses it instead of getting another model. AddDevice sets its PersistenceId to
                // the destination module.
                var srcPortModel = _legacyInterop.Ports.GetNew(rtuModel);
                var newPort = new Port(Project, row, srcPortModel, _logger, destModuleModel, rtuModel);
                // The slot is one less than the location on the module; for example, location 2
                // gives slot 1.
                newPort.CardSlotNumber = newPort.MajorLocationOnModule - 1;
                var dupedPort = (Port) AddDevice(newPort.PortType, newPort.Number.Value, newPort.CardSlotNumber, newPort.Timeout, newPort.Retries, destModuleId, destProcessorId, destinationModule, srcPortModel);

                // Parameters are read under the source processor id and written under the
                // destination processor id.
                var newParams = newPort.GetParams(srcProcessorId);
                dupedPort.SetParams(newParams, destProcessorId);
                // The shared model is updated from the copy again after the copy's parameters are
                // set.
                srcPortModel.UpdateFrom(dupedPort);
            }
        }

        /// <summary>
        /// Builds a default PortConfig for portData's category. For TCP/IP and Wiz categories the
        /// config is also stored on portData, and MakeUniqueDefaultSubnet then sets portData's
        /// IpAddress and NetMask. For other categories portData is not changed.
        /// </summary>
        public PortConfig GetDefaultPortConfig(IPortData portData, List<IPortData> ports)
        {
            var portCategory = portData.Category;
            PortConfig pconf = null;

            switch (portCategory)
            {
                case PortCategory.TCPIP:
                {
                    var pcEth = GetDefaultEthernetSettings();
                    pconf = pcEth;
                    portData.PortConfig = pcEth;
                    // A TCP/IP port is checked for subnet clashes only against Wiz3Ec and Wiz5Ec
                    // ports.
                    var makeSureWeHaventSelectedAPortFromThisSamePortGroup = new[] {PortCategory.Wiz3Ec, PortCategory.Wiz5Ec};
                    MakeUniqueDefaultSubnet(portData, ports, makeSureWeHaventSelectedAPortFromThisSamePortGroup);
                    break;
                }
                case PortCategory.Wiz3Ec:
                case PortCategory.Wiz5Ec:
                {
                    var pcWiz = GetDefaultWizSettings(portCategory);
                    pconf = pcWiz;
                    portData.PortConfig = pcWiz;
                    // A Wiz port is checked against TCP/IP ports and both Wiz categories.
                    var makeSureWeHaventSelectedAPortFromThisSamePortGroup = new[] {PortCategory.TCPIP, PortCategory.Wiz3Ec, PortCategory.Wiz5Ec};
                    MakeUniqueDefaultSubnet(portData, ports, makeSureWeHaventSelectedAPortFromThisSamePortGroup);
                    break;
                }
                case PortCategory.RS232:
                    // The component type decides the default baud rate in
                    // InsertDefaultSerialSettings.
                    pconf = GetDefaultSerialSettings(portData.ComponentType);
                    break;
                case PortCategory.Modem:
                    pconf = GetDefaultModemSettings();
                    break;
                case PortCategory.Line2:
                    pconf = GetDefaultLine2Settings();
                    break;
                case PortCategory.Hart:
                    pconf = GetDefaultHartSettings();
                    break;
                case PortCategory.Radio:
                    // The port type decides the radio's default baud rate and init string.
                    pconf = GetDefaultRadioSettings(portData.PortType);
                    break;
                case PortCategory.USB:
                    pconf = GetDefaultUsbSettings();
                    break;
                default:
                    pconf = GetDefaultSettings(portCategory);
                    break;
            }

            return pconf;
        }

        /// <summary>
        /// Looks for port number 1 on a module type chosen by the RTU type. If that port has an
        /// IPAddress parameter for the processor, a PortData for it is returned; otherwise null is
        /// returned. RTU types that are not listed search module type 0.
        /// </summary>
        public IPortData GetDefaultPortData(IRtu rtu, int processorId)
        {
            var portDataRows = Project.GetRtuPorts(rtu.Id, processorId);

            var moduleType = 0;
            switch (rtu.RtuType)
            {
                case RtuTypes.SCADAPack:
                    moduleType = 60;
                    break;
                case RtuTypes.SCADASense:
                    moduleType = 132;
                    break;
            }

            var filter = "ModuleType = " + moduleType + " AND PortNumber = 1";
            var rowArr = portDataRows.Select(filter);
            if (rowArr.Length > 0)
            {
                // The temporary Port is built with a NullPortModel and a null module model, which
                // is enough to read its parameters.
                var tempPort = new Port(Project, rowArr[0], new NullPortModel(rtu.Model), _logger, null, rtu.Model);
                var defPortConfig = new PortConfigEthernet(_logger) {IPAddress = tempPort.GetParam("IPAddress", processorId)};
                // A null IPAddress means the port has no address stored for this processor, and
                // the method falls through to return null.
                if (defPortConfig.IPAddress != null)
                {
                    defPortConfig.NetMask = tempPort.GetParam("NetMask", processorId);
                    defPortConfig.Gateway = tempPort.GetParam("Gateway", processorId);
                    defPortConfig.Protocols = tempPort.GetParam("Protocols", processorId);

                    var paramFilter = "ID = " + tempPort.Id;
                    var paramRowsArr = ParamTable.Select(paramFilter);

                    var prmHash = new Dictionary<string, string>();
                    foreach (var paramRow in paramRowsArr)
                    {
                        prmHash.Add(paramRow["Name"].ToString(), paramRow["Val"].ToString());
                    }
                    return new PortData(tempPort);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when no row has this id. When the caller supplies no real model (null or a
        /// NullPortModel), the model is loaded by id from the interop and its Rtu is set to
        /// rtuModel. A supplied model is used as it is. The Port's module model is taken from the
        /// port model.
        /// </summary>
        public IPort GetPort(int id, IPortModel portModel, IRtuModel rtuModel)
        {
            Port p = null;
            var row = GetRow(id);
            if (row != null)
            {
                if (portModel == null || portModel is NullPortModel)
                {
                    portModel = _legacyInterop.Ports.GetById(id);
                    portModel.Rtu = rtuModel;
                }

                p = new Port(Project, row, portModel, _logger, portModel.Module, rtuModel);
            }
            return p;
        }

        /// <summary>
        /// Reads an existing port's stored settings into a PortConfig of the type that matches the
        /// category. The three Ethernet-like categories share GetEthernetSettings. Categories that
        /// are not listed get a base PortConfig from GetSettings.
        /// </summary>
        public PortConfig GetPortConfig(IPortData portData)
        {
            var p = GetPort(portData.PortId, portData.Model, portData.Model.Rtu);
            PortConfig pconf = null;
            var cat = portData.Category;
            switch (cat)
            {
                case PortCategory.TCPIP:
                case PortCategory.Wiz3Ec:
                case PortCategory.Wiz5Ec:
                    pconf = GetEthernetSettings(p);
                    break;
                case PortCategory.RS232:
                    pconf = GetSerialSettings(p);
                    break;
                case PortCategory.Line2:
                    pconf = GetLine2Settings(p);
                    break;
                case PortCategory.Hart:
                    pconf = GetHartSettings(p);
                    break;
                case PortCategory.Radio:
                    pconf = GetRadioSettings(p);
                    break;
                case PortCategory.Modem:
                    pconf = GetModemSettings(p);
                    break;
                case PortCategory.USB:
                    pconf = GetUsbSettings(p);
                    break;
                default:
                    pconf = GetSettings(p, portData.Category);
                    break;
            }
            return pconf;
        }

        /// <summary>
        /// Writes a PortConfig into a port's parameters. A port with no PortType parameter first
        /// gets its category's defaults, so parameters the config does not cover still have values.
        /// RS232, Line2 and Hart all go through SetSerialSettings, which needs a PortConfigSerial.
        /// </summary>
        public void SetPortSettings(int portId, PortConfig portConfig, List<IPortData> ports, PortCategory category, IPortModel portModel)
        {
            var p = GetPort(portId, portModel, portModel.Rtu);

            if (p.GetParam("PortType") == null)
            {
                SetDefaultPortSettings(p, category, ports);
            }

            // EnableKingfisher is called on the config before any parameter is written.
            portConfig.EnableKingfisher();

            var cat = category;
            switch (cat)
            {
                case PortCategory.TCPIP:
                case PortCategory.Wiz3Ec:
                case PortCategory.Wiz5Ec:
                    SetEthernetSettings(p, portConfig);
                    break;
                case PortCategory.RS232:
                case PortCategory.Line2:
                case PortCategory.Hart:
                    SetSerialSettings(p, portConfig);
                    break;
                case PortCategory.Modem:
                    SetModemSettings(p, portConfig);
                    break;
                case PortCategory.Radio:
                    SetRadioSettings(p, portConfig);
                    break;
                case PortCategory.USB:
                    SetUsbSettings(p, portConfig);
                    break;
                default:
                    SetSettings(p, portConfig);
                    break;
            }
        }

        /// <summary>
        /// Returns false as soon as a port in one of the listed categories shares p's subnet. A
        /// port with the same slot and port number as p counts as p itself and is ignored. An empty
        /// list returns true.
        /// </summary>
        public bool UniqueSubnet(IPortData p, List<IPortData> ports, PortCategory[] categories)
        {
            var unique = true;

            foreach (var port in ports)
            {
                if (port.SlotNumber != p.SlotNumber || port.PortNumber != p.PortNumber)
                {
                    if (Array.IndexOf(categories, port.Category) >= 0)
                    {
                        var sameSubnet = IpUtils.InSameSubnet(p.IpAddress, p.NetMask, port.IpAddress, port.NetMask);
                        if (sameSubnet)
                        {
                            unique = false;
                            break;
                        }
                    }
                }
            }

            return unique;
        }

        /// <summary>
        /// Makes a component's port rows match the list. Rows for the component and processor that
        /// are not in the list are deleted. Entries whose PortId is -10000 are added through
        /// AddDevice. Other entries are found by id, and their fields and settings are rewritten. A
        /// non-processor module always uses processor id 0.
        /// </summary>
        public void UpdateModulePorts(int componentId, List<IPortData> ports, int processorId)
        {
            var module = Project.Modules.GetModule(componentId);
            if (!module.IsProcessor())
                processorId = 0;

            // Deletion has to run before the additions. New rows get real ids while their list
            // entries still carry -10000, so a deletion pass run afterwards would remove them.
            DeletePortRowsThatShouldNotBeKept(ports, componentId, processorId);

            foreach (var pd in ports)
            {
                if (pd.PortId == -10000)
                {
                    var newPort = AddDevice(pd.PortType, pd.PortNumber, pd.CardSlotNumber, pd.Timeout, pd.Retries, componentId, processorId, module, pd.Model);
                    // Settings are written using the new port's real id.
                    SetPortSettings(newPort.Id, pd.PortConfig, ports, pd.Category, pd.Model);
                }
                else
                {
                    var p = GetPort(pd.PortId, pd.Model, pd.Model.Rtu);
                    // An entry whose id has no row is skipped.
                    if (p != null)
                    {
                        p.PortType = pd.PortType;
                        p.Number = pd.PortNumber;
                        p.CardSlotNumber = pd.CardSlotNumber;
                        p.Timeout = pd.Timeout;
                        p.Retries = pd.Retries;
                        SetPortSettings(pd.PortId, pd.PortConfig, ports, pd.Category, pd.Model);
                    }
                }
            }
        }

        /// <summary>
        /// Selects every port row of the component from the database's port table, on any
        /// processor. The static overload then keeps only the rows for the given processor.
        /// </summary>
        private void DeletePortRowsThatShouldNotBeKept(IEnumerable<IPortData> portsToKeep, int componentIdToDeletePortsFrom, int processorIdToDeletePortsFrom)
        {
            var filter = $"ComponentID = {componentIdToDeletePortsFrom}";
            var portRowsForComponent = Project.Database.TblPort.Select(filter);
            DeletePortRowsThatShouldNotBeKept(portsToKeep, processorIdToDeletePortsFrom, portRowsForComponent);
        }

        /// <summary>
        /// Deletes each live row that belongs to the processor and whose PortID is not among the
        /// PortIds of the entries to keep. For keep ids {5, 8} and rows 5, 6 and 8 on the
        /// processor, only row 6 is deleted, and rows on other processors are not touched. An empty
        /// keep list deletes every row of that processor.
        /// </summary>
        public static void DeletePortRowsThatShouldNotBeKept(IEnumerable<IPortData> portsToKeep, int processorIdToDeletePortsFrom, DataRow[] portRowsForComponent)
        {
            var portIdsToKeep = portsToKeep.Select(portToKeep => portToKeep.PortId).ToArray();
            // Rows that are already deleted or detached are skipped, so only live rows are
            // considered.
            var undeletedPortRows = portRowsForComponent.Where(portRow => portRow.RowState != DataRowState.Deleted && portRow.RowState != DataRowState.Detached);
            foreach (var portRow in undeletedPortRows)
            {
                var processorId = (int) portRow["ProcessorId"];
                if (processorId == processorIdToDeletePortsFrom)
                {
                    var portIdFromPortRow = Convert.ToInt32(portRow["PortID"]);
                    var portRowHasBeenFound = portIdsToKeep.Contains(portIdFromPortRow);
                    if (!portRowHasBeenFound)
                    {
                        portRow.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Groups the entries by ComponentId, in the order each component is first seen, and calls
        /// UpdateModulePorts once for each component with that component's entries. Components with
        /// no entries in the list are not visited, so their ports stay as they are. An empty list
        /// does nothing.
        /// </summary>
        public void UpdateRTUPorts(int RTUID, List<IPortData> ports, int processorId)
        {
            // split list into sub-lists based on module
            var compIds = new List<int>();
            foreach (var pd in ports)
            {
                if (!compIds.Contains(pd.ComponentId))
                {
                    compIds.Add(pd.ComponentId);
                }
            }

            foreach (var compId in compIds)
            {
                var modPortList = new List<IPortData>();
                foreach (var pd in ports)
                {
                    if (pd.ComponentId == compId)
                    {
                        modPortList.Add(pd);
                    }
                }

                UpdateModulePorts(compId, modPortList, processorId);
            }
        }

        /// <summary>
        /// Builds a PortData for each port row the project holds for the RTU and processor. Each
        /// Port gets a NullPortModel filled from its row and a null module model. It logs through
        /// the static logger because this method is static.
        /// </summary>
        public static List<IPortData> GetPortData(IRtu rtu, int processorId)
        {
            var proj = rtu.Project;
            var rows = proj.GetRtuPorts(rtu.Id, processorId);
            var ports = new List<IPortData>();

            foreach (DataRow dr in rows.Rows)
            {
                var model = NewNullPortModelWithEnoughInfoForCommsAnalyzerPortNumbering(rtu, dr);
                var port = new Port(proj, dr, model, _staticLogger, null, rtu.Model);

                var portData = new PortData(port);
                ports.Add(portData);
            }

            return ports;
        }

        private static NullPortModel NewNullPortModelWithEnoughInfoForCommsAnalyzerPortNumbering(IRtu rtu, DataRow dr)
        {
            // Doesn't include everything in the model because there isn't legacy data because it was never saved for 
            // a port in this module if it never had it's settings dialog opened
            var portType = (RTUPortType)dr["PortType"];
            // A DBNull in PortType, PortNumber or CardSlotNumber makes these casts throw.
            var portNumber = (int)dr["PortNumber"];
            var cardSlotNumber = (int)dr["CardSlotNumber"];
            var model = new NullPortModel(rtu.Model)
            {
                PortType = portType,
                PortNumber = portNumber,
                CardSlotNumber = cardSlotNumber
            };
            return model;
        }

        /// <summary>
        /// Reads a serial port's stored settings. InsertSerialSettings fills the fields and falls
        /// back to defaults where values are missing.
        /// </summary>
        public PortConfigSerial GetSerialSettings(IPort port)
        {
            var pconf = new PortConfigSerial(_logger);
            InsertSerialSettings(pconf, port);
            return pconf;
        }

        /// <summary>
        /// A port with no PortType parameter gets its category's defaults. Otherwise the PortType
        /// text is taken from CategoryStr rather than from the stored value, and only Protocols is
        /// read from the port.
        /// </summary>
        public PortConfig GetSettings(IPort port, PortCategory category)
        {
            PortConfig pconf = null;
            if (port.GetParam("PortType") == null)
            {
                pconf = GetDefaultSettings(category);
            }
            else
            {
                // Parameters are read under the processor id of the port's RTU.
                var processorId = port.RTU.GetProcessorId();
                pconf = new PortConfig(_logger)
                {
                    PortType = CategoryStr[(int) category],
                    Protocols = port.GetParam("Protocols", processorId)
                };
            }

            return pconf;
        }

        public void MakeUniqueDefaultSubnet(IPortData p, List<IPortData> ports, PortCategory[] categories)
        {
            if (ports == null)
                return;

            var unique = false;

            var maskStr = "255.255.255.0";
            var number = new[] {192, 168, 0, 1};
            var ipAddress = $"{number[0]}.{number[1]}.{number[2]}.{number[3]}";
            while (!unique)
            {
                ipAddress = $"{number[0]}.{number[1]}.{number[2]}.{number[3]}";
                unique = true;

                foreach (var port in ports)
                {
                    if (port.SlotNumber != p.SlotNumber || port.PortNumber != p.PortNumber)
                    {
                        if (Array.IndexOf(categories, port.Category) >= 0)
                        {
                            var sameSubnet = IpUtils.InSameSubnet(ipAddress, maskStr, port.IpAddress, port.NetMask);
                            if (sameSubnet)
                            {
                                unique = false;
                                number[2]++;
                                if (number[2] <= 254)
                                    break;
                                number[2] = 0;
                                number[1]++;
                                if (number[1] <= 254)
                                    break;
                                number[1] = 168;
                                number[0]++;
                                if (number[0] <= 254)
                                    break;
                                {
                                    if (maskStr == "255.255.255.255")
                                    {
                                        number[0] = 0;
                                        number[1] = 0;
                                        number[2] = 0;
                                        number[3] = 0;
                                        sameSubnet = false;
                                        unique = true;
                                    }
                                    maskStr = "255.255.255.255";
                                    number[0] = 192;
                                }
                                break;
                            }
                        }
                    }
                }
            }

            p.IpAddress = ipAddress;
            p.NetMask = maskStr;
        }

        // Deletes port data from the data tables, optionally keeping the main port
        private void DeletePorts(int destModuleId, int processorId, bool exceptMainPort, IModule destinationModule)
        {
            // Port models are removed before the table rows. The protocols are deleted using the
            // processor id alone, whatever the module or exceptMainPort.
            DeletePortModels(processorId, exceptMainPort, destinationModule);

            _legacyInterop.Protocols.DeleteForProcessor(processorId);

            var filter = "ProcessorId=" + processorId + " and ComponentID=" + destModuleId;
            if (exceptMainPort)
            {
                filter += " and PortType <> " + (int) RTUPortType.RTUExpansion;
            }
            // CurrentRows keeps rows that are already deleted out of both the logged count and the
            // deletion loop.
            var rows = DeviceTable.Select(filter, "", DataViewRowState.CurrentRows);
            _logger.Debug("Deleting {0} ports for module ID {1} / processor {2}.", rows.Length, destModuleId, processorId);
            foreach (var row in rows)
            {
                row.Delete();
            }
        }

        /// <summary>
        /// This method knows about special structural constraints as it deletes port models. For example where
        /// main port can not be deleted.
        /// </summary>
        private void DeletePortModels(int processorId, bool exceptMainPort, IModule module)
        {
            // Matches models on the same processor whose module equals the given module's model.
            var allPortModelsToDelete = _legacyInterop.Ports.SearchFor(x => x.ProcessorId == processorId && module.Model.Equals(x.Module));
            if (exceptMainPort)
            {
                allPortModelsToDelete = allPortModelsToDelete.Where(x => x.PortType != RTUPortType.RTUExpansion);
            }
            // ToArray collects the matches before any deletion, so models are not deleted while
            // the query is still being enumerated.
            foreach (var portModelToDelete in allPortModelsToDelete.ToArray())
            {
                _legacyInterop.Ports.Delete(portModelToDelete);
            }
        }

        private PortConfigEthernet GetDefaultEthernetSettings()
        {
            var pcEth = new PortConfigEthernet(_logger);
            pcEth.PortType = CategoryStr[1];
            pcEth.IPAddress = "192.168.0.1";
            pcEth.NetMask = "255.255.255.0";
            pcEth.Gateway = "0.0.0.0";
            pcEth.AddSelectedProtocol(RtuProtocolType.RTUDefault);
            return pcEth;
        }

        /// <summary>
        /// Starts from the SCADAPack serial defaults, sets the baud rate to 1200, and replaces the
        /// protocol selection with Hart alone.
        /// </summary>
        private PortConfig GetDefaultHartSettings()
        {
            var pconf = new PortConfigSerial(_logger);
            InsertDefaultSerialSettings(pconf, RTUModuleType.SCADAPack);
            pconf.PortType = CategoryStr[6];
            pconf.BaudRate = "1200";
            pconf.DataBits = "8";
            pconf.Parity = "N";
            pconf.StopBits = "1";
            pconf.SelectedProtocols.Clear();
            pconf.AddSelectedProtocol(RtuProtocolType.Hart);
            return pconf;
        }

        /// <summary>
        /// Uses the same serial base at 1200 baud. Unlike the Hart default, the RTUDefault protocol
        /// added by the base stays selected.
        /// </summary>
        private PortConfigSerial GetDefaultLine2Settings()
        {
            var pconf = new PortConfigSerial(_logger);
            InsertDefaultSerialSettings(pconf, RTUModuleType.SCADAPack);
            pconf.PortType = CategoryStr[5];
            pconf.BaudRate = "1200";
            pconf.DataBits = "8";
            pconf.Parity = "N";
            pconf.StopBits = "1";
            return pconf;
        }

        /// <summary>
        /// SCADAPack serial defaults, so the baud rate is 57600, with HasModem set. PortType stays
        /// the serial text written by InsertDefaultSerialSettings.
        /// </summary>
        private PortConfigModem GetDefaultModemSettings()
        {
            var pconf = new PortConfigModem(_logger);
            InsertDefaultSerialSettings(pconf, RTUModuleType.SCADAPack);
            pconf.HasModem = true;
            return pconf;
        }

        /// <summary>
        /// A Radio900 port gets 19200 baud and its own init string; any other port type gets 9600.
        /// Both use 8 data bits, no parity and 1 stop bit. The VendorId, DestinationAdd and
        /// HoppingPattern set here are not the values SetDefaultRadioSettings writes (16, 0 and 0).
        /// </summary>
        private PortConfigRadio GetDefaultRadioSettings(RTUPortType portType)
        {
            var pconf = new PortConfigRadio(_logger);
            InsertDefaultSerialSettings(pconf, RTUModuleType.SCADAPack);
            pconf.PortType = CategoryStr[7];
            pconf.HasModem = false;

            if (portType == RTUPortType.Radio900)
            {
                pconf.BaudRate = "19200";
                pconf.DataBits = "8";
                pconf.Parity = "N";
                pconf.StopBits = "1";
                pconf.InitString = "ATAT2,BT0,RR10";
            }
            else
            {
                pconf.BaudRate = "9600";
                pconf.DataBits = "8";
                pconf.Parity = "N";
                pconf.StopBits = "1";
                pconf.InitString = "ATAT2,BT0,MT0";
            }

            pconf.VendorId = 0x3332;
            pconf.DestinationAdd = 0xffff;
            pconf.HoppingPattern = 0x0000;

            return pconf;
        }

        private PortConfigSerial GetDefaultSerialSettings(RTUModuleType modType)
        {
            var pconf = new PortConfigSerial(_logger);
            InsertDefaultSerialSettings(pconf, modType);
            return pconf;
        }

        /// <summary>
        /// Base config for categories without their own config type: the CategoryStr text for the
        /// category, with RTUDefault as the only protocol.
        /// </summary>
        private PortConfig GetDefaultSettings(PortCategory category)
        {
            var pconf = new PortConfig(_logger)
            {
                PortType = CategoryStr[(int) category]
            };
            pconf.SelectedProtocols.Clear();
            pconf.AddSelectedProtocol(RtuProtocolType.RTUDefault);
            return pconf;
        }

        /// <summary>
        /// Default USB config with external storage turned off.
        /// </summary>
        private PortConfigUsb GetDefaultUsbSettings()
        {
            var pconf = new PortConfigUsb(_logger)
            {
                UseExternalStorage = false
            };
            return pconf;
        }

        /// <summary>
        /// Wiz3Ec gets CategoryStr[8] and any other category gets CategoryStr[9]. The address
        /// fields match the Ethernet default.
        /// </summary>
        private PortConfigEthernet GetDefaultWizSettings(PortCategory category)
        {
            var pcEth = new PortConfigEthernet(_logger)
            {
                PortType = category == PortCategory.Wiz3Ec ? CategoryStr[8] : CategoryStr[9],
                IPAddress = "192.168.0.1",
                NetMask = "255.255.255.0",
                Gateway = "0.0.0.0"
            };
            pcEth.AddSelectedProtocol(RtuProtocolType.RTUDefault);
            return pcEth;
        }

        /// <summary>
        /// Reads the stored serial settings, then sets PortType and the line settings to fixed
        /// values (1200 baud, 8 data bits, no parity, 1 stop bit), so any stored values for those
        /// are not used.
        /// </summary>
        private PortConfigSerial GetHartSettings(IPort port)
        {
            var pconf = new PortConfigSerial(_logger);
            InsertSerialSettings(pconf, port);
            pconf.PortType = CategoryStr[6];
            pconf.BaudRate = "1200";
            pconf.DataBits = "8";
            pconf.Parity = "N";
            pconf.StopBits = "1";
            return pconf;
        }

        /// <summary>
        /// Like GetHartSettings but with the line2 type text. The stored baud rate and framing are
        /// replaced by fixed values (1200 baud, 8 data bits, no parity, 1 stop bit).
        /// </summary>
        private PortConfigSerial GetLine2Settings(IPort port)
        {
            var pconf = new PortConfigSerial(_logger);
            InsertSerialSettings(pconf, port);
            pconf.PortType = CategoryStr[5];
            pconf.BaudRate = "1200";
            pconf.DataBits = "8";
            pconf.Parity = "N";
            pconf.StopBits = "1";

            return pconf;
        }

        /// <summary>
        /// PortType is set to 'modem' and HasModem to true, whatever is stored.
        /// </summary>
        private PortConfigModem GetModemSettings(IPort port)
        {
            var pconf = new PortConfigModem(_logger);
            InsertSerialSettings(pconf, port);
            pconf.PortType = "modem";
            pconf.HasModem = true;
            return pconf;
        }

        /// <summary>
        /// Looks the row up by primary key; GetPort treats null as meaning there is no such port.
        /// </summary>
        private DataRow GetRow(int id)
        {
            return GetByPrimaryKey(id);
        }

        /// <summary>
        /// Reads the five Ethernet parameters under the RTU's processor id, without applying any
        /// defaults.
        /// </summary>
        private PortConfigEthernet GetEthernetSettings(IPort port)
        {
            var processorId = port.RTU.GetProcessorId();
            var pc = new PortConfigEthernet(_logger)
            {
                PortType = port.GetParam("PortType", processorId),
                IPAddress = port.GetParam("IPAddress", processorId),
                NetMask = port.GetParam("NetMask", processorId),
                Gateway = port.GetParam("Gateway", processorId),
                Protocols = port.GetParam("Protocols", processorId)
            };
            return pc;
        }

        /// <summary>
        /// Reads the serial fields first, then the radio fields, passing defaults of 16, 65535 and
        /// 0 to GetIntParam. PointMode is derived only after those values are set on the config.
        /// </summary>
        private PortConfigRadio GetRadioSettings(IPort port)
        {
            var processorId = port.RTU.GetProcessorId();
            var pc = new PortConfigRadio(_logger);
            InsertSerialSettings(pc, port);

            pc.VendorId = port.GetIntParam("VendorId", 16, processorId);
            pc.DestinationAdd = port.GetIntParam("DestinationAdd", 65535, processorId, true);
            pc.HoppingPattern = port.GetIntParam("HoppingPattern", 0, processorId);

            pc.PointMode = pc.GetPointMode();

            return pc;
        }

        /// <summary>
        /// ExternStorage is read as a bool, defaulting to false.
        /// </summary>
        private PortConfigUsb GetUsbSettings(IPort port)
        {
            var processorId = port.RTU.GetProcessorId();
            var pc = new PortConfigUsb(_logger)
            {
                UseExternalStorage = port.GetBoolParam("ExternStorage", false, processorId)
            };
            return pc;
        }

        /// <summary>
        /// Fills every serial field with a default. SCADAPack350 and SCADAPack470 get 9600 baud,
        /// and every other module type gets 57600. RTUDefault is added to the selected protocols
        /// rather than replacing them.
        /// </summary>
        private void InsertDefaultSerialSettings(PortConfigSerial pc, RTUModuleType modType)
        {
            pc.PortType = CategoryStr[2];
            if (modType == RTUModuleType.SCADAPack350 || modType == RTUModuleType.SCADAPack470)
            {
                pc.BaudRate = "9600";
            }
            else
            {
                pc.BaudRate = "57600";
            }

            pc.DataBits = "8";
            pc.Parity = "N";
            pc.StopBits = "1";
            pc.AddSelectedProtocol(RtuProtocolType.RTUDefault);
            pc.HasModem = false;
            pc.InitString = "AT&FTE0V0S0=2&W";
            pc.DialTimeout = 45;
            pc.OnlineInactivity = 45;
            pc.HangupAfter = 45;
            pc.HasTx = true;
            pc.PreTx = 0;
            pc.PostTx = 0;
            pc.QuietTime = 0;
            pc.MasterOnly = false;
        }

        /// <summary>
        /// Reads each serial parameter under the RTU's processor id. DataBits, Parity and StopBits
        /// each fall back on their own to 8, N and 1.
        /// </summary>
        private void InsertSerialSettings(PortConfigSerial pc, IPort port)
        {
            var processorId = port.RTU.GetProcessorId();
            pc.PortType = port.GetParam("PortType", processorId);
            pc.BaudRate = port.GetParam("BaudRate", processorId);
            pc.DataBits = port.GetParam("DataBits", processorId);
            if (pc.DataBits == null)
                pc.DataBits = "8";
            pc.Parity = port.GetParam("Parity", processorId);
            if (pc.Parity == null)
                pc.Parity = "N";
            pc.StopBits = port.GetParam("StopBits", processorId);
            if (pc.StopBits == null)
                pc.StopBits = "1";
            pc.Protocols = port.GetParam("Protocols", processorId);

            // When PortType is missing, the serial defaults for the module type overwrite the
            // fields read above, including BaudRate and Protocols. The fields from HasModem onward
            // are then read from the parameters in either case.
            if (pc.PortType == null)
            {
                InsertDefaultSerialSettings(pc, port.GetModule().Type);
            }

            pc.HasModem = port.GetBoolParam("Modem", false, processorId);
            pc.InitString = port.GetParam("String", processorId);
            // The fallbacks here are 10, 60 and 60, whereas SetDefaultSerialSettings writes 45 for
            // all three.
            pc.DialTimeout = port.GetIntParam("DialTimeout", 10, processorId);
            pc.OnlineInactivity = port.GetIntParam("OnlineInactivity", 60, processorId);
            pc.HangupAfter = port.GetIntParam("HangupAfter", 60, processorId);
            pc.HasTx = port.GetBoolParam("HasTx", true, processorId);
            pc.PreTx = port.GetIntParam("PreTx", 0, processorId);
            pc.PostTx = port.GetIntParam("PostTx", 0, processorId);
            pc.QuietTime = port.GetIntParam("QuietTime", 0, processorId);
            pc.MasterOnly = port.GetBoolParam("MasterOnly", false, processorId);
        }

        private void SetDefaultEthernetSettings(IPort port, List<IPortData> ports)
        {
            var p = new PortData(port);
            var mkUnique = new[] {PortCategory.Wiz3Ec, PortCategory.Wiz5Ec};

            MakeUniqueDefaultSubnet(p, ports, mkUnique);
            port.SetParam("IPAddress", p.IpAddress);
            port.SetParam("NetMask", p.NetMask);
            port.SetParam("PortType", "eth");
            port.SetParam("Gateway", "0.0.0.0");
            port.AddProtocol(RtuProtocolType.RTUDefault, port.ProcessorId);
        }

        /// <summary>
        /// Writes only PortType and Protocols; no other serial parameter is set.
        /// </summary>
        private void SetDefaultHartSettings(IPort port)
        {
            port.SetParam("PortType", "hart");
            port.SetParam("Protocols", "19");
        }

        /// <summary>
        /// The serial defaults are written first because they also set PortType and BaudRate; the
        /// line2 values then overwrite them.
        /// </summary>
        private void SetDefaultLine2Settings(IPort port)
        {
            SetDefaultSerialSettings(port);
            port.SetParam("PortType", "line2");
            port.SetParam("BaudRate", "1200");
        }

        /// <summary>
        /// The serial defaults are written first, then PortType becomes 'modem' and Modem becomes
        /// true.
        /// </summary>
        private void SetDefaultModemSettings(IPort port)
        {
            SetDefaultSerialSettings(port);
            port.SetParam("PortType", "modem");
            port.SetParam("Modem", true);
        }

        /// <summary>
        /// Chooses the default-writing method by category. Categories that are not listed get only
        /// PortType and Protocols.
        /// </summary>
        private void SetDefaultPortSettings(IPort port, PortCategory category, List<IPortData> ports)
        {
            var cat = category;
            switch (cat)
            {
                case PortCategory.TCPIP:
                    SetDefaultEthernetSettings(port, ports);
                    break;
                case PortCategory.Wiz3Ec:
                case PortCategory.Wiz5Ec:
                    SetDefaultWizSettings(port, ports, category);
                    break;
                case PortCategory.RS232:
                    SetDefaultSerialSettings(port);
                    break;
                case PortCategory.Modem:
                    SetDefaultModemSettings(port);
                    break;
                case PortCategory.Line2:
                    SetDefaultLine2Settings(port);
                    break;
                case PortCategory.Hart:
                    SetDefaultHartSettings(port);
                    break;
                case PortCategory.Radio:
                    SetDefaultRadioSettings(port);
                    break;
                case PortCategory.USB:
                    SetDefaultUsbSettings(port);
                    break;
                default:
                    SetDefaultSettings(port, category);
                    break;
            }
        }

        /// <summary>
        /// The serial defaults are written first, so Modem, PortType, BaudRate and String overwrite
        /// them. A Radio900 port gets 19200 baud; any other port type gets 9600.
        /// </summary>
        private void SetDefaultRadioSettings(IPort port)
        {
            SetDefaultSerialSettings(port);
            port.SetParam("Modem", false);
            port.SetParam("PortType", "radio");
            if (port.PortType == RTUPortType.Radio900)
            {
                port.SetParam("BaudRate", "19200");
                port.SetParam("String", "ATAT2,BT0,RR10,MD3,AM");
            }
            else
            {
                port.SetParam("BaudRate", "9600");
                port.SetParam("String", "ATAT2,BT0,CF2,PL4,BR0,MD5,AM,MT0");
            }

            port.SetIntParam("VendorId", 16);
            port.SetIntParam("DestinationAdd", 0x00);
            port.SetIntParam("HoppingPattern", 0x00);
        }

        /// <summary>
        /// Writes parameters without passing a processor id, unlike the Set*Settings methods, which
        /// pass the RTU's processor id.
        /// </summary>
        private void SetDefaultSerialSettings(IPort port)
        {
            port.SetParam("PortType", CategoryStr[2]);
            port.SetParam("Protocols", "1");
            port.SetParam("DataBits", "8");
            port.SetParam("Parity", "N");
            port.SetParam("StopBits", "1");
            port.SetParam("Modem", false);
            port.SetParam("String", "AT&FTE0V0S0=2&W");
            port.SetParam("DialTimeout", 45);
            port.SetParam("OnlineInactivity", 45);
            port.SetParam("HangupAfter", 45);
            var modType = port.GetModule().Type;
            // HasTx is true only for the four module types listed and false for any other.
            var hasTxField = (modType == RTUModuleType.SCADAPack ||
                              modType == RTUModuleType.SCADAPack350 ||
                              modType == RTUModuleType.SCADAPack470 ||
                              modType == RTUModuleType.SCADASense4203);
            port.SetParam("HasTx", hasTxField);
            port.SetParam("PreTx", 0);
            port.SetParam("PostTx", 0);
            port.SetParam("QuietTime", 0);
            port.SetParam("MasterOnly", false);

            if (modType == RTUModuleType.SCADAPack350 || modType == RTUModuleType.SCADAPack470)
            {
                port.SetParam("BaudRate", "9600");
            }
            else
            {
                port.SetParam("BaudRate", "57600");
            }
        }

        /// <summary>
        /// PortType comes from CategoryStr by category value, and Protocols is set to '1'.
        /// </summary>
        private void SetDefaultSettings(IPort port, PortCategory category)
        {
            port.SetParam("PortType", CategoryStr[(int) category]);
            port.SetParam("Protocols", "1");
        }

        /// <summary>
        /// ExternStorage is written as the string '0'; GetUsbSettings reads it back through
        /// GetBoolParam.
        /// </summary>
        private void SetDefaultUsbSettings(IPort port)
        {
            port.SetParam("PortType", "usb");
            port.SetParam("ExternStorage", "0");
        }

        /// <summary>
        /// Checks only against TCP/IP ports and the port's own Wiz category, so here a wiz3 port is
        /// not compared with wiz5 ports. GetDefaultPortConfig, by contrast, compares against both
        /// Wiz categories.
        /// </summary>
        private void SetDefaultWizSettings(IPort port, List<IPortData> ports, PortCategory category)
        {
            var p = new PortData(port);

            var mkUnique = new[] {PortCategory.TCPIP, category};
            MakeUniqueDefaultSubnet(p, ports, mkUnique);

            port.SetParam("IPAddress", p.IpAddress);
            port.SetParam("NetMask", p.NetMask);
            port.SetParam("PortType",
                (category == PortCategory.Wiz3Ec ? "wiz3" : "wiz5"));
            port.SetParam("Gateway", "0.0.0.0");
            port.AddProtocol(RtuProtocolType.RTUDefault, port.ProcessorId);
        }

        /// <summary>
        /// Casts the config to PortConfigEthernet. If the config is another type, or any write
        /// fails, the exception is logged at debug level and the remaining parameters are not
        /// written.
        /// </summary>
        private void SetEthernetSettings(IPort port, PortConfig pconf)
        {
            try
            {
                var pid = port.RTU.GetProcessorId();
                var pcEth = (PortConfigEthernet) pconf;
                port.SetParam("PortType", pcEth.PortType, pid);
                port.SetParam("IPAddress", pcEth.IPAddress, pid);
                port.SetParam("NetMask", pcEth.NetMask, pid);
                port.SetParam("Gateway", pcEth.Gateway, pid);
                port.SetParam("Protocols", pcEth.Protocols, pid);
            }
            catch (Exception e)
            {
                _logger.DebugException("Exception when setting ethernet settings", e);
            }
        }

        /// <summary>
        /// Writes the serial settings, then sets PortType to 'modem' and Modem to true.
        /// SetSerialSettings catches its own exceptions, so a failed cast inside it does not stop
        /// these two writes.
        /// </summary>
        private void SetModemSettings(IPort port, PortConfig pconf)
        {
            try
            {
                var pid = port.RTU.GetProcessorId();

                SetSerialSettings(port, pconf);
                port.SetParam("PortType", "modem", pid);
                port.SetParam("Modem", true, pid);
            }
            catch (Exception ex)
            {
                _logger.DebugException("Exception when setting modem settings", ex);
            }
        }

        /// <summary>
        /// Writes the serial fields first, then the radio fields. VendorId goes through SetIntParam
        /// while DestinationAdd and HoppingPattern go through SetParam. Modem is set to false after
        /// the serial write has set it from the config.
        /// </summary>
        private void SetRadioSettings(IPort port, PortConfig pconf)
        {
            try
            {
                var pid = port.RTU.GetProcessorId();
                SetSerialSettings(port, pconf);
                var pc = (PortConfigRadio) pconf;
                port.SetIntParam("VendorId", pc.VendorId, pid);
                port.SetParam("DestinationAdd", pc.DestinationAdd, pid);
                port.SetParam("HoppingPattern", pc.HoppingPattern, pid);
                port.SetParam("Modem", false, pid);
            }
            catch (Exception e)
            {
                _logger.DebugException("Exception", e);
            }
        }

        /// <summary>
        /// Casts the config to PortConfigSerial and writes all sixteen serial parameters under the
        /// RTU's processor id. If the cast or a write fails, the exception is logged at debug level
        /// and the remaining parameters are skipped.
        /// </summary>
        private void SetSerialSettings(IPort port, PortConfig pconf)
        {
            try
            {
                var pid = port.RTU.GetProcessorId();
                var pcSer = (PortConfigSerial) pconf;
                port.SetParam("PortType", pcSer.PortType, pid);
                port.SetParam("BaudRate", pcSer.BaudRate, pid);
                port.SetParam("DataBits", pcSer.DataBits, pid);
                port.SetParam("Parity", pcSer.Parity, pid);
                port.SetParam("StopBits", pcSer.StopBits, pid);
                port.SetParam("Protocols", pcSer.Protocols, pid);
                port.SetParam("Modem", pcSer.HasModem, pid);
                port.SetParam("String", pcSer.InitString, pid);
                port.SetParam("DialTimeout", pcSer.DialTimeout, pid);
                port.SetParam("OnlineInactivity", pcSer.OnlineInactivity, pid);
                port.SetParam("HangupAfter", pcSer.HangupAfter, pid);
                port.SetParam("HasTx", pcSer.HasTx, pid);
                port.SetParam("PreTx", pcSer.PreTx, pid);
                port.SetParam("PostTx", pcSer.PostTx, pid);
                port.SetParam("QuietTime", pcSer.QuietTime, pid);
                port.SetParam("MasterOnly", pcSer.MasterOnly, pid);
            }
            catch (Exception e)
            {
                _logger.DebugException("Exception", e);
            }
        }

        /// <summary>
        /// Accepts any PortConfig, since it writes only PortType and Protocols and needs no cast.
        /// </summary>
        private void SetSettings(IPort port, PortConfig pconf)
        {
            try
            {
                var pid = port.RTU.GetProcessorId();
                var pc = pconf;
                port.SetParam("PortType", pc.PortType, pid);
                port.SetParam("Protocols", pc.Protocols, pid);
            }
            catch (Exception e)
            {
                _logger.DebugException("Exception", e);
            }
        }

        /// <summary>
        /// The cast fails for any config that is not a PortConfigUsb, and the exception is logged
        /// at debug level.
        /// </summary>
        private void SetUsbSettings(IPort port, PortConfig pconf)
        {
            try
            {
                var pid = port.RTU.GetProcessorId();
                var pc = (PortConfigUsb) pconf;
                port.SetBoolParam("ExternStorage", pc.UseExternalStorage, pid);
            }
            catch (Exception e)
            {
                _logger.DebugException("Exception", e);
            }
        }

        /// <summary>
        /// The name comes from the row's PortType through the project's port class.
        /// </summary>
        protected override string GetName(DataRow row)
        {
            return Project.PortClass.GetPortName((RTUPortType) row["PortType"]);
        }

        /// <summary>
        /// The number comes from the row's PortNumber column.
        /// </summary>
        protected override int? GetNumber(DataRow row)
        {
            return Device.GetDeviceNumber("PortNumber", row);
        }
    }
}
