/*
 * Keeps the protocol rows of each RTU processor in a device table and turns them into Protocol
 * objects, each paired with a model from the legacy interop layer. Protocols are added either from
 * the protocol-class rows flagged as pre-installed or from an edited list, and each is given its
 * settings through a ProtocolConfig subclass picked by protocol type. The configs are then
 * rendered into one configuration text, followed by Modbus I/O mapping lines built from the
 * processor's IsaGraf I/O symbols. Deleting protocols during an update notifies the dictionary
 * change listener.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Components;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolCollection : DeviceCollection, IProtocolCollection
    {
        /// <summary>
        /// Notified with this collection only when UpdateDeviceProtocols has deleted at least one
        /// protocol row.
        /// </summary>
        private readonly IChangeListener<object> _dictionaryChangedListener;
        /// <summary>
        /// Source of the protocol models that are paired with each device row.
        /// </summary>
        private readonly LegacyEntitiesInterop _legacyInterop;
        private readonly ILogger _logger;

        public ProtocolCollection(DataTable devTable, DataTable paramTable, ToolboxProject tbproject, IChangeListener<object> dictionaryChangedListener,
                                  LegacyEntitiesInterop legacyInterop, ILogger logger)
            : base(devTable, paramTable, tbproject)
        {
            _dictionaryChangedListener = dictionaryChangedListener;
            _logger = logger;
            _legacyInterop = legacyInterop;
        }

        /// <summary>
        /// For every protocol-class row with PreInstalled = 1, adds that protocol type to the RTU's
        /// processor, or reuses a matching existing row, and writes the type's default settings
        /// into it.
        /// </summary>
        public void AddPreInstalledProtocols(int RTUID, int processorId, IRtu rtu)
        {
            string filter = "PreInstalled = 1";
            DataRow[] rows = Project.ProtocolClass.dtProtClass.Select(filter);

            foreach (DataRow row in rows)
            {
                var protType = (RtuProtocolType) row["ProtocolType"];
                var protocol = (Protocol) AddDevice(RTUID, protType, processorId);
                SetDefaultProtSettings(protocol.Id, protocol.Type, (Rtu) rtu);
            }
        }

        /// <summary>
        /// Returns the ProtocolID of the first row matching RTU, type and processor, or 0 when none
        /// matches.
        /// </summary>
        public int GetProtocolId(int rtuId, RtuProtocolType protType, int processorId)
        {
            int protId = 0;
            string filter = "RTUID=" + rtuId + " AND ProtocolType=" + (int) protType + " AND ProcessorId=" + processorId;
            DataRow[] rows = DeviceTable.Select(filter);
            if (rows != null && rows.Length > 0)
            {
                protId = (int) rows[0]["ProtocolID"];
            }
            return protId;
        }

        /// <summary>
        /// Hides the base AddDevice with 'new', so calls made through a DeviceCollection reference
        /// do not reach this version. A matching existing row is reused instead of adding a second
        /// row for the same RTU, type and processor.
        /// </summary>
        public new Device AddDevice(int rtuid, RtuProtocolType ProtType, int processorId)
        {
            var model = _legacyInterop.Protocols.GetByPrimitives(rtuid, ProtType, processorId);
            DataRow row = DeviceTable.NewRow();
            // The model first takes the ID of the fresh row; if a matching row already exists this
            // is replaced below by that row's ID.
            model.PersistenceId = (int) row["ProtocolID"];

            var prot = new Protocol(Project, row, _logger, model) { Type = ProtType, ParentId = rtuid, ProcessorId = processorId };

            string filter = "RtuID = " + rtuid + " and ProtocolType = " + (int) ProtType + " and ProcessorId = " + processorId;
            DataRow[] rows = DeviceTable.Select(filter);
            if (rows == null || rows.Length == 0)
            {
                // The new row is added to the table only when no row matches, so a repeated call
                // leaves one row per RTU, type and processor.
                DeviceTable.Rows.Add(row);
            }
            else
            {
                prot.DeviceRow = rows[0];
                model.PersistenceId = (int) rows[0]["ProtocolID"];
            }

            return prot;
        }

        /// <summary>
        /// Builds a config for the type without loading stored settings from any protocol row.
        /// </summary>
        public ProtocolConfig GetDefaultProtocolConfig(Rtu rtu, int processorId, RtuProtocolType protType)
        {
            ProtocolConfig pc = GetConfig(protType, rtu);
            if (protType == RtuProtocolType.DnpSlave)
            {
                var dc = (DnpSlaveProtocolConfig) pc;
                // A DNP slave's variable count is computed from the RTU and processor rather than
                // entered by the user, so NumVarsUsed is cleared.
                dc.NumVars = DnpVariables.GetNumVars(rtu, processorId);
                dc.NumVarsUsed = false;
            }
            return pc;
        }

        /// <summary>
        /// Returns null when no row has this primary key.
        /// </summary>
        public Protocol GetProtocol(int protocolId)
        {
            Protocol prot = null;
            DataRow row = GetRow(protocolId);
            if (row != null)
            {
                prot = new Protocol(Project, row, _logger, _legacyInterop.Protocols.GetById(protocolId));
            }
            return prot;
        }

        public ProtocolConfig GetProtocolConfig(int protID, RtuProtocolType protType, Rtu rtu)
        {
            Protocol prot = GetProtocol(protID);

            ProtocolConfig pc = GetConfig(protType, rtu);
            if (pc != null)
            {
                pc.Load(prot);
            }

            return pc;
        }

        /// <summary>
        /// Renders the config text of each protocol on this RTU and processor in table order, then
        /// appends the Modbus I/O mapping block.
        /// </summary>
        public string MakeProtocolsConfigText(Rtu rtu, int processorId)
        {
            var sb = new StringBuilder();
            int rtuid = rtu.Id;
            string filter = "RTUID = " + rtuid + " AND ProcessorId = " + processorId;
            DataRow[] rows = Project.Database.TblProtocol.Select(filter);
            bool isFirstProtocol = true;
            foreach (DataRow row in rows)
            {
                var protId = (int) row["ProtocolId"];
                Protocol protocol = Project.Protocols.GetProtocol(protId);
                if (protocol.ProcessorId != processorId)
                    continue;

                var protType = (RtuProtocolType) row["ProtocolType"];
                ProtocolConfig pc = GetProtocolConfig(protId, protType, rtu);
                pc.Load(protocol);

                // isFirstProtocol stays true up to and including the first IEC 101 or IEC 104
                // protocol; for rows KF, Iec104, Iec101 the first two get true and Iec101 gets
                // false.
                string text = pc.GetConfigText(rtu, processorId, isFirstProtocol);
                sb.Append(text);
                if (protocol.Type == RtuProtocolType.Iec101 || protocol.Type == RtuProtocolType.Iec104)
                {
                    isFirstProtocol = false;
                }
            }

            // The mapping text starts with a line break, so it always begins on its own line after
            // the protocol texts.
            string ioText = MakeIoMappingText(rtu, processorId);
            sb.AppendLine(ioText);
            return sb.ToString();
        }

        public void SetProtSettings(int protID, RtuProtocolType protType, ProtocolConfig pc)
        {
            Protocol prot = GetProtocol(protID);

            pc.Store(prot);
        }

        /// <summary>
        /// Syncs the table with an edited list for the RTU's current processor: rows missing from
        /// the list are deleted, and list entries are then added or updated.
        /// </summary>
        public void UpdateDeviceProtocols(Rtu rtu, List<ProtocolData> ProtocolList)
        {
            bool hasDeleted = false;
            string filter = "RTUID = " + rtu.Id;
            DataRow[] rows = Project.Database.TblProtocol.Select(filter);
            foreach (DataRow row in rows)
            {
                var procId = (int) row["ProcessorId"];
                // Rows belonging to other processors of the same RTU are left untouched.
                if (procId == rtu.ProcessorId)
                {
                    bool stillListed = false;
                    foreach (ProtocolData pd in ProtocolList)
                    {
                        if (pd.ProtocolId == Convert.ToInt32(row["ProtocolId"]))
                            stillListed = true;
                    }
                    if (!stillListed)
                    {
                        row.Delete();
                        hasDeleted = true;
                    }
                }
            }

            foreach (var proto in ProtocolList)
            {
                // An entry whose ProtocolId is -10000 is created as a new row and given its
                // settings; any other ID updates the settings of that existing row.
                if (proto.ProtocolId == -10000)
                {
                    var newProtocol = (Protocol) AddDevice(rtu.Id, proto.ProtocolType, rtu.ProcessorId);
                    SetProtSettings(newProtocol.Id, proto.ProtocolType, proto.ProtConfig);
                }
                else
                {
                    SetProtSettings(proto.ProtocolId, proto.ProtocolType, proto.ProtConfig);
                }
            }
            // Protocol variables are refreshed after all adds and updates, so they reflect the
            // final protocol set.
            rtu.IsaGraf.UpdateProtocolVars(rtu.ProcessorId);

            if (hasDeleted)
            {
                _dictionaryChangedListener.OnChange(this);
            }
        }

        /// <summary>
        /// Maps each protocol type to its config class; a type not listed gets the plain
        /// ProtocolConfig. The DNP slave and NTP configs also receive the logger, and NTP the RTU.
        /// </summary>
        private ProtocolConfig GetConfig(RtuProtocolType protType, Rtu rtu)
        {
            ProtocolConfig pc = null;
            switch (protType)
            {
                case RtuProtocolType.KF:
                    pc = new KFProtocolConfig();
                    break;
                case RtuProtocolType.DnpSlave:
                    pc = new DnpSlaveProtocolConfig(_logger);
                    break;
                case RtuProtocolType.DnpMaster:
                    pc = new DnpMasterProtocolConfig();
                    break;
                case RtuProtocolType.SnmpDaemon:
                    pc = new SnmpDaemonSlaveProtocolConfig();
                    break;
                case RtuProtocolType.Ntp:
                    pc = new NtpProtocolConfig(rtu, _logger);
                    break;
                case RtuProtocolType.Iec101:
                    pc = new Iec101ProtocolConfig();
                    break;
                case RtuProtocolType.Iec104:
                    pc = new Iec104ProtocolConfig();
                    break;
                case RtuProtocolType.Http:
                    pc = new HttpProtocolConfig();
                    break;
                case RtuProtocolType.P6008:
                    pc = new P6008ProtocolConfig();
                    break;
                case RtuProtocolType.ModbusTCPSlave:
                    pc = new MbTcpProtocolConfig();
                    break;
                case RtuProtocolType.Vvrp:
                    pc = new VrrpProtocolConfig();
                    break;
                default:
                    pc = new ProtocolConfig();
                    break;
            }

            return pc;
        }

        private DataRow GetRow(int id)
        {
            return GetByPrimaryKey(id);
        }

        private void SetDefaultProtSettings(int protId, RtuProtocolType protType, Rtu rtu)
        {
            Protocol prot = GetProtocol(protId);

            ProtocolConfig pc = GetConfig(protType, rtu);
            if (pc != null)
            {
                pc.StoreDefaults(prot);
            }
        }

        protected override string GetName(DataRow row)
        {
            return (string) row["ProtocolName"];
        }

        /// <summary>
        /// Protocols carry no number, so null is returned for every row.
        /// </summary>
        protected override int? GetNumber(DataRow row)
        {
            return null;
        }

        protected string MakeIoMappingText(Rtu rtu, int processorId)
        {
            var sb = new StringBuilder("\r\n");

            IIsaGrafDataSet ds = rtu.IsaGraf.FindIsaDataSet(processorId);
            if (ds != null)
            {
                // Only current rows are enumerated, so symbols marked deleted produce no mapping
                // line.
                DataRow[] rows = ds.TblIOSymbols.Select("", "", DataViewRowState.CurrentRows);
                foreach (DataRow row in rows)
                {
                    // The I/O symbol is wrapped again as a ToolboxSymbol over the same dataset and
                    // row so its protocol can be classified; only symbols classed as Modbus
                    // produce a line.
                    var ioSym = new ToolboxIoSymbol(rtu, ds, row, _logger);
                    var toolSym = new ToolboxSymbol(rtu, ioSym.Symbol.IsaDataSet, ioSym.Symbol.Row, _logger);
                    int protIndex = ProtocolVarInfos.GetProtocol(toolSym);
                    if (protIndex == ProtocolVarInfos.MODBUS)
                    {
                        string data = MakeModbusMappingLine(rtu, ioSym);
                        sb.AppendLine(data);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a line of the form name.vartype[register]=slot:offset for any symbol with a
        /// protocol, using the protocol's lowercased name and its prefix to read the variable type.
        /// Returns an empty string if the symbol has no ToolSym or no protocol, or if any step
        /// throws.
        /// </summary>
        protected string MakeMappingLine(Rtu rtu, ToolboxIoSymbol ioSym)
        {
            var line = "";

            try
            {
                ToolboxSymbol sym = ioSym.ToolSym;

                if (sym != null)
                {
                    int protIndex = ProtocolVarInfos.GetProtocol(sym);
                    if (protIndex != ProtocolVarInfos.NOPROTOCOL)
                    {
                        ProtocolVariableInfo protInfo = ProtocolVarInfos.Infos[protIndex];
                        string varType = sym.GetVarType(protInfo.Prefix).ToLower();

                        int tagIndex = ioSym.ToolSym.GetRegister();
                        string protName = protInfo.Name.ToLower();
                        ioSym.ToolboxModule = ioSym.FindModule();
                        line = string.Concat(protName, ".", varType, "[", tagIndex, "]=", ioSym.SlotCard, ":", ioSym.Offset);
                    }
                }
            }
            catch (Exception)
            {
            }
            return line;
        }

        /// <summary>
        /// Builds a Modbus mapping line; for a variable type starting with H, register 40, SlotCard
        /// 2 and Offset 5 the result is modbus.holding[40]=2:5. Any exception yields an empty
        /// string, which the caller still appends as an empty line.
        /// </summary>
        protected string MakeModbusMappingLine(Rtu rtu, ToolboxIoSymbol ioSym)
        {
            var line = "";

            try
            {
                ToolboxSymbol sym = ioSym.ToolSym;

                string varType = sym.GetVarType("MOD");
                if (varType != null && varType.Length > 0)
                {
                    // Only the first letter of the MOD variable type decides the table name,
                    // case-insensitively; any other letter becomes "unknown".
                    switch (Char.ToUpper(varType[0]))
                    {
                        case 'C':
                            varType = "coil";
                            break;
                        case 'D':
                            varType = "discrete";
                            break;
                        case 'H':
                            varType = "holding";
                            break;
                        case 'I':
                            varType = "input";
                            break;
                        default:
                            varType = "unknown";
                            break;
                    }
                }

                int tagIndex = ioSym.ToolSym.GetRegister();
                ioSym.ToolboxModule = ioSym.FindModule();
                // A null variable type concatenates as an empty string, giving
                // modbus.[register]=slot:offset; an empty one stays empty.
                line = "modbus." + varType + "[" + tagIndex + "]=" + ioSym.SlotCard + ":" + ioSym.Offset;
            }
            catch (Exception)
            {
            }

            return line;
        }
    }
}
