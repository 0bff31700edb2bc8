/*
 * Loads a project file through the Jet OLE DB provider into a caller-supplied DataSet, exposes its
 * tables as properties, and writes pending changes back. Load opens a connection, lets the entity
 * repositories read first, fills the tables through ProjectDatabaseAdapters, gives new rows
 * negative temporary keys and links the tables with relations; PostLoad runs once the connection
 * is gone. Save opens a new connection and sends inserts parent-first, then edits, then deletes
 * child-first, before the repositories save and the DataSet accepts all changes. Save reuses the
 * UpdateHandler that Load creates, so Load must run first on an instance.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Config;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    /// <summary>
    /// Holds no connection between calls; each Load or Save builds its own connection and adapter
    /// set and disposes both before returning.
    /// </summary>
    public class ProjectDatabase : IProjectDatabase
    {
        /// <summary>
        /// Extra RowUpdated listener hooked onto the Component adapter in both Load and Save, next
        /// to the shared UpdateHandler.
        /// </summary>
        private readonly OleDbRowUpdatedEventHandler _componentDataAdapterOnRowUpdate;
        /// <summary>
        /// Called at fixed points around the DataSet work: Load before the tables are filled,
        /// PostLoad after the connection closes, PreSave before any row is sent, Save and PostSave
        /// after the adapter passes.
        /// </summary>
        private readonly IEntityRepositories _entityRepositories;
        private readonly ILogger _logger;
        /// <summary>
        /// Every Tbl property points into this DataSet and Load adds named relations to it, so a
        /// second Load on the same DataSet would add relation names that already exist, which
        /// DataRelationCollection rejects with an exception.
        /// </summary>
        private readonly DataSet _projectDataSet;

        /// <summary>
        /// Only stores the dependencies; nothing touches the file until Load.
        /// </summary>
        public ProjectDatabase(OleDbRowUpdatedEventHandler componentDataAdapterOnRowUpdate, DataSet projectDataSet, IEntityRepositories entityRepositories, ILogger logger)
        {
            _componentDataAdapterOnRowUpdate = componentDataAdapterOnRowUpdate;
            _projectDataSet = projectDataSet;
            _entityRepositories = entityRepositories;
            _logger = logger.GetChild("Database");
        }

        /// <summary>
        /// Replaced by a new instance on each Load and attached to the adapters in both Load and
        /// Save; it stays null until the first Load.
        /// </summary>
        public DataAdapterUpdatesHandler UpdateHandler { get; set; }

        /// <summary>
        /// This and the Tbl properties below stay null until Load assigns them; they hold
        /// references to tables inside the shared DataSet, not copies.
        /// </summary>
        public DataTable TblProtocolClass { get; private set; }

        public DataTable TblPortClass { get; private set; }

        public DataTable TblComponentClass { get; private set; }

        public DataTable TblPortPassThru { get; private set; }

        public DataTable TblBp { get; private set; }

        public DataTable TblBpParam { get; private set; }

        public DataTable TblComponent { get; private set; }

        public DataTable TblComponentParam { get; private set; }

        public DataTable TblGroup { get; private set; }

        public DataTable TblIoScaling { get; private set; }

        public DataTable TblNetworkList { get; private set; }

        public DataTable TblNetworkListParam { get; private set; }

        public DataTable TblPhoneList { get; private set; }

        public DataTable TblPort { get; private set; }

        public DataTable TblPortParam { get; private set; }

        public DataTable TblProtocol { get; private set; }

        public DataTable TblProtocolParam { get; private set; }

        public DataTable TblSlot { get; private set; }

        public DataTable TblProjectParam { get; private set; }

        public DataTable TblRtu { get; private set; }

        /// <summary>
        ///     Opens the selected FTA file and loads its contents into the FTA_data dataset. Creates table mappings and relations.
        ///     
        ///     File is left open on exit. It will be closed when a new File is open
        /// </summary>
        /// <param name="dataBasePath">Path to FTA file to open</param>
        public void Load(string dataBasePath)
        {
            // The using disposes the connection even if loading throws partway.
            using (var dbConnection = new OleDbConnection(GetConnectionString(dataBasePath)))
            {
                dbConnection.Open();
                try
                {
                    // The repositories read from the open connection before any DataSet table is
                    // filled.
                    _entityRepositories.Load(dbConnection);

                    // The adapter set is disposed at the end of this block, before the finally
                    // closes the connection.
                    using (var adapters = new ProjectDatabaseAdapters(_projectDataSet, dbConnection))
                    {
                        // RTU, Component and Protocol get their keys before adapters.Load runs;
                        // every other table is configured only after it.
                        InitialiseComponentTable();
                        InitialiseRTUTable();
                        InitialiseProtocolsTable();

                        // Save later attaches this same instance to its own adapters.
                        UpdateHandler = new DataAdapterUpdatesHandler(_entityRepositories, _logger);
                        adapters.Load();
                        adapters.AddHandlers(UpdateHandler);
                        adapters.DaComponent.RowUpdated += _componentDataAdapterOnRowUpdate;

                        // A seed of -1 with a step of -1 makes keys of rows added in memory count
                        // down: the first new row gets -1, the next -2, and so on.
                        _projectDataSet.Tables["ProjectParam"].Columns["ParamID"].AutoIncrement = true;
                        _projectDataSet.Tables["ProjectParam"].Columns["ParamID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["ProjectParam"].Columns["ParamID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["RTUGroup"].Columns["GroupId"].AutoIncrement = true;
                        _projectDataSet.Tables["RTUGroup"].Columns["GroupId"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["RTUGroup"].Columns["GroupId"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["RTUGroupParam"].Columns["ParamID"].AutoIncrement = true;
                        _projectDataSet.Tables["RTUGroupParam"].Columns["ParamID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["RTUGroupParam"].Columns["ParamID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["RTUParam"].Columns["ParamID"].AutoIncrement = true;
                        _projectDataSet.Tables["RTUParam"].Columns["ParamID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["RTUParam"].Columns["ParamID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["ProtocolParam"].Columns["ParamID"].AutoIncrement = true;
                        _projectDataSet.Tables["ProtocolParam"].Columns["ParamID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["ProtocolParam"].Columns["ParamID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["BP"].Columns["BPID"].AutoIncrement = true;
                        _projectDataSet.Tables["BP"].Columns["BPID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["BP"].Columns["BPID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["BPParam"].Columns["ParamID"].AutoIncrement = true;
                        _projectDataSet.Tables["BPParam"].Columns["ParamID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["BPParam"].Columns["ParamID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["Slot"].Columns["SlotID"].AutoIncrement = true;
                        _projectDataSet.Tables["Slot"].Columns["SlotID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["Slot"].Columns["SlotID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["ComponentParam"].Columns["ParamID"].AutoIncrement = true;
                        _projectDataSet.Tables["ComponentParam"].Columns["ParamID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["ComponentParam"].Columns["ParamID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["Port"].Columns["PortID"].AutoIncrement = true;
                        _projectDataSet.Tables["Port"].Columns["PortID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["Port"].Columns["PortID"].AutoIncrementStep = -1;

                        _projectDataSet.Tables["PortParam"].Columns["ParamID"].AutoIncrement = true;
                        _projectDataSet.Tables["PortParam"].Columns["ParamID"].AutoIncrementSeed = -1;
                        _projectDataSet.Tables["PortParam"].Columns["ParamID"].AutoIncrementStep = -1;

                        TblPortPassThru = _projectDataSet.Tables["PortPassThru"];
                        TblPortPassThru.Columns["PortPassThruID"].AutoIncrement = true;
                        TblPortPassThru.Columns["PortPassThruID"].AutoIncrementSeed = -1;
                        TblPortPassThru.Columns["PortPassThruID"].AutoIncrementStep = -1;
                        TblPortPassThru.Columns["PortPassThruID"].Unique = true;
                        // With the key in place the table rejects two rows with the same
                        // PortPassThruID.
                        TblPortPassThru.PrimaryKey = new[] {TblPortPassThru.Columns["PortPassThruID"]};

                        TblNetworkList = _projectDataSet.Tables["NetworkList"];
                        TblNetworkList.Columns["NetworkListID"].AutoIncrement = true;
                        TblNetworkList.Columns["NetworkListID"].AutoIncrementSeed = -1;
                        TblNetworkList.Columns["NetworkListID"].AutoIncrementStep = -1;

                        TblNetworkListParam = _projectDataSet.Tables["NetworkListParam"];
                        TblNetworkListParam.Columns["ParamID"].AutoIncrement = true;
                        TblNetworkListParam.Columns["ParamID"].AutoIncrementSeed = -1;
                        TblNetworkListParam.Columns["ParamID"].AutoIncrementStep = -1;

                        // ProjectParam and RTUGroup were configured above by name; here they are
                        // only exposed as properties.
                        TblProjectParam = _projectDataSet.Tables["ProjectParam"];
                        TblGroup = _projectDataSet.Tables["RTUGroup"];

                        TblBp = _projectDataSet.Tables["BP"];
                        TblBp.PrimaryKey = new[] {TblBp.Columns["BPID"]};
                        // forces concurrency exception 		if bpID isn't posted when this is saved for first time. 
                        TblPhoneList = _projectDataSet.Tables["PhoneList"];
                        TblSlot = _projectDataSet.Tables["Slot"];
                        TblSlot.PrimaryKey = new[] {TblSlot.Columns["SlotID"]};
                        // forces concurrency exception 		if SlotId isn't set when this is saved for first time. 
                        TblComponent = _projectDataSet.Tables["Component"];
                        TblComponent.Columns["ComponentID"].AutoIncrement = true;
                        TblComponent.Columns["ComponentID"].AutoIncrementSeed = -1;
                        TblComponent.Columns["ComponentID"].AutoIncrementStep = -1;
                        TblComponent.PrimaryKey = new[] {TblComponent.Columns["ComponentID"]};
                        // forces concurrency exception 		if its not set when this is saved for first time. 
                        TblPort = _projectDataSet.Tables["Port"];
                        TblPort.PrimaryKey = new[] {TblPort.Columns["PortID"]};
                        TblProtocol = _projectDataSet.Tables["Protocol"];
                        TblIoScaling = _projectDataSet.Tables["IOScaling"];

                        TblBpParam = _projectDataSet.Tables["BPParam"];
                        TblComponentParam = _projectDataSet.Tables["ComponentParam"];
                        TblPortParam = _projectDataSet.Tables["PortParam"];
                        TblProtocolParam = _projectDataSet.Tables["ProtocolParam"];
                        // RTU, Component and Protocol were keyed earlier by the Initialise
                        // methods.
                        TblRtu = _projectDataSet.Tables["RTU"];

                        // The class tables get no key or auto-increment setup; ProtocolClass still
                        // becomes a relation parent below.
                        TblComponentClass = _projectDataSet.Tables["ComponentClass"];
                        TblPortClass = _projectDataSet.Tables["PortClass"];
                        TblProtocolClass = _projectDataSet.Tables["ProtocolClass"];

                        // With createConstraints true, each relation adds a unique constraint on
                        // the parent column and a foreign-key constraint on the child, so loaded
                        // child rows whose non-null key has no parent make this call throw. The
                        // default Cascade rules copy a changed parent key, such as a temporary -1
                        // replaced by a stored id, into the child rows, and deleting a parent row
                        // deletes its children in memory.
                        _projectDataSet.Relations.Add("Group_RTU", TblGroup.Columns["GroupId"], TblRtu.Columns["GroupId"], true);
                        // Param tables link to their owner through a column named ID rather than
                        // one named after the owner.
                        _projectDataSet.Relations.Add("Group_GroupParam", TblGroup.Columns["GroupId"], _projectDataSet.Tables["RTUGroupParam"].Columns["ID"], true);
                        _projectDataSet.Relations.Add("RTU_BP", TblRtu.Columns["RTUID"], TblBp.Columns["RTUID"], true);
                        _projectDataSet.Relations.Add("RTU_NetworkList", TblRtu.Columns["RTUID"], TblNetworkList.Columns["RTUID"], true);
                        _projectDataSet.Relations.Add("RTU_RTUParam", TblRtu.Columns["RTUID"], _projectDataSet.Tables["RTUParam"].Columns["ID"], true);
                        _projectDataSet.Relations.Add("RTU_Protocol", TblRtu.Columns["RTUID"], TblProtocol.Columns["RTUID"], true);
                        _projectDataSet.Relations.Add("Protocol_ProtocolParam", TblProtocol.Columns["ProtocolId"], _projectDataSet.Tables["ProtocolParam"].Columns["ID"], true);
                        // This puts a unique constraint on ProtocolClass.ProtocolType, so two
                        // class rows sharing a ProtocolType make the call throw.
                        _projectDataSet.Relations.Add("ProtocolClass_Protocol", _projectDataSet.Tables["ProtocolClass"].Columns["ProtocolType"], TblProtocol.Columns["ProtocolType"], true);
                        _projectDataSet.Relations.Add("BP_BPParam", TblBp.Columns["BPID"], _projectDataSet.Tables["BPParam"].Columns["ID"], true);
                        _projectDataSet.Relations.Add("BP_Slot", TblBp.Columns["BPID"], TblSlot.Columns["BPID"], true);
                        _projectDataSet.Relations.Add("Slot_Component", TblSlot.Columns["SlotID"], TblComponent.Columns["SlotID"], true);
                        _projectDataSet.Relations.Add("Component_Port", TblComponent.Columns["ComponentID"], TblPort.Columns["ComponentID"], true);
                        _projectDataSet.Relations.Add("Component_ComponentParam", TblComponent.Columns["ComponentID"], TblComponentParam.Columns["ID"], true);
                        _projectDataSet.Relations.Add("NetworkList_NetworkListParam", TblNetworkList.Columns["NetworkListID"], TblNetworkListParam.Columns["ID"], true);
                        _projectDataSet.Relations.Add("Port_PortParam", TblPort.Columns["PortID"], TblPortParam.Columns["ID"], true);
                        _projectDataSet.Relations.Add("Component_IOScaling", TblComponent.Columns["ComponentID"], TblIoScaling.Columns["ComponentID"], true);
                        // PortPassThru has two foreign keys into Port, so each pass-through row
                        // needs both EthernetPortID and SerialPortID to match an existing port or
                        // be null.
                        _projectDataSet.Relations.Add("Port_PortPassThru_Ethernet", TblPort.Columns["PortID"], TblPortPassThru.Columns["EthernetPortID"], true);
                        _projectDataSet.Relations.Add("Port_PortPassThru_Serial", TblPort.Columns["PortID"], TblPortPassThru.Columns["SerialPortID"], true);
                    }
                }
                finally
                {
                    // The connection closes whether loading succeeded or not; the DataSet keeps
                    // its rows because it is disconnected from the file.
                    dbConnection.Close();
                }
            }
            // Runs after the connection is disposed; ReleaseObjectPool lets OLE DB release pooled
            // resources once no connection uses them.
            OleDbConnection.ReleaseObjectPool();
            GC.Collect();
            Thread.Sleep(10);
            // PostLoad runs only after the file's connection is gone, with a user configuration
            // that is disposed straight after.
            using (IUserConfiguration userConfiguration = new FtaUserConfiguration(_logger))
            {
                _entityRepositories.PostLoad(userConfiguration);
            }
        }

        /// <summary>
        ///     Updates the modified and deleted records in each of the Database tables and saves file to disk
        /// </summary>
        /// <remarks>
        ///     Note that it important that tables are updated in the order of dependencies otherwise would be concurrency issues
        /// </remarks>
        public void Save(string databasePath)
        {
            // Save builds its own connection and adapter set; nothing from Load's adapters
            // survives except the UpdateHandler.
            using (var dbConnection = new OleDbConnection(GetConnectionString(databasePath)))
            {
                dbConnection.Open();
                try
                {
                    // PreSave runs with the connection open but before any adapter sends rows.
                    _entityRepositories.PreSave();

                    using (var adapters = new ProjectDatabaseAdapters(_projectDataSet, dbConnection))
                    {
                        // If Load was never called on this instance, UpdateHandler is still null
                        // here.
                        adapters.AddHandlers(UpdateHandler);
                        adapters.DaComponent.RowUpdated += _componentDataAdapterOnRowUpdate;

                        // Every adapter goes through PrepareAdapterForSaving before its first
                        // Update below.
                        PrepareAdapterForSaving(adapters.DaProjectParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaGroup, dbConnection);
                        PrepareAdapterForSaving(adapters.DaGroupParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaRTU, dbConnection);
                        PrepareAdapterForSaving(adapters.DaRTUParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaProtocol, dbConnection);
                        PrepareAdapterForSaving(adapters.DaProtocolParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaBp, dbConnection);
                        PrepareAdapterForSaving(adapters.DaNetworkList, dbConnection);
                        PrepareAdapterForSaving(adapters.DaNetworkListParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaBpParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaSlot, dbConnection);
                        PrepareAdapterForSaving(adapters.DaComponent, dbConnection);
                        PrepareAdapterForSaving(adapters.DaComponentParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaPort, dbConnection);
                        PrepareAdapterForSaving(adapters.DaPortParam, dbConnection);
                        PrepareAdapterForSaving(adapters.DaPortPassThru, dbConnection);
                        PrepareAdapterForSaving(adapters.DaPhoneList, dbConnection);
                        PrepareAdapterForSaving(adapters.DaIoScaling, dbConnection);

                        // Insert the new records
                        // Note: This needs to be done in the order that table
                        //       records are depended on (see adapter order above)
                        adapters.DaProjectParam.Update(_projectDataSet.Tables["ProjectParam"].Select("", "", DataViewRowState.Added));
                        // Select with an empty filter and sort returns every row in the given
                        // state, and Update sends only those rows, so each line inserts one
                        // table's new rows, parents before children.
                        adapters.DaGroup.Update(_projectDataSet.Tables["RTUGroup"].Select("", "", DataViewRowState.Added));
                        adapters.DaGroupParam.Update(_projectDataSet.Tables["RTUGroupParam"].Select("", "", DataViewRowState.Added));
                        adapters.DaRTU.Update(_projectDataSet.Tables["RTU"].Select("", "", DataViewRowState.Added));
                        adapters.DaRTUParam.Update(_projectDataSet.Tables["RTUParam"].Select("", "", DataViewRowState.Added));
                        // With the cascading RTU_BP relation, a new RTU with key -1 whose key is
                        // replaced by the file's id, say 12, after its insert has its BP rows'
                        // RTUID changed to 12 before DaBp inserts them.
                        adapters.DaBp.Update(_projectDataSet.Tables["BP"].Select("", "", DataViewRowState.Added));
                        adapters.DaBpParam.Update(_projectDataSet.Tables["BPParam"].Select("", "", DataViewRowState.Added));
                        adapters.DaSlot.Update(_projectDataSet.Tables["Slot"].Select("", "", DataViewRowState.Added));
                        adapters.DaComponent.Update(_projectDataSet.Tables["Component"].Select("", "", DataViewRowState.Added));
                        adapters.DaComponentParam.Update(_projectDataSet.Tables["ComponentParam"].Select("", "", DataViewRowState.Added));
                        // Protocol rows go after the component chain; this order still keeps RTU
                        // ahead of Protocol and Protocol ahead of ProtocolParam, as the relations
                        // need.
                        adapters.DaProtocol.Update(_projectDataSet.Tables["Protocol"].Select("", "", DataViewRowState.Added));
                        adapters.DaProtocolParam.Update(_projectDataSet.Tables["ProtocolParam"].Select("", "", DataViewRowState.Added));
                        adapters.DaNetworkList.Update(_projectDataSet.Tables["NetworkList"].Select("", "", DataViewRowState.Added));
                        adapters.DaNetworkListParam.Update(TblNetworkListParam.Select("", "", DataViewRowState.Added));
                        adapters.DaPhoneList.Update(_projectDataSet.Tables["PhoneList"].Select("", "", DataViewRowState.Added));
                        // Ports go after Component, whose keys they reference, and before
                        // PortParam and PortPassThru, which reference ports.
                        var addedPortRows = TblPort.Select("", "", DataViewRowState.Added);
                        adapters.DaPort.Update(addedPortRows);
                        adapters.DaPortParam.Update(TblPortParam.Select("", "", DataViewRowState.Added));
                        // In the insert pass PortPassThru is the only table whose adapter also
                        // goes through UpdateDeleted, before its added rows are sent; it gets no
                        // step in the deletion pass below.
                        adapters.UpdateDeleted(adapters.DaPortPassThru, "PortPassThru");
                        adapters.DaPortPassThru.Update(TblPortPassThru.Select("", "", DataViewRowState.Added));
                        // IOScaling rows reference Component, so they come after it.
                        adapters.DaIoScaling.Update(TblIoScaling.Select("", "", DataViewRowState.Added));

                        // Update the modified records
                        adapters.DaProjectParam.Update(_projectDataSet.Tables["ProjectParam"].Select("", "", DataViewRowState.ModifiedCurrent));
                        // With an adapter's default AcceptChangesDuringUpdate, rows sent in the
                        // insert pass are already Unchanged, so this pass sends only rows that
                        // came from the file and were then edited.
                        adapters.DaGroup.Update(_projectDataSet.Tables["RTUGroup"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaGroupParam.Update(_projectDataSet.Tables["RTUGroupParam"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaRTU.Update(_projectDataSet.Tables["RTU"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaRTUParam.Update(_projectDataSet.Tables["RTUParam"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaBp.Update(_projectDataSet.Tables["BP"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaBpParam.Update(_projectDataSet.Tables["BPParam"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaSlot.Update(_projectDataSet.Tables["Slot"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaComponent.Update(_projectDataSet.Tables["Component"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaComponentParam.Update(_projectDataSet.Tables["ComponentParam"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaProtocol.Update(_projectDataSet.Tables["Protocol"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaProtocolParam.Update(_projectDataSet.Tables["ProtocolParam"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaNetworkList.Update(_projectDataSet.Tables["NetworkList"].Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaNetworkListParam.Update(TblNetworkListParam.Select("", "", DataViewRowState.ModifiedCurrent));
                        adapters.DaPhoneList.Update(_projectDataSet.Tables["PhoneList"].Select("", "", DataViewRowState.ModifiedCurrent));

                        // Ports are sent before PortPassThru and PortParam, matching the insert
                        // order.
                        var modifiedPortRows = _projectDataSet.Tables["Port"].Select("", "", DataViewRowState.ModifiedCurrent);
                        adapters.DaPort.Update(modifiedPortRows);

                        var modifiedPortPassThruRows = TblPortPassThru.Select("", "", DataViewRowState.ModifiedCurrent);
                        adapters.DaPortPassThru.Update(modifiedPortPassThruRows);

                        var modifiedPortParamRows = TblPortParam.Select("", "", DataViewRowState.ModifiedCurrent);
                        adapters.DaPortParam.Update(modifiedPortParamRows);

                        adapters.DaIoScaling.Update(TblIoScaling.Select("", "", DataViewRowState.ModifiedCurrent));


                        // Now the deleted items
                        // !!!
                        // Note: DELETED items need to be performed in REVERSE dependency order
                        // !!!

                        adapters.DaIoScaling.Update(TblIoScaling.Select("", "", DataViewRowState.Deleted));

                        // Rows selected as Deleted are sent as deletes; PortParam goes before the
                        // ports it belongs to, and IOScaling went first for the same reason.
                        var deletedPortParamRows = TblPortParam.Select("", "", DataViewRowState.Deleted);
                        adapters.DaPortParam.Update(deletedPortParamRows);

                        // The remaining tables go through UpdateDeleted with their DataSet table
                        // name, child before parent, ending at ProjectParam. Because the relations
                        // cascade deletes in memory, deleting an RTU also marks its BP, Slot and
                        // lower rows Deleted, and each of those is handled here before its parent.
                        adapters.UpdateDeleted(adapters.DaPort, "Port");
                        // NetworkListParam uses the direct Deleted selection, like PortParam, and
                        // goes before NetworkList.
                        adapters.DaNetworkListParam.Update(TblNetworkListParam.Select("", "", DataViewRowState.Deleted));
                        adapters.UpdateDeleted(adapters.DaNetworkList, "NetworkList");
                        adapters.UpdateDeleted(adapters.DaPhoneList, "PhoneList");
                        adapters.UpdateDeleted(adapters.DaProtocolParam, "ProtocolParam");
                        adapters.UpdateDeleted(adapters.DaProtocol, "Protocol");
                        adapters.UpdateDeleted(adapters.DaComponentParam, "ComponentParam");
                        adapters.UpdateDeleted(adapters.DaComponent, "Component");
                        adapters.UpdateDeleted(adapters.DaSlot, "Slot");
                        adapters.UpdateDeleted(adapters.DaBpParam, "BPParam");
                        adapters.UpdateDeleted(adapters.DaBp, "BP");
                        adapters.UpdateDeleted(adapters.DaRTUParam, "RTUParam");
                        // RTU deletions go only after every table that references RTUID has been
                        // handled.
                        adapters.UpdateDeleted(adapters.DaRTU, "RTU");
                        adapters.UpdateDeleted(adapters.DaGroupParam, "RTUGroupParam");
                        adapters.UpdateDeleted(adapters.DaGroup, "RTUGroup");
                        adapters.UpdateDeleted(adapters.DaProjectParam, "ProjectParam");
                    }
                    
                    // The repositories save after the adapter set is disposed, on the same
                    // still-open connection.
                    _entityRepositories.Save(dbConnection);

                    // PostSave gets a new user configuration whose Save writes it out; both run
                    // only if every earlier step succeeded.
                    using (IUserConfiguration userConfiguration = new FtaUserConfiguration(_logger))
                    {
                        _entityRepositories.PostSave(userConfiguration);
                        userConfiguration.Save();
                    }

                    GC.Collect();
                }
                catch (Exception ex)
                {
                    // Failures are logged and rethrown; AcceptChanges below is then skipped, so
                    // rows not yet written keep their Added, Modified or Deleted state.
                    _logger.ErrorException("Exception while saving project.", ex);
                    throw;
                }
            }
            // As in Load, pooled OLE DB resources are released after the connection is disposed.
            OleDbConnection.ReleaseObjectPool();
            GC.Collect();
            // Marks every remaining row Unchanged and drops Deleted rows from memory, so the next
            // Save sends only later edits.
            _projectDataSet.AcceptChanges();
        }

        private static string GetConnectionString(string databasePath)
        {
            // Uses the Jet 4.0 provider on the given file; OLE DB Services=-4 keeps the provider
            // services except session pooling and automatic transaction enlistment.
            return "Provider=Microsoft.Jet.OLEDB.4.0; OLE DB Services=-4; Data Source=" + databasePath;
        }

        /// <summary>
        ///     The OLEDB commands generated by the Data Adapter Wizard don't include a SELECT using the @@identity function.
        ///     This is required after an Insert command in order to return a new id
        ///     this is a helper function to modify the generated OLEDB command to include the select statement
        /// </summary>
        /// <param name="adapter">reference to the OLEDB adapter</param>
        /// <param name="conn">reference to the OLEDB connection</param>
        private static void PrepareAdapterForSaving(OleDbDataAdapter adapter, OleDbConnection conn)
        {
            DbUtil.PrepareAdapterForSaving(adapter, conn);
        }

        /// <summary>
        /// Called by Load before the rows are filled; gives RTU a primary key on RTUID, with
        /// negative temporary keys for rows added later.
        /// </summary>
        private void InitialiseRTUTable()
        {
            DataTable rtu = _projectDataSet.Tables["RTU"];
            rtu.Columns["RTUID"].AutoIncrement = true;
            rtu.Columns["RTUID"].AutoIncrementSeed = -1;
            rtu.Columns["RTUID"].AutoIncrementStep = -1;
            rtu.PrimaryKey = new[] {rtu.Columns["RTUID"]};
        }

        /// <summary>
        /// Same setup as InitialiseRTUTable, applied to Component.ComponentID.
        /// </summary>
        private void InitialiseComponentTable()
        {
            DataTable component = _projectDataSet.Tables["Component"];

            DataColumn primaryKeyColumn = component.Columns["ComponentID"];
            primaryKeyColumn.AutoIncrement = true;
            primaryKeyColumn.AutoIncrementSeed = -1;
            primaryKeyColumn.AutoIncrementStep = -1;
            component.PrimaryKey = new[] {primaryKeyColumn};
        }

        /// <summary>
        /// Same setup for Protocol.ProtocolId, the parent column of the Protocol_ProtocolParam
        /// relation.
        /// </summary>
        private void InitialiseProtocolsTable()
        {
            DataTable protocol = _projectDataSet.Tables["Protocol"];

            DataColumn primaryKeyColumn = protocol.Columns["ProtocolId"];
            primaryKeyColumn.AutoIncrement = true;
            primaryKeyColumn.AutoIncrementSeed = -1;
            primaryKeyColumn.AutoIncrementStep = -1;
            protocol.PrimaryKey = new[] { primaryKeyColumn };
        }
    }
}
