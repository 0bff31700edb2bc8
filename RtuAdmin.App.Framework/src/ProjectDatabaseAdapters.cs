/*
 * Owns one OLE DB data adapter per project table, all reading through the same connection into a
 * shared DataSet. The static constructor finishes the parameter-table queries, and the instance
 * constructor gives each adapter only a SELECT command. Load fills the DataSet tables in a fixed
 * order, AddHandlers attaches row-updated callbacks from a DataAdapterUpdatesHandler, and
 * UpdateDeleted pushes the deleted rows of one table back through a chosen adapter. Dispose
 * releases every adapter together with its commands; the connection and the DataSet are not
 * disposed here.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace RtuAdmin.App.Framework
{
    public class ProjectDatabaseAdapters : IDisposable
    {
        /// <summary>
        /// Queries list their columns explicitly, so a filled DataTable has exactly these columns
        /// rather than every column of the source table.
        /// </summary>
        private static string SELECTBP = "SELECT BPID, RTUID, BPType, Name, BPNumber FROM BP";
        /// <summary>
        /// The readonly ...PARAM queries have no initializer; the static constructor builds each
        /// one from SELECTPARAM plus a table name, e.g. SELECTPARAM + "BPParam" gives "SELECT
        /// ParamID, ID, Name, Val FROM BPParam".
        /// </summary>
        private static readonly string SELECTBPPARAM;
        private static string SELECTCOMPONENT = "SELECT ComponentID, SlotID, ComponentType, Name, ComponentNumber, Description FROM Component";
        private static string SELECTCOMPONENTCLASS = "SELECT ComponentType, Name, Description, PortTypes, EthProtocolTypes FROM ComponentClass";
        private static readonly string SELECTCOMPONENTPARAM;
        private static string SELECTGROUP = "SELECT GroupId, Name FROM RTUGroup";
        private static readonly string SELECTGROUPPARAM;
        private static string SELECTIOSCALING = "SELECT ScalingID, ComponentID, Enabled, Offset, MinValue, MaxValue, Units FROM IOScaling";
        private static string SELECTNETWORKLIST = "SELECT NetworkListID, RTUID, Target, System, RouteType, Port, Retries, Timeout, Address, Protocol, Cost, ProcessorId FROM NetworkList";
        private static readonly string SELECTNETWORKLISTPARAM;
        /// <summary>
        /// Shared prefix of every parameter-table query; its trailing space lets a table name be
        /// appended directly. The static constructor assigns the same text again.
        /// </summary>
        private static readonly string SELECTPARAM = "SELECT ParamID, ID, Name, Val FROM ";
        private static string SELECTPHONELIST = "SELECT RTUAddress, PrimaryPhone, SecondaryPhone, ProcessorId FROM PhoneList";
        private static string SELECTPORT = "SELECT PortID, ComponentID, PortNumber, PortType, Timeout, Retries, ProcessorId, CardSlotNumber FROM Port";
        private static string SELECTPORTCLASS = "SELECT PortType, Name, Description, Onboard, Category FROM PortClass";
        private static string SELECTPORTPASSTHRU = "SELECT PortPassThruID, EthernetPortID, SerialPortID, BufferTimeMilliseconds, PortNumber, EthernetPortType FROM PortPassThru";
        private static readonly string SELECTPORTPARAM;
        private static readonly string SELECTPROJECTPARAM;
        private static string SELECTPROTOCOL = "SELECT ProtocolId, RTUID, ProtocolType, ProcessorId FROM Protocol";
        private static string SELECTPROTOCOLCLASS = "SELECT ProtocolType, Name, Description, PreInstalled, Categories FROM ProtocolClass";
        private static readonly string SELECTPROTOCOLPARAM;
        private static string SELECTRTU = "SELECT RTUID, GroupId, RTUAddress, RTUType, Name, SysID, Description FROM RTU";
        private static readonly string SELECTRTUPARAM;
        private static string SELECTSLOT = "SELECT SlotID, BPID, SlotNumber FROM Slot";

        /// <summary>
        /// Public adapters can be passed to UpdateDeleted or used directly by other code; the three
        /// class-table adapters are private, get no update handler, and are only filled and
        /// disposed.
        /// </summary>
        public readonly OleDbDataAdapter DaBp;
        public readonly OleDbDataAdapter DaBpParam;
        public readonly OleDbDataAdapter DaComponent;
        public readonly OleDbDataAdapter DaComponentParam;
        public readonly OleDbDataAdapter DaGroup;
        public readonly OleDbDataAdapter DaGroupParam;
        public readonly OleDbDataAdapter DaIoScaling;
        public readonly OleDbDataAdapter DaNetworkList;
        public readonly OleDbDataAdapter DaNetworkListParam;
        public readonly OleDbDataAdapter DaPhoneList;
        public readonly OleDbDataAdapter DaPort;
        public readonly OleDbDataAdapter DaPortParam;
        public readonly OleDbDataAdapter DaPortPassThru;
        public readonly OleDbDataAdapter DaProjectParam;
        public readonly OleDbDataAdapter DaProtocol;
        public readonly OleDbDataAdapter DaProtocolParam;
        public readonly OleDbDataAdapter DaRTU;
        public readonly OleDbDataAdapter DaRTUParam;
        public readonly OleDbDataAdapter DaSlot;
        private readonly OleDbDataAdapter _daComponentClass;
        private readonly OleDbDataAdapter _daPortClass;
        private readonly OleDbDataAdapter _daProtocolClass;
        /// <summary>
        /// DataSet supplied by the caller; Load fills it and UpdateDeleted reads deleted rows from
        /// it, so both must use the same table names.
        /// </summary>
        private readonly DataSet _projectDataSet;

        /// <summary>
        /// Runs before any instance exists, so every ...PARAM query is ready by the time the
        /// constructor builds its commands. Each parameter table shares the ParamID, ID, Name, Val
        /// column layout.
        /// </summary>
        static ProjectDatabaseAdapters()
        {
            SELECTPARAM = "SELECT ParamID, ID, Name, Val FROM ";
            SELECTBPPARAM = SELECTPARAM + "BPParam";
            SELECTCOMPONENTPARAM = SELECTPARAM + "ComponentParam";
            SELECTGROUPPARAM = SELECTPARAM + "RTUGroupParam";
            SELECTNETWORKLISTPARAM = SELECTPARAM + "NetworkListParam";
            SELECTPORTPARAM = SELECTPARAM + "PortParam";
            SELECTPROJECTPARAM = SELECTPARAM + "ProjectParam";
            SELECTPROTOCOLPARAM = SELECTPARAM + "ProtocolParam";
            SELECTRTUPARAM = SELECTPARAM + "RTUParam";
        }
        
        /// <summary>
        /// Only SelectCommand is set on each adapter; insert, update and delete commands are not
        /// created here, and OleDbDataAdapter.Update throws for any changed row whose kind of
        /// change has no command.
        /// </summary>
        public ProjectDatabaseAdapters(DataSet projectDataSet, OleDbConnection conn)
        {
            _projectDataSet = projectDataSet;

            DaProjectParam = new OleDbDataAdapter();
            // Every command shares conn; Fill opens a closed connection itself and closes it again
            // afterwards, and leaves an already open one open.
            DaProjectParam.SelectCommand = new OleDbCommand(SELECTPROJECTPARAM, conn);

            DaGroup = new OleDbDataAdapter();
            DaGroup.SelectCommand = new OleDbCommand(SELECTGROUP, conn);

            DaGroupParam = new OleDbDataAdapter();
            DaGroupParam.SelectCommand = new OleDbCommand(SELECTGROUPPARAM, conn);

            DaRTU = new OleDbDataAdapter();
            DaRTU.SelectCommand = new OleDbCommand(SELECTRTU, conn);
            DaRTUParam = new OleDbDataAdapter();
            DaRTUParam.SelectCommand = new OleDbCommand(SELECTRTUPARAM, conn);

            DaProtocol = new OleDbDataAdapter();
            DaProtocol.SelectCommand = new OleDbCommand(SELECTPROTOCOL, conn);
            DaProtocolParam = new OleDbDataAdapter();
            DaProtocolParam.SelectCommand = new OleDbCommand(SELECTPROTOCOLPARAM, conn);
            _daProtocolClass = new OleDbDataAdapter();
            _daProtocolClass.SelectCommand = new OleDbCommand(SELECTPROTOCOLCLASS, conn);

            DaBp = new OleDbDataAdapter();
            DaBp.SelectCommand = new OleDbCommand(SELECTBP, conn);

            DaNetworkList = new OleDbDataAdapter();
            DaNetworkList.SelectCommand = new OleDbCommand(SELECTNETWORKLIST, conn);
            DaNetworkListParam = new OleDbDataAdapter();
            DaNetworkListParam.SelectCommand = new OleDbCommand(SELECTNETWORKLISTPARAM, conn);

            DaPhoneList = new OleDbDataAdapter();
            DaPhoneList.SelectCommand = new OleDbCommand(SELECTPHONELIST, conn);

            DaIoScaling = new OleDbDataAdapter();
            DaIoScaling.SelectCommand = new OleDbCommand(SELECTIOSCALING, conn);

            DaBpParam = new OleDbDataAdapter();
            DaBpParam.SelectCommand = new OleDbCommand(SELECTBPPARAM, conn);
            DaSlot = new OleDbDataAdapter();
            DaSlot.SelectCommand = new OleDbCommand(SELECTSLOT, conn);

            DaComponent = new OleDbDataAdapter();
            DaComponent.SelectCommand = new OleDbCommand(SELECTCOMPONENT, conn);
            DaComponentParam = new OleDbDataAdapter();
            DaComponentParam.SelectCommand = new OleDbCommand(SELECTCOMPONENTPARAM, conn);
            _daComponentClass = new OleDbDataAdapter();
            _daComponentClass.SelectCommand = new OleDbCommand(SELECTCOMPONENTCLASS, conn);

            DaPort = new OleDbDataAdapter();
            DaPort.SelectCommand = new OleDbCommand(SELECTPORT, conn);
            DaPortParam = new OleDbDataAdapter();
            DaPortParam.SelectCommand = new OleDbCommand(SELECTPORTPARAM, conn);
            _daPortClass = new OleDbDataAdapter();
            _daPortClass.SelectCommand = new OleDbCommand(SELECTPORTCLASS, conn);

            DaPortPassThru = new OleDbDataAdapter();
            DaPortPassThru.SelectCommand = new OleDbCommand(SELECTPORTPASSTHRU, conn);
        }

        /// <summary>
        /// Releases every adapter, including the private class-table ones, through the helper
        /// below; the shared connection and DataSet are left to whoever created them.
        /// </summary>
        public void Dispose()
        {
            Dispose(DaBp);
            Dispose(DaBpParam);
            Dispose(DaComponent);
            Dispose(_daComponentClass);
            Dispose(DaComponentParam);
            Dispose(DaGroup);
            Dispose(DaGroupParam);
            Dispose(DaIoScaling);
            Dispose(DaNetworkList);
            Dispose(DaNetworkListParam);
            Dispose(DaPhoneList);
            Dispose(DaPort);
            Dispose(_daPortClass);
            Dispose(DaPortParam);
            Dispose(DaProjectParam);
            Dispose(DaProtocol);
            Dispose(_daProtocolClass);
            Dispose(DaProtocolParam);
            Dispose(DaRTU);
            Dispose(DaRTUParam);
            Dispose(DaSlot);
            Dispose(DaPortPassThru);
        }

        /// <summary>
        /// Wires RowUpdated callbacks for sixteen adapters. Most parameter tables share
        /// ParamDataAdapter_OnRowUpdate, while PortParam has its own handler; Component, IOScaling,
        /// PhoneList and the three class tables get none, so updates through them raise no callback
        /// from here. Calling this twice subscribes each handler twice.
        /// </summary>
        public void AddHandlers(DataAdapterUpdatesHandler updateHandler)
        {
            DaProjectParam.RowUpdated += updateHandler.ParamDataAdapter_OnRowUpdate;
            DaGroup.RowUpdated += updateHandler.OnRowUpdateGroup;
            DaGroupParam.RowUpdated += updateHandler.ParamDataAdapter_OnRowUpdate;
            DaRTU.RowUpdated += updateHandler.OnRowUpdateRTU;
            DaRTUParam.RowUpdated += updateHandler.ParamDataAdapter_OnRowUpdate;
            DaProtocol.RowUpdated += updateHandler.OnRowUpdateProtocol;
            DaProtocolParam.RowUpdated += updateHandler.ParamDataAdapter_OnRowUpdate;
            DaBp.RowUpdated += updateHandler.OnRowUpdateBackplane;
            DaNetworkList.RowUpdated += updateHandler.OnRowUpdateNetworkList;
            DaNetworkListParam.RowUpdated += updateHandler.ParamDataAdapter_OnRowUpdate;
            DaBpParam.RowUpdated += updateHandler.ParamDataAdapter_OnRowUpdate;
            DaSlot.RowUpdated += updateHandler.OnRowUpdateSlot;
            DaComponentParam.RowUpdated += updateHandler.ParamDataAdapter_OnRowUpdate;
            DaPort.RowUpdated += updateHandler.OnRowUpdatePort;
            DaPortParam.RowUpdated += updateHandler.OnRowUpdatePortParams;
            DaPortPassThru.RowUpdated += updateHandler.OnRowUpdatePortPassThru;
        }

        /// <summary>
        /// Each Fill names its DataSet table, and these are the names UpdateDeleted must be given.
        /// Fill creates a table on first use and adds rows on later calls, so running Load twice on
        /// the same DataSet adds the rows again unless the tables carry primary keys. A failing
        /// query throws out of Fill and leaves the tables filled so far in place.
        /// </summary>
        public void Load()
        {
            DaProjectParam.Fill(_projectDataSet, "ProjectParam");
            DaGroup.Fill(_projectDataSet, "RTUGroup");
            DaGroupParam.Fill(_projectDataSet, "RTUGroupParam");

            DaRTU.Fill(_projectDataSet, "RTU");
            DaRTUParam.Fill(_projectDataSet, "RTUParam");

            DaProtocol.Fill(_projectDataSet, "Protocol");
            DaProtocolParam.Fill(_projectDataSet, "ProtocolParam");
            _daProtocolClass.Fill(_projectDataSet, "ProtocolClass");

            DaBp.Fill(_projectDataSet, "BP");

            DaNetworkList.Fill(_projectDataSet, "NetworkList");
            DaNetworkListParam.Fill(_projectDataSet, "NetworkListParam");

            DaPhoneList.Fill(_projectDataSet, "PhoneList");

            DaIoScaling.Fill(_projectDataSet, "IOScaling");

            DaBpParam.Fill(_projectDataSet, "BPParam");
            DaSlot.Fill(_projectDataSet, "Slot");

            DaComponent.Fill(_projectDataSet, "Component");
            DaComponentParam.Fill(_projectDataSet, "ComponentParam");
            _daComponentClass.Fill(_projectDataSet, "ComponentClass");

            DaPort.Fill(_projectDataSet, "Port");
            DaPortParam.Fill(_projectDataSet, "PortParam");
            _daPortClass.Fill(_projectDataSet, "PortClass");

            DaPortPassThru.Fill(_projectDataSet, "PortPassThru");
        }

        /// <summary>
        /// Null checks cover commands that were never set, as the constructor leaves the update and
        /// delete commands. The commands are disposed first, while the adapter still refers to
        /// them.
        /// </summary>
        private void Dispose(OleDbDataAdapter adapter)
        {
            if (adapter.SelectCommand != null)
                adapter.SelectCommand.Dispose();

            if (adapter.UpdateCommand != null)
                adapter.UpdateCommand.Dispose();

            if (adapter.DeleteCommand != null)
                adapter.DeleteCommand.Dispose();

            adapter.Dispose();
        }

        /// <summary>
        /// Select with an empty filter and sort and DataViewRowState.Deleted returns only rows
        /// marked deleted, so Update runs only the adapter's DeleteCommand and leaves added or
        /// modified rows pending; each successful delete is accepted, which removes the row from
        /// the table. tableName must match a name used in Load: an unknown name makes
        /// Tables[tableName] return null, and the Select call then throws.
        /// </summary>
        public void UpdateDeleted(OleDbDataAdapter adapter, string tableName)
        {
            DataRow[] deletedRows = _projectDataSet.Tables[tableName].Select("", "", DataViewRowState.Deleted);
            adapter.Update(deletedRows);
        }
    }
}
