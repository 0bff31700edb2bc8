/*
 * Holds the tables of a project database in one in-memory DataSet, loads them through OLE DB
 * adapters on a shared command queue, and writes changed rows back table by table. Loading moves
 * LoadState from beganLoading to fullyLoaded or fillError. Entering beganLoading enters the
 * whitelist scope, leaving it leaves the scope, and each change is reported to the listener. Save
 * queues SaveAction only when IsDirty finds real value differences. SaveToDatabase binds fresh
 * adapters to a new connection, writes added rows, then modified rows, then deleted rows in a
 * fixed order, then accepts all changes and waits until the file can be opened again. Backup
 * copies the whole DataSet so Restore can refill from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    ///                         The Data Set holding the tables of an ISaGRAF project database.
    /// 
    ///         The tables are loaded from and saved to the ISaGRAF Access database through OLE DB
    ///         adapters. Changes are written back table by table when the project is saved.
    /// </summary>
    public partial class IsaGrafDataSet : IIsaGrafDataSet
    {
        #region Private Data

        /// <summary>
        /// Whole-table queries that name each column, so a filled DataTable gets exactly these
        /// columns. Bracketed names are needed where a name holds a space or a word such as Order.
        /// </summary>
        private static readonly string SELECTCONNECTIONS =
            "SELECT [RefConnection], [RefDPMNetwork], [RefConfiguration] FROM [Connections]";
        private static readonly string SELECTDEFINITIONTYPE =
            @"SELECT RefDefType, [Name], RefDataType, RefDefType1, SingleTextLine,
StringSize, [Order], RefTypeAccess, CRC, RefLibrary, StrCRC, zOrderOfFieldToDisplay
FROM [Definition type]";
        private static readonly string SELECTDIRECTION = 
                        "SELECT SingleTextLine, [Name], RefDirection FROM Direction";
        private static readonly string SELECTLIBRARIES = 
                        "SELECT [RefLibrary], [FullPath], [Name] FROM [Libraries]";
        private static readonly string SELECTRESERVEDWORDS = 
                            "SELECT [Name] FROM [Reserved Words]";
        private static readonly string SELECTSCOPES = 
                            "SELECT [Name], RefScope FROM Scopes";
        /// <summary>
        /// Has one positional ? marker, which is bound in PostFillInitialise to the RefResource
        /// column of each row being updated.
        /// </summary>
        private static readonly string UPDATECODEFORRESOURCE = 
                @"UPDATE [Code for resource] SET [RefResource]=?";
        /// <summary>
        /// The WHERE clause ends open. PostFillInitialise appends the current RefConnection number
        /// when it builds the command, so with connection 7 the text ends "WHERE
        /// [RefConnection]=7". The three ? markers are filled positionally, in the order the
        /// parameters are added.
        /// </summary>
        private static readonly string UPDATEINSTANCEOFCONNECTPARA = 
@"UPDATE [Instance of ConnectPara] 
SET [RefConnection]=?, [RefConnectPara]=?, [Value]=?
WHERE [RefConnection]=";
        /// <summary>
        /// Built the same way as the connect-para update: RefResource is appended to the WHERE
        /// clause when the command is built. The fourteen ? markers are matched, in order, by the
        /// fourteen parameters added in PostFillInitialise, so the SET list and that parameter list
        /// must change together.
        /// </summary>
        private static readonly string UPDATERESOURCES = 
@"UPDATE [Resources] 
SET [RefConfiguration]=?, [Name]=?, [Address]=?, [ResourceNb]=?,
[SingleTextLine]=?, [Comment]=?, [LastModifDate]=?, [GenerateDebugInfo]=?, [NumVersionCompil]=?, 
[Password]=?, [ReadOnly]=?, [UseProjectPassword]=?, [UserName]=?, [VSCStatus]=?
WHERE [RefResource]=";

        /// <summary>
        /// One-entry cache for GetRefDefName. These fields are static, so every instance shares the
        /// last name looked up. "???" is also the answer when a lookup fails.
        /// </summary>
        private static string PreviousRefDefName = "???";
        /// <summary>
        /// Starts at -1, so the first lookup misses the cache unless it is called with -1 ids.
        /// </summary>
        private static int PreviousRefDefType = -1;
        private static int PreviousRefVarInstance = -1;
        private readonly IFileSecurityWhitelist _fileSecurityWhitelist;
        private readonly ILogger _logger;
        private readonly IRtuLoader _rtuLoader;
        private readonly ICommandQueue _commandQueue;
        private readonly IListener<LoadState> _listener;
        /// <summary>
        /// Handed out as WhitelistScope from construction on. The IsaSystem setter points it at the
        /// system's own scope, so callers keep a single reference across system changes.
        /// </summary>
        private readonly ReentrantScopeProxy _whitelistScopeProxy;
        /// <summary>
        /// Full copy of DataSet made by Backup. Each new backup disposes the previous one, and
        /// Restore refills from it.
        /// </summary>
        private DataSet _backupDataSet;
        /// <summary>
        /// Lazy cache of a RefDefType id. A value of 0 means it has not been looked up yet.
        /// </summary>
        private int _intArrayRefdef;
        private int _iopointBrefdef;
        private int _iopointDrefdef;
        private int _iopointRrefdef;
        /// <summary>
        /// Raw flag set by Save and cleared by SaveAction. The IsSaving property only reports it
        /// while fully loaded.
        /// </summary>
        private bool _isSaving;
        private IsaGrafSystem _isaSys;
        private LoadState _loadState;
        /// <summary>
        /// One-entry cache for GetCrc: the CRC of the last definition type found. Both fields are
        /// reset to 0 when a lookup fails.
        /// </summary>
        private int _prevCrc;
        private int _prevRefDef;
        /// <summary>
        /// Cached id of the first Resources row. A value of 0 means it has not been read yet, or no
        /// DataSet exists.
        /// </summary>
        private int _refResource;
        /// <summary>
        /// Direct references to tables held in DataSet. SaveToDatabase reads their row states to
        /// choose which rows to send to each adapter.
        /// </summary>
        private DataTable _tblCodeForResource;
        private DataTable _tblConfigurations;
        private DataTable _tblConnections;
        private DataTable _tblInstOfConnectPara;
        private DataTable _tblInstofResNetPara;
        private DataTable _tblInstofResPara;
        private DataTable _tblProject;
        private DataTable _tblProjectHistory;
        private DataTable _tblResourceLinks;
        private DataTable _tblResourceProperties;
        private DataTable _tblResources;

        #endregion

        #region Constructors

        public IsaGrafDataSet(
            IFileSecurityWhitelist fileSecurityWhitelist,
            IRtuLoader rtuLoader,
            ICommandQueue commandQueue,
            IListener<LoadState> listener,
            ILogger logger
            )
        {
            _fileSecurityWhitelist = fileSecurityWhitelist;
            _rtuLoader = rtuLoader;
            _commandQueue = commandQueue;
            _listener = listener;
            // All log output of this instance goes through a child logger named after the class.
            _logger = logger.GetChild("IsaGrafDataSet");

            Displayer = null;
            Pous = null;
            LoadState = LoadState.neverInitialised;
            IsSaving = false;
            // This map is passed to the update handler that PostFillInitialise installs, and it is
            // cleared partway through each save.
            RefInstanceChanges = new Dictionary<int, int>();
            _whitelistScopeProxy = new ReentrantScopeProxy();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Shared with the ISaGRAFDataUpdateHandler that is created on every save. SaveToDatabase
        /// clears it after the added IoDevice rows are written and before InstOfDevice rows go out.
        /// </summary>
        public Dictionary<int, int> RefInstanceChanges { get; set; }

        public IsaGrafDimension Dimensions { get; private set; }
        public IDisplayer Displayer { get; set; }
        public DataTable TblDefinitionType { get; private set; }
        public DataTable TblDimension { get; private set; }

        public DataTable TblFunctionBlocks { get; private set; }

        public DataTable TblFunctions { get; private set; }

        public DataTable TblFunctionsAndFbParams { get; private set; }

        public DataTable TblGroup { get; private set; }

        public DataTable TblIODevice { get; private set; }

        public DataTable TblIOSymbols { get; private set; }

        public DataTable TblInstOfDevice { get; private set; }

        public DataTable TblInstOfOemParams { get; private set; }

        public DataTable TblLibraries { get; private set; }

        public DataTable TblParam { get; private set; }

        public DataTable TblPoUs { get; private set; }

        public DataTable TblPrograms { get; private set; }

        public DataTable TblReservedWords { get; private set; }

        public DataTable TblSymbols { get; private set; }

        public GroupTable Groups { get; private set; }

        public IsaGrafDevices IsaDevices { get; private set; }
        public IsaGrafParams IsaParams { get; private set; }
        public IsaGrafLibraries Libraries { get; private set; }

        /// <summary>
        /// Returns the proxy rather than the system's scope, so LoadState can enter and leave it
        /// even before IsaSystem is assigned.
        /// </summary>
        public IReentrantScope WhitelistScope{get { return _whitelistScopeProxy; }}

        /// <summary>
        ///                     Gets a value indicating whether this instance has any changes.
        /// </summary>
        /// <value>
        ///     <c>true</c> if changed; otherwise, <c>false</c>.
        /// </value>
        public bool Changed
        {
            // Reads false when no DataSet exists. Otherwise it uses DataSet.HasChanges, which
            // looks only at row states. IsDirty, by contrast, compares values, so a value edited
            // and then edited back still makes this true while IsDirty is false.
            get
            {
                bool result = false;
                if (DataSet != null)
                {
                    System.Threading.Thread.Sleep(1);
                    result = DataSet.HasChanges();
                }

                return result;
            }
        }

        /// <summary>
        /// 		Update rate for the enclosing resource
        /// </summary>
        public int CycleTiming
        {
            // Returns 0 when this resource has no properties row. The cast needs CyTiming to hold
            // an int: a DBNull value throws InvalidCastException.
            get
            {
                int cycleTiming = 0;
                DataRow resPropRow = ResourcePropertiesRow;
                if (resPropRow != null)
                {
                    var cyTiming = (int) resPropRow["CyTiming"];
                    cycleTiming = cyTiming;
                }
                return cycleTiming;
            }
        }

        /// <summary>
        /// 		Get the database DataSet that holds all the data for this class
        /// </summary>
        /// <value>
        /// 		The data set
        /// </value>
        public DataSet DataSet { get; set; }

        /// <summary>
        /// 		Value of the "IOPOINT_B" data definition
        /// </summary>
        public int IoPoint_B
        {
            // Looked up by name once and then cached. If no definition row is named IOPOINT_B,
            // foundRows[0] throws IndexOutOfRangeException. Because 0 marks an empty cache, an id
            // of 0 would be looked up again on every call.
            get
            {
                if (_iopointBrefdef == 0)
                {
                    DataRow[] foundRows = TblDefinitionType.Select("Name = 'IOPOINT_B'");
                    _iopointBrefdef = (int) foundRows[0]["RefDefType"];
                }
                return _iopointBrefdef;
            }
        }

        /// <summary>
        /// 		Value of the "IOPOINT_D" data definition
        /// </summary>
        public int IoPoint_D
        {
            // Same lazy lookup as IoPoint_B, but for the IOPOINT_D definition.
            get
            {
                if (_iopointDrefdef == 0)
                {
                    DataRow[] foundRows = TblDefinitionType.Select("Name = 'IOPOINT_D'");
                    _iopointDrefdef = (int) foundRows[0]["RefDefType"];
                }
                return _iopointDrefdef;
            }
        }

        /// <summary>
        /// 		Value of the "IOPOINT_R" data definition
        /// </summary>
        public int IoPoint_R
        {
            // Same lazy lookup as IoPoint_B, but for the IOPOINT_R definition.
            get
            {
                if (_iopointRrefdef == 0)
                {
                    DataRow[] foundRows = TblDefinitionType.Select("Name = 'IOPOINT_R'");
                    _iopointRrefdef = (int) foundRows[0]["RefDefType"];
                }
                return _iopointRrefdef;
            }
        }

        /// <summary>
        /// 		Are we in the process of saving.  Some events should do nothing while saving
        /// </summary>
        public bool IsSaving
        {
            // True only while the flag is set and the set is fully loaded. During loading, or
            // after fillError, it reads false even if Save has set the flag.
            get { return _isSaving && (LoadState == LoadState.fullyLoaded); }
            set { _isSaving = value; }
        }

        /// <summary>
        ///                     ISaGRAF system
        /// </summary>
        public IsaGrafSystem IsaSystem
        {
            // Reading before any system has been assigned logs an error and throws.
            // OpenForUnitTesting writes the field directly and skips this setter.
            get
            {
                if (_isaSys == null)
                {
                    _logger.Error("No IsaSystem Yet in IsaGrafDataSet!");
                    throw new RtuAdminException();
                }
                return _isaSys;
            }
            set
            {
                // Assigning null clears the field but leaves the whitelist proxy pointing at the
                // previous system's scope.
                _isaSys = value;
                if (_isaSys != null)
                {
                    _whitelistScopeProxy.Set(_isaSys.WhitelistScope);
                }
            }
        }

        public LoadState LoadState
        {
            get { return _loadState; }
            set
            {
                // Setting the current value again does nothing: there is no log, no scope change
                // and no notification. FillFromDataSet relies on this when it assigns fullyLoaded
                // twice.
                if (_loadState != value)
                {
                    // We are setting an actual change in value
                    _logger.Debug("ISaGRAF dataset load state changing from {0} to {1}", _loadState, value);

                    // Enter and Leave are paired around the beganLoading state. For example,
                    // neverInitialised to beganLoading enters the scope, beganLoading to fillError
                    // leaves it, and fullyLoaded to neverInitialised does neither.
                    if (value == LoadState.beganLoading)
                    {
                        // whitelist compiler directory for c file transfers while loading
                        WhitelistScope.Enter();
                    }
                    else if (_loadState == LoadState.beganLoading)
                    {
                        // .. otherwise unwhitelist if leaving loading state 
                        WhitelistScope.Leave();
                    }

                    _loadState = value;

                    // Off the queue's thread, the notification is queued at High priority and
                    // moved to the front. The lambda reads _loadState when it runs, so it may
                    // report a state set after this one.
                    if (_commandQueue.InvokeRequired)
                    {
                        // _listener might not be protected from invalid access
                        var op = _commandQueue.Enqueue(this, () => _listener.OnChange(_loadState), CommandQueuePriority.High, "");
                        _commandQueue.MoveToTop(op);
                    }
                    else
                    {
                        _listener.OnChange(_loadState);
                    }
                }
            }
        }

        /// <summary>
        ///                     Collection of Program Organisation Units (POUs)
        /// </summary>
        public IsaGrafPouCollection Pous { get; private set; }

        /// <summary>
        ///                     Accessor for Project Name
        /// </summary>
        public string ProjectName
        {
            // Assumes the Project table has at least one row. Row 0 holds the project.
            get { return (string) _tblProject.Rows[0]["Name"]; }
            set { _tblProject.Rows[0]["Name"] = value; }
        }

        /// <summary>
        ///                     Accessor for Project Version
        /// </summary>
        public string ProjectVersion
        {
            get { return (string) _tblProject.Rows[0]["DBVersion"]; }
            set { _tblProject.Rows[0]["DBVersion"] = value; }
        }

        /// <summary>
        ///                     Accessor for Resource ID
        /// </summary>
        public int RefResource
        {
            // Read once from the first Resources row and then cached. A later change to that
            // column is not seen here.
            get
            {
                if (DataSet != null)
                {
                    if (_refResource == 0)
                    {
                        // Only need to get the ref resource once - it never changes
                        DataRow row = GetResourceRow();
                        _refResource = (int) row["RefResource"];
                    }
                }

                // Can be 0 if no DataSet is loaded
                return _refResource;
            }
        }

        /// <summary>
        /// 		Get the ResNumber
        /// </summary>
        public int ResourceNumber
        {
            // Unlike RefResource, this is read from the Resources row on every call and is not
            // cached.
            get
            {
                int result = 0;

                if (DataSet != null)
                {
                    DataRow row = GetResourceRow();
                    result = (int) row["ResourceNb"];
                }
                else
                {
                    result = 0;
                }

                return result;
            }
        }

        /// <summary>
        ///                     Accessor for Symbol table
        /// </summary>
        public SymbolTable Symbols { get; private set; }

        /// <summary>
        /// 		Should this resource execute cycles?
        /// </summary>
        /// <value>
        /// 		<c>true</c> if [trig cycles]; otherwise, <c>false</c>.
        /// </value>
        public bool TrigCycles
        {
            // Defaults to true when this resource has no properties row.
            get
            {
                bool trigCycles = true;

                DataRow resPropRow = ResourcePropertiesRow;
                if (resPropRow != null)
                {
                    trigCycles = (bool) resPropRow["TrigCycles"];
                }

                return trigCycles;
            }
        }

        /// <summary>
        /// 		Value of the "INT_ARRAY" data definition
        /// </summary>
        private int IntArray
        {
            // Same lazy lookup as IoPoint_B, but for the INT_ARRAY definition.
            get
            {
                if (_intArrayRefdef == 0)
                {
                    DataRow[] foundRows = TblDefinitionType.Select("Name = 'INT_ARRAY'");
                    _intArrayRefdef = (int) foundRows[0]["RefDefType"];
                }
                return _intArrayRefdef;
            }
        }

        private int RefConfiguration
        {
            // Takes the first Configurations row and throws if the table is empty.
            get
            {
                DataRow row = _tblConfigurations.Rows[0];
                return (int) row["RefConfiguration"];
            }
        }


        private int RefConnection
        {
            // Filters Connections by the current configuration id and takes the first match. With
            // configuration 3 the filter is "RefConfiguration = 3". If nothing matches, indexing
            // row 0 throws.
            get
            {
                DataRow[] foundRows = _tblConnections.Select("RefConfiguration = " + RefConfiguration);
                return (int) foundRows[0]["RefConnection"];
            }
        }

        /// <summary>
        /// 		Accessor for the row/item in the ResourceProperties table for this resource.
        /// </summary>
        private DataRow ResourcePropertiesRow
        {
            // Takes the same lock as Backup and UpdateResourcesTable. CurrentRows leaves out
            // deleted rows, so a deleted properties row gives null.
            get
            {
                DataRow resPropRow = null;

                string selcStr = "RefResource=" + RefResource;
                lock (this)
                {
                    DataRow[] foundRows = _tblResourceProperties.Select(selcStr, "", DataViewRowState.CurrentRows);
                    if (foundRows.Length > 0)
                    {
                        resPropRow = foundRows[0];
                    }
                }

                return resPropRow;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes SingleTextLine of the project row, whereas ProjectName writes the Name column.
        /// </summary>
        public void SetISaGRAFProjectName(string name)
        {
            _tblProject.Rows[0]["SingleTextLine"] = name;
        }

        /// <summary>
        ///                     Add a new entry into the project history table
        /// </summary>
        /// <param name="format">
        ///                     Format string (ala String.Format)
        /// </param>
        /// <param name="args">
        ///                     Arguments for format string
        /// </param>
        public void AddToProjectHistory(string format, params object[] args)
        {
            // The row exists only in memory until the next save, which writes it through the
            // Update helper. If the format string is bad, string.Format throws before any row is
            // added.
            DataRow newRow = _tblProjectHistory.NewRow();
            newRow["UtcDateTime"] = DateTime.UtcNow;
            newRow["Description"] = string.Format(format, args);

            // Set row as default values. In case host credential information can't resolved.
            newRow["UserName"] = "n/a";
            newRow["UserDomainName"] = "n/a";
            newRow["MachineName"] = "n/a";

            // Beware: Use Environment member here, because we don't have data for these columns in all
            // of the rows, and an Any2 ProjectHistory table is truncated due to only having 50 chars.
            try
            {
                // These assignments run in order. If reading the domain name throws, UserName
                // already holds the real value and the other two columns keep "n/a".
                newRow["UserName"] = Environment.UserName;
                newRow["UserDomainName"] = Environment.UserDomainName;
                newRow["MachineName"] = Environment.MachineName;
            }
            catch (Exception exc)
            {
                _logger.WarnException("Exception thown while reading user and machine names for history table. This may be a normal authorisation issue. Not critical.", exc);
            }

            _tblProjectHistory.Rows.Add(newRow);
        }

        /// <summary>
        /// Gets the change history
        /// </summary>
        /// <param name="writer">A TextWriter to use to return the history.</param>
        public void GetProjectHistory(TextWriter writer)
        {
            writer.WriteLine();
            writer.WriteLine("Time (UTC), Description, User, Domain, Machine");
            // Casting with "as string" turns DBNull in the optional columns into null, which
            // prints as empty. A row with no machine name ends with ", ". Time and description are
            // cast directly because their columns are not null.
            foreach (DataRow row in _tblProjectHistory.Rows)
            {
                var timestamp = (DateTime) row["UtcDateTime"];
                var description = (string) row["Description"];
                var user = row["UserName"] as string;
                var domain = row["UserDomainName"] as string;
                var machine = row["MachineName"] as string;

                writer.WriteLine("\t{0}, {1}, {2}, {3}, {4}",timestamp, description, user, domain, machine);
            }
            writer.WriteLine();
        }

        public void AbortOpenProject()
        {
            // Leaves the whitelist scope if loading was in progress. Queued loads still run
            // afterward, because their guard also accepts neverInitialised.
            LoadState = LoadState.neverInitialised;
        }

        /// <summary>
        /// Interrupts a thread started by WaitWhileLoading. Its Sleep throws
        /// ThreadInterruptedException, which ends the thread without calling the delegate. An
        /// unstarted thread is not alive and is left alone.
        /// </summary>
        public void AbortWait(Thread t)
        {
            if (t != null)
            {
                if (t.IsAlive)
                {
                    t.Interrupt();
                }
            }
        }

        public void Backup(CommandQueuePriority priority)
        {
            _logger.Debug("Backup");
            // Runs on the command queue, and the caller blocks on Wait until the copy exists.
            _commandQueue.Invoke(this, () =>
            {
                lock (this)
                {
                    // Protected from overlapping access by lock. 
                    // Without lock a backup in one thread could get
                    // au backup in another thread and overwrite it.

                    if (_backupDataSet != null)
                    {
                        _backupDataSet.Dispose();
                        _backupDataSet = null;
                    }

                    // Copies structure and data into a separate DataSet, so later edits to the
                    // live set do not change the backup.
                    _backupDataSet = DataSet.Copy();
                }
            }, priority, "").Wait();
        }

        public void DoLoadedEvent()
        {
            // Handlers run on the thread that raises the event, which here is the thread that
            // called FillFromDataSet or DoFillException.
            if (LoadedEvent != null)
            {
                LoadedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// 		Edit the InstanceOfConnectPara table to contain the values specified
        /// </summary>
        public void EditInstanceOfConnectPara(string ipaddress)
        {
            // Sets Value on every connect-para row of the current connection; rows that already
            // hold the address are not assigned. A null ipaddress throws on Equals, and a DBNull
            // Value throws on the string cast.
            string selcStr = "[RefConnection] = " + RefConnection;
            DataRow[] foundRows = _tblInstOfConnectPara.Select(selcStr, "", DataViewRowState.CurrentRows);
            foreach (DataRow row in foundRows)
            {
                var strVal = (string) row["Value"];
                if (!ipaddress.Equals(strVal))
                {
                    row["Value"] = ipaddress;
                }
            }
        }

        public void FillFromDataSet(DataSet ds, IsaGrafSystem isaSys)
        {
            _logger.Debug("Loading from dataset.");

            try
            {
                // The whole fill runs as one High priority command on the queue, and the caller
                // waits for it.
                _commandQueue.Invoke(this, () =>
                {
                    IsaSystem = isaSys;

                    // When the database file is missing, the fill stops here with LoadState
                    // unchanged, yet LoadedEvent is still raised below.
                    if (File.Exists(_isaSys.DBConnectionPath) == false)
                    {
                        return;
                    }

                    // Entering beganLoading also enters the whitelist scope. Reaching fullyLoaded
                    // or fillError later leaves it.
                    LoadState = LoadState.beganLoading;

                    IsaGrafParams.Create(_isaSys);

                    using (OleDbConnection conn = GetConnection())
                    {
                        conn.Open();
                        using (ISaGRAFAdapters adapters = new ISaGRAFAdapters(conn, _logger))
                        {
                            // The table copy sits between PreFill and PostFill, taking the place
                            // of reading the tables from the database.
                            PreFill();

                            // Copy tables from dataset to our internal dataset
                            for (int i = 0; i < ds.Tables.Count; i++)
                            {
                                // Each table is copied, so the source set, for example the backup,
                                // stays untouched and can be restored from again.
                                DataTable from = ds.Tables[i];
                                DataTable to = from.Copy();
                                DataSet.Tables.Add(to);
                            }

                            PostFill(conn, adapters);
                        }
                        conn.Close();
                        //Clears the pool and removes all connections in the connection pool not currently in use. 
                        OleDbConnection.ReleaseObjectPool();
                        System.GC.Collect();
                    }

                    LoadState = LoadState.fullyLoaded;

                    // IsaDevices is built from the loaded tables. The repeated fullyLoaded
                    // assignment after it raises no second notification.
                    IsaDevices = new IsaGrafDevices(this);
                    LoadState = LoadState.fullyLoaded;
                }, CommandQueuePriority.High, "").Wait();
            }
            catch (Exception e)
            {
                // Any failure inside the queued fill, including one surfaced through Wait, ends in
                // fillError.
                _logger.ErrorException("Exception while filling database from dataset.", e);
                LoadState = LoadState.fillError;
            }

            // DoLoadEvents should only be called on the main thread, because it updates GUI components.
            DoLoadedEvent();
        }

        public int GetCrc(int refDefType)
        {
            /* This is implemented here because it needs all the TblDefinitionType data */
            if (refDefType == _prevRefDef)
            {
                // A repeat request for the same id returns the cached CRC with no table search. A
                // call with 0 also returns the cached value, which is 0 while the cache is empty.
                return _prevCrc;
            }

            try
            {
                // Definition types are searched first, then function blocks by RefPOUs. For
                // example, a function block with RefPOUs 40 and CRC 1234 gives 1234 and is cached
                // under 40.
                DataRow row = DbTable.Find(TblDefinitionType, "RefDefType", refDefType);
                if (row == null)
                {
                    row = DbTable.Find(TblFunctionBlocks, "RefPOUs", refDefType);
                }
                if (row != null)
                {
                    _prevCrc = (int) row["CRC"];
                    _prevRefDef = refDefType;
                }
                else
                {
                    // When nothing is found, or the lookup throws, the cache is cleared and 0 is
                    // returned.
                    _prevCrc = 0;
                    _prevRefDef = 0;
                }
            }
            catch (Exception)
            {
                _prevCrc = 0;
                _prevRefDef = 0;
            }
            return _prevCrc;
        }

        /// <summary>
        /// 		Gets the name for a data definition
        /// </summary>
        /// <param name="refDefType">Data definition ID</param>
        /// <param name="refVarInstance">Type of data definition (1 = var, 2 = poU)</param>
        /// <param name="refLibrary">Library to look in. 0 is default library.</param>
        /// <returns>name for the data-definition</returns>
        public string GetRefDefName(int refDefType, int refVarInstance, int refLibrary)
        {
            // Use the library to find the name if not zero
            if (refLibrary > 0)
            {
                // A library reference above 0 is resolved by Libraries, and any exception there
                // becomes "???". That result does not touch the static cache.
                try
                {
                    return Libraries.GetRefDefName(refDefType, refVarInstance, refLibrary);
                }
                catch
                {
                    return "???";
                }
            }

            // Short cut to previous name
            if (refDefType == PreviousRefDefType && refVarInstance == PreviousRefVarInstance)
            {
                // The cache key is the pair of ids. Since the cache is static, a hit may come from
                // a lookup made by another instance.
                return PreviousRefDefName;
            }

            DataRow row = null;
            // A refVarInstance of 1 means a definition type. Every other value is searched in the
            // POU table by RefPOUs.
            if (refVarInstance == 1)
            {
                row = DbTable.Find(TblDefinitionType, "RefDefType", refDefType);
            }
            else
            {
                row = DbTable.Find(TblPoUs, "RefPOUs", refDefType);
            }

            // The cache is reset before the read, so a failed lookup caches "???" for this pair.
            PreviousRefDefName = "???";
            PreviousRefDefType = refDefType;
            PreviousRefVarInstance = refVarInstance;

            try
            {
                // If no row is found, row is null and this throws NullReferenceException. A DBNull
                // name fails the string cast. Both cases are caught and leave "???".
                object nameObj = row["Name"];
                if (null != nameObj)
                {
                    PreviousRefDefName = (string) nameObj;
                }
            }
            catch (Exception)
            {
                // There are a couple of library items that don't have 
                // names and just crash the whole system. 				
            }

            return PreviousRefDefName;
        }

        /// <summary>
        /// 		Gets the reference definition type
        /// </summary>
        /// <param name="name">The name of the definition</param>
        /// <param name="refVarInstance">outputs the variable type</param>
        /// <param name="refLibrary">Library to look in. 0 is default library.</param>
        /// <returns>The refDef</returns>
        public int GetRefDefType(string name, out int refVarInstance, int refLibrary)
        {
            // Check if we have a library reference
            if (refLibrary > 0)
            {
                // A library reference above 0 is resolved entirely by Libraries, and its
                // exceptions pass to the caller.
                return Libraries.GetRefDefType(name, out refVarInstance, refLibrary);
            }

            int refDefType = 0;
            refVarInstance = 0;

            // Definition types take priority: a name found here returns its id with refVarInstance
            // 1, and the POU table is not searched.
            DataRow row = DbTable.Find(TblDefinitionType, "Name", name);
            if (row != null)
            {
                refDefType = (int) row["RefDefType"];
                refVarInstance = 1;
            }

            if (row == null)
            {
                // A single POU match returns its RefPOUs with refVarInstance 2. A name not found
                // anywhere returns 0 with refVarInstance 0.
                System.Data.DataRow[] pouRowArray = DbTable.FindAll(TblPoUs, "Name", name);
                if (pouRowArray != null && pouRowArray.Length > 0)
                {
                    if (pouRowArray.Length == 1)
                    {
                        refDefType = (int) pouRowArray[0]["RefPOUs"];
                        refVarInstance = 2;
                    }
                    else
                    {
                        // When the same PoU name is declared more than once, 
                        // take the one for the Linux RTAI target.
                        DataRow foundPouRow = pouRowArray
                            .SingleOrDefault(dataRow => dataRow["Comment"].ToString().ToLowerInvariant().Trim()
                                                        == "linux rtai target");

                        if (foundPouRow != null)
                        {
                            refDefType = (int) foundPouRow["RefPOUs"];
                            refVarInstance = 2;
                        }
                    }
                }
            }

            return refDefType;
        }

        public void Selected()
        {

            // While loading, this moves this set's queued work to the front of the command queue.
            if(LoadState==Framework.LoadState.beganLoading)
            {
                _commandQueue.MoveToTop(this);                             
            }
        }

        public void RemoveFromQueue()
        {
            // Drops any work this set still has waiting in the command queue.
            _commandQueue.Remove(this);
        }

        public IQueuedOperation Load(ICompletedListener<IIsaGrafDataSet> listener, string name)
        {
            // Setting beganLoading before queuing makes the command's condition true when it is
            // checked. Load re-checks the same states when it runs.
            LoadState = LoadState.beganLoading;
            var command = new SynchronisedCommand<IIsaGrafDataSet>(
                this, 
                new Action(Load),
                () => LoadState == LoadState.neverInitialised || LoadState == LoadState.beganLoading,
                listener,
                CommandQueuePriority.High,
                name);

            return _commandQueue.Enqueue(command);
        }

        private void Load()
        {
            // Opens with the system already assigned. If none was assigned, Open receives null.
            if (LoadState == LoadState.neverInitialised || LoadState == LoadState.beganLoading)
            {
                Open(_isaSys);
            }
            else
            {
                _logger.Info("ISaGRAF data set already loaded. Skipped load.");
            }
        }

        public IQueuedOperation AsynchronousOpen(
            IIsaGrafSystem isaSys,
            ICompletedListener<IIsaGrafDataSet> listener
            )
        {
            _logger.Debug("Asynchronous open ISaGRAF dataset.");

            // Returns as soon as the command is queued. The cast to IsaGrafSystem happens inside
            // the lambda, so another implementation of the interface fails only when the command
            // runs.
            LoadState = LoadState.beganLoading;
            var command = new SynchronisedCommand<IIsaGrafDataSet>(
                this,
                () => Open((IsaGrafSystem) isaSys),
                () => LoadState == LoadState.neverInitialised || LoadState == LoadState.beganLoading,
                listener,
                CommandQueuePriority.High,
                string.Format("Async ISaGRAF load for RTU '{0}'.", isaSys.RtuName)
                );

            return _commandQueue.Enqueue(command);
        }

        public void SynchronousOpen(IIsaGrafSystem isaSys, ICompletedListener<IIsaGrafDataSet> listener)
        {
            _logger.Debug("Synchronous open ISaGRAF dataset.");

            // Unlike AsynchronousOpen, this leaves LoadState as it is before handing the command
            // to Invoke.
            var command = new SynchronisedCommand<IIsaGrafDataSet>(
                this,
                () => Open((IsaGrafSystem) isaSys),
                () => LoadState == LoadState.neverInitialised || LoadState == LoadState.beganLoading,
                listener,
                CommandQueuePriority.High,
                string.Format("Sync ISaGRAF load for RTU '{0}'.", isaSys.RtuName)
                );

            _commandQueue.Invoke(command);
        }

        /// <summary>
        /// Open or create an isagraf database
        /// </summary>
        /// <param name="isaSys"> the ISaGRAF system</param>
        public void OpenForUnitTesting(IsaGrafSystem isaSys)
        {
            // Sets the field directly, which skips the whitelist proxy update, and fills from the
            // file without the command queue.
            _isaSys = isaSys;
            FillFromFile();
        }

        public void Restore()
        {
            // Does nothing if Backup was never called. Otherwise it refills through
            // FillFromDataSet, which needs IsaSystem to be set.
            if (_backupDataSet != null)
            {
                _logger.Debug("Restoring");
                FillFromDataSet(_backupDataSet, IsaSystem);
            }
        }

        /// <summary>
        /// 		Saves the project to the ISaGRAF Access database
        /// </summary>
        public void Save()
        {
            // IsDirty compares values, so a set whose edits were all reverted skips the save and
            // clears the flag.
            if (!IsDirty())
            {
                _logger.Debug("ISaGRAF data set is clean. Save skipped.");
                IsSaving = false;
                return;
            }

            _logger.Debug("Saving ISaGRAF data set.");

            // Must set this so that changes made to the DB while saving do not initiate
            // another save.
            IsSaving = true;

            if (Displayer != null && _isaSys != null)
            {
                // Progress is shown only when a displayer and a system are both present.
                Displayer.ShowProgress("Saving " + _isaSys.RtuName, 0);
            }

            // The command's condition requires fullyLoaded. SaveAction clears IsSaving once the
            // write ends.
            var command = new SynchronisedCommand<IIsaGrafDataSet>(
                this,
                SaveAction,
                () => LoadState == LoadState.fullyLoaded,
                new NullCompletedListener<IIsaGrafDataSet>(),
                CommandQueuePriority.High,
                "Save"
                );

            var operation = _commandQueue.Invoke(command);

            // Blocks the caller until the queued save has finished.
            operation.Wait();
        }

        private void SaveAction()
        {
            // The displayer reports the outcome. IsSaving is cleared on both success and failure.
            bool resultOk = SaveToDatabase();
            if (Displayer != null)
            {
                Displayer.ShowFinished(resultOk ? "Saved" : "Save FAILED");
            }

            IsSaving = false;
        }

        public void WaitWhileLoading()
        {
            using (var logger = new WaitingLogger(TimeSpan.FromSeconds(5), "ISaGRAF data set loading", _logger))
            {
                // Polls every 250 ms until the state leaves beganLoading. There is no timeout, so
                // a load that never finishes blocks the caller.
                while (LoadState == LoadState.beganLoading)
                {
                    System.Threading.Thread.Sleep(250);
                    logger.Tick();
                }
            }
        }

        public System.Threading.Thread WaitWhileLoading(Control ctrl, Delegate method)
        {
            return WaitWhileLoading(ctrl, method, null);
        }

        public System.Threading.Thread WaitWhileLoading(Control ctrl, Delegate method, object[] parameters)
        {
            // The method name is added to the thread name so a waiting thread can be identified.
            System.Threading.Thread t = new Thread(WaitWhileLoadingThread);
            t.Name = "IsaGrafDataSet.WaitWhileLoadingThread: " + method.Method.Name;
            object[] args = {ctrl, method, parameters};
            // Starts the thread only when the control has a window handle. Otherwise the returned
            // thread is never started.
            if (ctrl.IsHandleCreated)
            {
                t.Start(args);
            }
            else
            {
                _logger.Debug("Bad Handle:" + ctrl.Text);
            }
            return t;
        }

        /// <summary>
        /// 		Check if any data in the database have been modified on any tables
        /// </summary>
        /// <returns>true if data is dirty</returns>
        public bool IsDirty()
        {
            foreach (DataTable table in DataSet.Tables)
            {
                // Any added or deleted row in any table makes the set dirty at once.
                bool changes = table.Select("", "", DataViewRowState.Added | DataViewRowState.Deleted).Any();
                if (changes)
                {
                    return true;
                }

                // Modified rows count only if some column differs from its original. If a value
                // changes from A to B and back to A, the row is Modified but not dirty. This check
                // throws if DataSet is null.
                DataRow[] modRowArr = table.Select("", "", DataViewRowState.ModifiedCurrent);
                if (modRowArr.Any())
                {
                    foreach (DataRow modRow in modRowArr)
                    {
                        foreach (DataColumn column in table.Columns)
                        {
                            var origVal = modRow[column, DataRowVersion.Original];
                            var currVal = modRow[column, DataRowVersion.Current];
                            if (!object.Equals(origVal, currVal))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private DataRow GetResourceRow()
        {
            // Find the RefResource for our database
            DataTable tblRes = DataSet.Tables["[Resources]"];
            // Tables are stored under bracketed names, so "[Resources]" must match the name used
            // when the table was filled. Row 0 is taken as this project's resource.
            DataRow row = tblRes.Rows[0];
            return row;
        }

        /// <summary>
        /// 		Get an OLE DB database connection for the configured ISaGRAF database
        /// </summary>
        /// <returns>
        /// 		Connection to ISaGRAF database
        /// </returns>
        private OleDbConnection GetConnection()
        {
            // The path comes from the system. The caller opens the connection and disposes it.
            string connStr =
                "Provider=Microsoft.Jet.OLEDB.4.0; OLE DB Services=-4; Data Source=" +
                _isaSys.DBConnectionPath;
            var conn = new OleDbConnection(connStr);
            return conn;
        }

        private void FillParamsTable(ISaGRAFAdapters adapters)
        {
            // Num becomes the primary key so rows can be found by key. Duplicate Num values would
            // make setting the key throw.
            adapters.Param.Fill(DataSet, "[Param]");
            DataTable param = DataSet.Tables["[Param]"];
            param.PrimaryKey = new[] {param.Columns["Num"]};
        }

        private void FillIOSymbolsTable(ISaGRAFAdapters adapters)
        {
            // RefSymbols becomes the primary key of the filled I/O symbols table.
            adapters.IOSymbols.Fill(DataSet, "[I/O Symbols]");
            DataTable tblIOSyms = DataSet.Tables["[I/O Symbols]"];
            tblIOSyms.PrimaryKey = new[] {tblIOSyms.Columns["RefSymbols"]};
        }

        private void EnsureProjectHistoryTableExists(OleDbConnection conn)
        {
            // Check if the project history table exists in our database.
            // Create the table if it doesn't exist.
            string[] restrictions = {null, null, "ProjectHistory", null};
            System.Data.DataTable existingTables = conn.GetSchema("Tables", restrictions);
            bool foundTable = existingTables.Rows.Count > 0;

            if (!foundTable)
            {
                // table does not exist - so create it
                using (var createHistTable = new OleDbCommand(@"create table ProjectHistory 
  (
    [UtcDateTime] datetime not null,
    [Description] varchar(255) not null, 
    [UserName] varchar(63), 
    [UserDomainName] varchar(255), 
    [MachineName] varchar(63)
  )", conn))
                {
                    // Creates the columns that AddToProjectHistory fills and GetProjectHistory
                    // reads.
                    createHistTable.ExecuteNonQuery();
                }
            }
        }

        private void UpdateResourcesTable()
        {
            // Each save stamps the first resource row with the current time in seconds and an
            // empty user name. This makes the row Modified, so the Resources update always runs.
            if (_tblResources.Rows.Count > 0)
            {
                lock (this)
                {
                    DataRow row = _tblResources.Rows[0];
                    int now = FileUtil.GetTimeInSecondsNow();
                    row.SetRow("LastModifDate", now);
                    row.SetRow("UserName", "");
                }
            }
        }

        private void DoFillException(string message, OleDbConnection conn)
        {
            // Closes the connection and empties the pool so the database file is released before
            // the failure is reported.
            if (conn != null)
            {
                conn.Close();
                // Clears the pool and removes all connections in the connection pool not currently in use. 
                OleDbConnection.ReleaseObjectPool();
                System.GC.Collect();
            }

            // Leaving beganLoading here also leaves the whitelist scope. The displayer then shows
            // the project name and message, and LoadedEvent is raised.
            LoadState = LoadState.fillError;
            if (Displayer != null)
            {
                string progress = "Failed loading \"" + _isaSys.ProjectName + "\"\r\n" + message;
                Displayer.ShowError(progress);
                Displayer.ShowFinished("Failed loading '" + _isaSys.ProjectName + "'");
            }

            DoLoadedEvent();
        }

        private void PostFillInitialise(ISaGRAFAdapters adapters, OleDbConnection conn)
        {
            // Installs an update handler for whenever our symbol table changes
            adapters.AddHandlers(new ISaGRAFDataUpdateHandler(TblSymbols, TblDimension, TblPrograms, TblFunctionBlocks, TblFunctions,
                                                              TblFunctionsAndFbParams, TblIOSymbols,
                                                              TblInstOfOemParams, RefInstanceChanges));

            // Create specialized update statements for our InstanceOfConnectPara table
            var dbCmd = new OleDbCommand(UPDATEINSTANCEOFCONNECTPARA + RefConnection, conn);
            adapters.InstOfConnectPara.UpdateCommand = dbCmd;
            dbCmd.Parameters.Add(new OleDbParameter("@RefConnection", OleDbType.Integer,
                                                0, "RefConnection"));
            dbCmd.Parameters.Add(new OleDbParameter("@RefConnectPara", OleDbType.Integer,
                                                0, "RefConnectPara"));
            dbCmd.Parameters.Add(new OleDbParameter("@Value", OleDbType.VarChar,
                                                0, "Value"));

            // Update the CodeForResource table
            dbCmd = new OleDbCommand(UPDATECODEFORRESOURCE, conn);
            adapters.CodeForResource.UpdateCommand = dbCmd;
            dbCmd.Parameters.Add(new OleDbParameter("@RefResource", OleDbType.Integer,
                                                0, "RefResource"));

            // Update the Resources table
            dbCmd = new OleDbCommand(UPDATERESOURCES + RefResource, conn);
            adapters.Resources.UpdateCommand = dbCmd;
            dbCmd.Parameters.Add(new OleDbParameter("@RefConfiguration", OleDbType.Integer,
                                                0, "RefConfiguration"));
            dbCmd.Parameters.Add(new OleDbParameter("@Name", OleDbType.VarChar,
                                                0, "Name"));
            dbCmd.Parameters.Add(new OleDbParameter("@Address", OleDbType.VarChar,
                                                0, "Address"));
            dbCmd.Parameters.Add(new OleDbParameter("@ResourceNb", OleDbType.Integer,
                                                0, "ResourceNb"));
            dbCmd.Parameters.Add(new OleDbParameter("@SingleTextLine", OleDbType.VarChar,
                                                0, "SingleTextLine"));
            dbCmd.Parameters.Add(new OleDbParameter("@Comment", OleDbType.VarChar,
                                                0, "Comment"));
            dbCmd.Parameters.Add(new OleDbParameter("@LastModifDate", OleDbType.Integer,
                                                0, "LastModifDate"));
            dbCmd.Parameters.Add(new OleDbParameter("@GenerateDebugInfo", OleDbType.Boolean,
                                                0, "GenerateDebugInfo"));
            dbCmd.Parameters.Add(new OleDbParameter("@NumVersionCompil", OleDbType.Integer,
                                                0, "NumVersionCompil"));
            dbCmd.Parameters.Add(new OleDbParameter("@Password", OleDbType.VarChar,
                                                0, "Password"));
            dbCmd.Parameters.Add(new OleDbParameter("@ReadOnly", OleDbType.Boolean,
                                                0, "ReadOnly"));
            dbCmd.Parameters.Add(new OleDbParameter("@UseProjectPassword", OleDbType.Boolean,
                                                0, "UseProjectPassword"));
            dbCmd.Parameters.Add(new OleDbParameter("@UserName", OleDbType.VarChar,
                                                0, "UserName"));
            dbCmd.Parameters.Add(new OleDbParameter("@VSCStatus", OleDbType.VarChar,
                                                0, "VSCStatus"));
        }

        /// <summary>
        ///                     Thread procedure to setup an event to call when the database
        ///                     has finished loading.
        ///  
        /// </summary>
        /// <param name="o">Object holding the list of arguments</param>
        private void WaitWhileLoadingThread(object o)
        {
            try
            {
                // Unpacks the array built by WaitWhileLoading, in the order control, delegate,
                // optional parameters.
                var args = (object[]) o;
                var ctrl = (Control) args[0];
                var method = (Delegate) args[1];
                object[] parameters = null;
                if (args[2] != null)
                {
                    parameters = (object[]) args[2];
                }

                using (var logger = new WaitingLogger(TimeSpan.FromSeconds(5), "while ISaGRAF data set loading", _logger))
                {
                    // Waits on this background thread, not the caller's, polling every 250 ms.
                    while (LoadState == LoadState.beganLoading)
                    {
                        System.Threading.Thread.Sleep(250);
                        logger.Tick();
                    }
                }

                // A failed load never calls the delegate.
                if (LoadState == LoadState.fillError)
                {
                    return;
                }

                if (LoadState == LoadState.beganLoading)
                {
                    return;
                }

                string methodName = method.Method.ToString();
                string methodClass = method.Target.ToString();

                if (ctrl.IsHandleCreated)
                {
                    if (o == null)
                    {
                        ctrl.Invoke(method);
                    }
                    else
                    {
                        // Control.Invoke runs the delegate on the control's UI thread and blocks
                        // this thread until it returns.
                        ctrl.Invoke(method, parameters);
                    }
                }
                else
                {
                    _logger.Debug("Bad Handle:" + ctrl.Text);
                }
            }
            catch (ThreadInterruptedException exception)
            {
                // AbortWait interrupts Sleep, and the thread ends quietly without calling the
                // delegate.
                _logger.Debug("Interrupted: " + exception.Message);
            }
        }

        /// <summary>
        ///                     Saves the data set to the Database.
        ///  
        /// </summary>
        /// <returns>true if the save succeeded</returns>
        private bool SaveToDatabase()
        {
            _logger.Debug("Start DoSaveProject " + IsaSystem.DBConnectionPath);

            // Reports success without writing anything when the set is not fully loaded.
            if (LoadState != LoadState.fullyLoaded)
            {
                return true;
            }

            bool resultOK = false;

            // Update the resource table
            UpdateResourcesTable();

            /* 
             * Open the database using OLE DB - need to create columns in the table of type ENUM 
             * and this is the only way to do it and get the job done
             */

            string connStr =
                "Provider=Microsoft.Jet.OLEDB.4.0; OLE DB Services=-4; Data Source=" +
                _isaSys.DBConnectionPath;

            // Each save opens its own connection and disposes it when done.
            using (OleDbConnection conn = new OleDbConnection(connStr))
            {
                try
                {
                    conn.Open();         

                    using (ISaGRAFAdapters dbAdapters = new ISaGRAFAdapters(conn, _logger))
                    {
                        // Installs the update handler and the custom update commands on the fresh
                        // adapters before the command builders are attached.
                        PostFillInitialise(dbAdapters, conn);

                        // Binds every adapter's commands to this connection and attaches a command
                        // builder to each. InstOfConnectPara is handled separately below.
                        PrepareAdapterForSaving(dbAdapters.Symbols, conn);
                        PrepareAdapterForSaving(dbAdapters.Dimension, conn);
                        PrepareAdapterForSaving(dbAdapters.IOSymbols, conn);
                        PrepareAdapterForSaving(dbAdapters.Project, conn);
                        PrepareAdapterForSaving(dbAdapters.ProjectHistory, conn);
                        PrepareAdapterForSaving(dbAdapters.Resources, conn);
                        PrepareAdapterForSaving(dbAdapters.CodeForResource, conn);
                        PrepareAdapterForSaving(dbAdapters.ResourceProperties, conn);
                        PrepareAdapterForSaving(dbAdapters.ResourceLinks, conn);
                        PrepareAdapterForSaving(dbAdapters.InstOfResPara, conn);
                        PrepareAdapterForSaving(dbAdapters.InstOfResNetPara, conn);
                        PrepareAdapterForSaving(dbAdapters.InstOfDevice, conn);
                        PrepareAdapterForSaving(dbAdapters.InstOfOemParams, conn);
                        PrepareAdapterForSaving(dbAdapters.Programs, conn);
                        PrepareAdapterForSaving(dbAdapters.FunctionBlocks, conn);
                        PrepareAdapterForSaving(dbAdapters.Functions, conn);
                        PrepareAdapterForSaving(dbAdapters.FunctionsAndFbParams, conn);
                        PrepareAdapterForSaving(dbAdapters.PoUs, conn);
                        PrepareAdapterForSaving(dbAdapters.Param, conn);
                        PrepareAdapterForSaving(dbAdapters.Configurations, conn);
                        PrepareAdapterForSaving(dbAdapters.Group, conn);
                        PrepareAdapterForSaving(dbAdapters.IoDevice, conn);

                        // This adapter keeps its custom update command. Only its modified rows are
                        // passed below, so no delete command is needed.
                        dbAdapters.InstOfConnectPara.SelectCommand.Connection = conn;
                        dbAdapters.InstOfConnectPara.UpdateCommand.Connection = conn;
                        dbAdapters.InstOfConnectPara.DeleteCommand = null;

                        // Added rows are written parents first: groups, params, symbols,
                        // dimensions, I/O devices, device instances, I/O symbols, POU tables and
                        // configurations.
                        dbAdapters.Group.Update(TblGroup.Select("", "", DataViewRowState.Added));
                        {
                            // Must verify edited values
                            TblParam.Select("", "", DataViewRowState.Added);
                            TblParam.Select("", "", DataViewRowState.ModifiedCurrent);
                            // Param is written with added, deleted and modified rows in one call.
                            DataRow[] modifiedRows = TblParam.Select("", "",
                                                                     DataViewRowState.Added |
                                                                     DataViewRowState.Deleted |
                                                                     DataViewRowState.ModifiedCurrent);
                            dbAdapters.Param.Update(modifiedRows);
                        }

                        {
                            DataRow[] added = TblSymbols.Select("", "", DataViewRowState.Added);
                            dbAdapters.Symbols.Update(added);
                        }
                        dbAdapters.Dimension.Update(TblDimension.Select("", "", DataViewRowState.Added));
                        dbAdapters.IoDevice.Update(TblIODevice.Select("", "", DataViewRowState.Added));
                        RefInstanceChanges.Clear();

                        dbAdapters.InstOfDevice.Update(TblInstOfDevice.Select("", "", DataViewRowState.Added));

                        {
                            // Must verify edited values
                            DataRow[] addedRows = TblIOSymbols.Select("", "Order", DataViewRowState.Added);
                            // New I/O symbol rows are sorted by Order and written one per Update
                            // call, so the inserts reach the database in that order.
                            var singleRow = new DataRow[1];
                            foreach (DataRow row in addedRows)
                            {
                                singleRow[0] = row;
                                dbAdapters.IOSymbols.Update(singleRow);
                            }
                        }
                        {
                            DataRow[] added = TblInstOfOemParams.Select("", "", DataViewRowState.Added);
                            dbAdapters.InstOfOemParams.Update(added);
                        }

                        dbAdapters.PoUs.Update(TblPoUs.Select("", "", DataViewRowState.Added));
                        dbAdapters.Programs.Update(TblPrograms.Select("", "", DataViewRowState.Added));
                        dbAdapters.Functions.Update(TblFunctions.Select("", "", DataViewRowState.Added));
                        dbAdapters.FunctionBlocks.Update(TblFunctionBlocks.Select("", "", DataViewRowState.Added));

                        dbAdapters.FunctionsAndFbParams.Update(TblFunctionsAndFbParams.Select("", "",
                                                                                              DataViewRowState.Added));
                        {
                            DataRow[] added = _tblConfigurations.Select("", "", DataViewRowState.Added);
                            dbAdapters.Configurations.Update(added);
                        }

                        // Have to in case there are Inits being loaded
                        dbAdapters.IoDevice.Update(TblIODevice.Select("", "", DataViewRowState.ModifiedCurrent));
                        dbAdapters.Symbols.Update(TblSymbols.Select("", "", DataViewRowState.ModifiedCurrent));
                        dbAdapters.Dimension.Update(TblDimension.Select("", "", DataViewRowState.ModifiedCurrent));

                        {
                            // Have to update Defines
                            DataRow[] modified = TblInstOfDevice.Select("", "", DataViewRowState.ModifiedCurrent);
                            dbAdapters.InstOfDevice.Update(modified);

                            dbAdapters.IOSymbols.Update(TblIOSymbols.Select("", "", DataViewRowState.ModifiedCurrent));
                            dbAdapters.InstOfOemParams.Update(TblInstOfOemParams.Select("",
                                                                                        "", DataViewRowState.ModifiedCurrent));
                            dbAdapters.Project.Update(_tblProject.Select("", "", DataViewRowState.ModifiedCurrent));
                            // The helper writes added, deleted and modified history rows together.
                            // The new entries from AddToProjectHistory are the added ones.
                            Update(dbAdapters.ProjectHistory, _tblProjectHistory);
                            dbAdapters.Resources.Update(_tblResources.Select("", "", DataViewRowState.ModifiedCurrent));
                            DataRow[] modifiedRows = _tblCodeForResource.Select("", "", DataViewRowState.ModifiedCurrent);
                            dbAdapters.CodeForResource.Update(modifiedRows);
                            modifiedRows = _tblResourceLinks.Select("", "", DataViewRowState.ModifiedCurrent);
                            dbAdapters.ResourceLinks.Update(modifiedRows);
                            modifiedRows = _tblResourceProperties.Select("", "", DataViewRowState.ModifiedCurrent);
                            dbAdapters.ResourceProperties.Update(modifiedRows);
                            modifiedRows = _tblInstofResPara.Select("", "", DataViewRowState.ModifiedCurrent);
                            dbAdapters.InstOfResPara.Update(modifiedRows);
                            modifiedRows = _tblInstofResNetPara.Select("", "", DataViewRowState.ModifiedCurrent);
                            dbAdapters.InstOfResNetPara.Update(modifiedRows);
                            dbAdapters.InstOfConnectPara.Update(_tblInstOfConnectPara.Select("",
                                                                                             "",
                                                                                             DataViewRowState.
                                                                                                 ModifiedCurrent));

                            dbAdapters.Param.Update(TblParam.Select("", "", DataViewRowState.ModifiedCurrent));

                            modifiedRows = _tblConfigurations.Select("", "", DataViewRowState.ModifiedCurrent);
                            dbAdapters.Configurations.Update(modifiedRows);
                            dbAdapters.Group.Update(TblGroup.Select("", "", DataViewRowState.ModifiedCurrent));
                            // Deleted rows come last, with child tables such as device instances,
                            // I/O symbols and parameters before functions, programs, POUs,
                            // configurations and groups.
                            dbAdapters.IoDevice.Update(TblIODevice.Select("", "", DataViewRowState.Deleted));
                            dbAdapters.Symbols.Update(TblSymbols.Select("", "", DataViewRowState.Deleted));
                            {
                                // Projects without a dimension table throw an exception here 
                                DataRow[] deletedDims = TblDimension.Select("", "", DataViewRowState.Deleted);
                                if (deletedDims != null && deletedDims.Length > 0)
                                {
                                    dbAdapters.Dimension.Update(deletedDims);
                                }
                            }

                            {
                                DataRow[] deleted = TblInstOfDevice.Select("", "", DataViewRowState.Deleted);
                                dbAdapters.InstOfDevice.Update(deleted);

                                deleted = TblIOSymbols.Select("", "", DataViewRowState.Deleted);
                                dbAdapters.IOSymbols.Update(deleted);

                                deleted = TblInstOfOemParams.Select("", "", DataViewRowState.Deleted);
                                dbAdapters.InstOfOemParams.Update(deleted);

                                deleted = TblFunctionsAndFbParams.Select("", "", DataViewRowState.Deleted);
                                dbAdapters.FunctionsAndFbParams.Update(deleted);

                                dbAdapters.Functions.Update(TblFunctions.Select("", "", DataViewRowState.Deleted));
                                dbAdapters.FunctionBlocks.Update(TblFunctionBlocks.Select("", "",
                                                                                         DataViewRowState.Deleted));
                                dbAdapters.Programs.Update(TblPrograms.Select("", "", DataViewRowState.Deleted));
                                dbAdapters.PoUs.Update(TblPoUs.Select("", "", DataViewRowState.Deleted));
                                deleted = _tblConfigurations.Select("", "", DataViewRowState.Deleted);
                                dbAdapters.Configurations.Update(deleted);
                                dbAdapters.Group.Update(TblGroup.Select("", "", DataViewRowState.Deleted));
                                // Success is reported only after the last delete has been written.
                                // A throw at any point leaves false.
                                resultOK = true;
                            }
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    // Any exception is logged and shown. Rows already written before it stay in
                    // the database, since the writes are not grouped in a transaction.
                    _logger.ErrorException("Exception thrown while saving ISaGRAF database.", exception);
                    if (Displayer != null)
                    {
                        Displayer.ShowError("IsaGrafDataSet.SaveProject: " + exception.Message);
                    }
                    resultOK = false;
                }
                finally
                {
                    // Runs after success and after failure alike. It marks every row unchanged, so
                    // the next IsDirty check starts from this point.
                    DataSet.AcceptChanges();

                    // close database
                    conn.Close();
                    // Clears the pool and removes all connections in the connection pool not currently in use. 
                    OleDbConnection.ReleaseObjectPool();
                    System.GC.Collect();

                    // Check for yet to be released file handles.
                    CheckDatabaseFileNotLocked();
                }
            }

            return resultOK;
        }

        private void CheckDatabaseFileNotLocked()
        {
            string filepath = _isaSys.DBConnectionPath;
            var timeout = TimeSpan.FromSeconds(15);

            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            // Retries opening the file for reading until 15 seconds have passed. Each failure
            // waits 500 ms and runs a collection to free lingering handles.
            while (sw.Elapsed <= timeout)
            {
                try
                {
                    using (var strm = File.OpenRead(filepath))
                    {
                        strm.Close();

                        // Succeeding after more than 10 seconds logs a warning. For example,
                        // opening at 11.4 seconds reports "Took 11 seconds".
                        if (sw.Elapsed > TimeSpan.FromSeconds(10))
                        {
                            _logger.Warn("Slow releasing database files '{0}'. Took {1} seconds.", filepath, (int)sw.Elapsed.TotalSeconds);
                        }
                        return;
                    }
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(500);
                    System.GC.Collect();
                }
            }

            sw.Stop();

            throw new RtuAdminSecurityException(string.Format("Database locked: {0}", filepath));
        }

        private static void Update(DbDataAdapter adapter, DataTable table)
        {
            // Sends added, deleted and modified rows in one call, leaving the order of those rows
            // to the adapter.
            DataRow[] changedRows = table.Select("", "", DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);
            adapter.Update(changedRows);
        }

        private static void PrepareAdapterForSaving(OleDbDataAdapter adapter, OleDbConnection conn)
        {
            // Only commands the adapter already has are rebound to the connection.
            if (adapter.SelectCommand != null)
            {
                adapter.SelectCommand.Connection = conn;
            }
            if (adapter.UpdateCommand != null)
            {
                adapter.UpdateCommand.Connection = conn;
            }
            if (adapter.DeleteCommand != null)
            {
                adapter.DeleteCommand.Connection = conn;
            }
            if (adapter.InsertCommand != null)
            {
                adapter.InsertCommand.Connection = conn;
            }

            // The builder supplies the insert, update and delete commands the adapter lacks,
            // generated from its select command. Explicitly set commands, such as the custom
            // updates from PostFillInitialise, stay in place. Brackets let names with spaces or
            // slashes be quoted.
            var cmdBldr = new OleDbCommandBuilder(adapter);
            cmdBldr.QuotePrefix = "[";
            cmdBldr.QuoteSuffix = "]";
        }


        private DataTable SimpleFill(string selectCmd, string tableName, OleDbConnection conn)
        {
            // A temporary adapter and command fill the table and are disposed. If the table
            // already exists in DataSet, Fill adds rows to it. The returned table is looked up by
            // the same name.
            using (OleDbDataAdapter adapter = new OleDbDataAdapter())
            {
                using (OleDbCommand cmd = new OleDbCommand(selectCmd, conn))
                {
                    adapter.SelectCommand = cmd;
                    adapter.Fill(DataSet, tableName);
                    return DataSet.Tables[tableName];
                }
            }
        }

        #region Events

        /// <summary>
        /// Raised when a fill finishes or fails. Subscribers that update controls must be ready to
        /// run on the raising thread.
        /// </summary>
        public event EventHandler LoadedEvent;

        #endregion
        #endregion
    }
}
