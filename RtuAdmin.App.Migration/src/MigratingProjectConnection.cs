/*
 * Wraps one Jet OLE DB connection to a project's Access database and gives migration code typed
 * reads and writes over it. These cover the (ID, Name, Val) parameter tables, RTU, backplane, slot
 * and component lookups, the saved-by and schema version markers, and user, role and permission
 * rows. Most methods build SQL text with string.Format, doubling single quotes in text values
 * through EscapeSqlText, and pass it to DbUtil or an OleDbCommand on the shared connection.
 * Callers must call Open before any query and Close or Dispose afterwards. UpdateParameter closes
 * and reopens the connection itself, and GetSchemaVersion seeds a missing schema version as 0.0.0.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Migration.Exceptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration
{
    /// <summary>
    /// Owns the OleDbConnection it creates, and Dispose disposes it, so code that borrows
    /// OleDbConnection (for example DbUtil calls in migrators) must finish before this object is
    /// disposed.
    /// </summary>
    public class MigratingProjectConnection : IDisposable
    {
        /// <summary>
        /// Kept for MergeFrom, which hands DbUtil the database file path rather than the open
        /// connection.
        /// </summary>
        readonly string _dbPath;
        readonly ILogger _logger;
        public MigratingProjectConnection( string dbPath, ILogger logger )
        {
            _dbPath = dbPath;
            _logger = logger;
            // OLE DB Services=-4 turns off session pooling and automatic transaction enlistment,
            // so Close releases the Jet session instead of parking it in a pool. The connection is
            // created closed; Open must be called first.
            OleDbConnection = new OleDbConnection( string.Format( "Provider=Microsoft.Jet.OLEDB.4.0; OLE DB Services=-4; Data Source={0}", dbPath ) );
        }
        
        public OleDbConnection OleDbConnection { get; private set; }

        public void AppendIntegerColumn( string tableName, string columnName )
        {
            DbUtil.AppendIntegerColumn( OleDbConnection, tableName, columnName );
        }

        public void Close()
        {
            OleDbConnection.Close();
        }

        public void Dispose()
        {
            OleDbConnection.Dispose();
        }

        /// <summary>
        /// Inserts one NetworkList row with route type Via and a fixed Timeout of 5000. Port and
        /// Address are quoted and escaped, but commaSeparatedProtocols is spliced in unquoted, so
        /// it must already be valid SQL for the Protocol column.
        /// </summary>
        public void AddRoute( int rtuId, int target, string slotColonPort, string ipAddress, string commaSeparatedProtocols, int processorId )
        {
            string sql
                = @"
insert into NetworkList
(    RTUID    ,    Target    ,    RouteType    ,     Port              , Timeout,     Address       ,    Protocol                   ,    ProcessorId     ) values
(" + rtuId + @"," + target + @"," + (int)GatewayTarget.RouteTypeOptions.Via + @",'" + EscapeSqlText( slotColonPort ) + @"', 5000   ,'" + EscapeSqlText( ipAddress ) + @"'," + commaSeparatedProtocols + @"," + processorId + @")
";
            ExecuteSql( sql );
        }

        /// <summary>
        /// Read-modify-write of the port's protocol list. For processor 3 and port 7 it reads the
        /// PortParam row with ID 7 and Name 'Protocols.3' (say '1,8'), adds the protocol's integer
        /// value to the set and writes the joined list back. The row must already exist, because
        /// SetParameter only issues an UPDATE.
        /// </summary>
        public void EnableProtocolOnPort( RtuProtocolType rtuProtocolType, int processorId, int portId )
        {
            string protocolsParamName = "Protocols." + processorId;
            string protocolsOnPort = GetParameter( "PortParam", protocolsParamName, portId );
            SetOfInt protocolsOnPortSet = SetOfInt.FromCommaSeparated( protocolsOnPort );
            protocolsOnPortSet.Add( (int)rtuProtocolType );
            string newProtocolsOnPort = protocolsOnPortSet.ToCommaSeparated();
            SetParameter( "PortParam", protocolsParamName, newProtocolsOnPort, portId );
        }

        /// <summary>
        /// The command is disposed after it runs, but the shared connection stays open. Nothing is
        /// read back.
        /// </summary>
        public void ExecuteSql( string sql )
        {
            using ( OleDbCommand cmd = new OleDbCommand
            {
                CommandType = CommandType.Text,
                Connection = OleDbConnection,
                CommandText = sql
            } )
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Row 0 is read unconditionally, so an unknown bpId yields an empty collection and
        /// indexing it throws.
        /// </summary>
        public DataRow GetBackplaneRow( int bpId )
        {
            string sql = string.Format( "SELECT BPID, RTUID, BPType, Name, BPNumber FROM BP WHERE BPID = {0}", bpId );
            DataRowCollection rows = DbUtil.GetRows( sql, OleDbConnection );
            return rows[ 0 ];
        }

        /// <summary>
        /// Pure path join with no database access, e.g. C:\Proj gives C:\Proj\ISaGRAF.
        /// </summary>
        public string GetISaGRAFDirectory( string projectDirectory )
        {
            return Path.Combine( projectDirectory, "ISaGRAF" );
        }

		
        /// <summary>
        /// Returns the slot, component name, isagraffoldername value and ComponentID for every G307
        /// or G306 component. ComponentParam is joined on its ID equal to ComponentID, so a
        /// component without that parameter is left out.
        /// </summary>
        public DataRowCollection GetModuleIsaGrafFolderRows()
        {
            string sql = string.Format (@"select c.SlotID, c.Name, p.Val, c.ComponentID
    from Component as c
    inner join ComponentParam as p on p.ID = c.ComponentID
    where (c.ComponentType = {0} or c.ComponentType = {1}) and p.Name = 'isagraffoldername'", 
    (int)ComponentClass.Types.G307Code,
    (int)ComponentClass.Types.G306Code
    );

            return DbUtil.GetRows( sql, OleDbConnection );
        }
        
        /// <summary>
        /// id defaults to 0, the ID used for ProjectParam entries in this class. Returns null when
        /// no row matches and throws RaMigrationException when the same (ID, Name) pair appears
        /// more than once.
        /// </summary>
        public string GetParameter( string tableName, string paramName, int id = 0 )
        {
            string sql = string.Format( "SELECT Val FROM {0} WHERE ID = {1} AND Name = '{2}'", tableName, id, EscapeSqlText( paramName ) );
            DataRowCollection rows = DbUtil.GetRows( sql, OleDbConnection );
            if ( rows.Count > 1 )
            {
                throw new RaMigrationException();
            }
            // The cast to string requires a text value; a DBNull Val would throw
            // InvalidCastException.
            return rows.Count == 1 ? (string)rows[ 0 ][ "Val" ] : null;
        }

        public DataRowCollection GetRows( string sql )
        {
            return DbUtil.GetRows( sql, OleDbConnection );
        }

        /// <summary>
        /// Resolves to projectDirectory\ISaGRAF\&lt;isagrafname of the RTU&gt;. A missing name
        /// throws through GetRtuIsaGrafName rather than returning the bare ISaGRAF folder.
        /// </summary>
        public string GetRtuDirectory( string projectDirectory, int rtuId )
        {
            string rtuIsaGrafName = GetRtuIsaGrafName( rtuId );
            return Path.Combine( GetISaGRAFDirectory( projectDirectory ), rtuIsaGrafName );
        }
        
        public string GetRtuIsaGrafName( int rtuId )
        {
            string rtuIsaGrafName = GetParameter( "RTUParam", "isagrafname", rtuId );
            // An empty value is treated the same as a missing row, so callers never receive an
            // empty folder name.
            if ( string.IsNullOrEmpty( rtuIsaGrafName ) )
            {
                string msg = string.Format( "Unable to find ISaGRAF folder for RTU ID {0} in the database.", rtuId );
                _logger.Error( msg );
                throw new RaMigrationException( msg );
            }
            return rtuIsaGrafName;
        }

        public string GetRtuName( int rtuId )
        {
            // Reads row 0 unconditionally, so an RTU ID that is not present throws.
            return (string)DbUtil.GetRows( string.Format( "SELECT Name FROM RTU WHERE RTUID={0}", rtuId ), OleDbConnection )[ 0 ][ "Name" ];
        }
        
        public DataRowCollection GetRtuRows()
        {
            return DbUtil.GetRows( "SELECT RTUID, GroupID, RTUAddress, RTUType, Name, SysID, Description FROM RTU ORDER BY RTUID", OleDbConnection );
        }
        
        /// <summary>
        /// Scans the RTU rows in RTUID order and returns at the first RTU whose type is G30. It
        /// returns false for an empty table.
        /// </summary>
        public bool ContainsG30()
        {
            DataRowCollection rows = DbUtil.GetRows( "SELECT RTUID, GroupID, RTUAddress, RTUType, Name, SysID, Description FROM RTU ORDER BY RTUID", OleDbConnection );
            for ( int i = 0; i != rows.Count; ++i )
            {
                RtuTypes rtuType = RtuTypes.Unknown;
                DataRow row = rows[i];
                object rtuTypeVal = row[ "RTUType" ];
                // Unboxing to the enum needs a boxed int. A null or differently typed RTUType
                // leaves the value at Unknown and the row is skipped instead of throwing.
                if ( rtuTypeVal is int )
                {
                    rtuType = (RtuTypes)rtuTypeVal;
                }
                if (rtuType == RtuTypes.G30)
                {
                    return true;
                }
            }
            return false;
        }

        public AppVersion GetSavedByVersion()
        {
            DataRowCollection rows = DbUtil.GetRows( "SELECT Val FROM ProjectParam WHERE Name = 'Version'", OleDbConnection );
            // Exactly one Version row is required; zero rows or duplicate rows both throw
            // RaMigrationException.
            if ( rows.Count != 1 )
            {
                throw new RaMigrationException( "Project version information found in the database." );
            }
            return new AppVersion( (string)rows[ 0 ][ "Val" ] );
        }

        public SchemaVersion GetSchemaVersion()
        {            
            var schemaVersion = GetParameter("ProjectParam", "SchemaVersion", 0);
            // A missing or empty value is treated as 0.0.0. The row is inserted first because
            // SetSchemaVersion only updates an existing row, and that update rewrites the value in
            // three-part form. A stored value such as '2.1.1' is parsed through System.Version.
            if (string.IsNullOrEmpty(schemaVersion))
            {
                var fromVersion = new SchemaVersion(0, 0, 0); // Earlier versions did not add the schema version. Assume version "0.0.0"
                AddSchemaVersion("ProjectParam", "SchemaVersion", fromVersion.ToString());
                SetSchemaVersion(fromVersion);
                return fromVersion;
            }
            return new SchemaVersion( new Version( schemaVersion ) );
        }
        
        /// <summary>
        /// Chains Slot.BPID through a BPID-to-RTUID map. For example, slot 12 on backplane 4, where
        /// backplane 4 belongs to RTU 2, maps 12 to 2. A BPID that is absent from BP throws
        /// KeyNotFoundException, and a repeated SlotID throws from Dictionary.Add.
        /// </summary>
        public System.Collections.Generic.Dictionary< int, int > GetSlotIdToRTULookup()
        {
            var bpIdToRtuIdLookup = MapFields<int>( "BPID", "RTUID", "BP" );
            var slotIdToRtuId = new System.Collections.Generic.Dictionary<int, int>();
            
            DataRowCollection rows = GetRows( "SELECT [SlotID], [BPID] FROM [Slot]" );
            foreach ( DataRow row in rows )
            {
                int bpId = (int)row[ "BPID" ];
                slotIdToRtuId.Add( (int)row[ "SlotID" ], bpIdToRtuIdLookup[ bpId ] );
            }
            return slotIdToRtuId;
        }
        
        public DataRow GetSlotRow( int slotId )
        {
            string sql = string.Format( "SELECT SlotID, BPID, SlotNumber FROM Slot WHERE SlotID = {0}", slotId );
            DataRowCollection rows = DbUtil.GetRows( sql, OleDbConnection );
            return rows[ 0 ];
        }

        /// <summary>
        /// The argument is matched against Component.ComponentID. SlotNumber is stored zero-based,
        /// so a stored 0 returns 1. An unknown id throws on rows[0].
        /// </summary>
        public int GetSlotNumberOneBased( int processorIdOrComponentId )
        {
            DataRowCollection rows = GetRows( @"
select Slot.SlotNumber
  from Component inner join Slot
    on Component.SlotID = Slot.SlotID
where Component.ComponentID = " + processorIdOrComponentId );
            DataRow row = rows[ 0 ];
            int slotNumber = (int)row[ "SlotNumber" ];
            return slotNumber + 1;
        }
        
        /// <summary>
        /// Column and table names are bracketed but not escaped. Keys are unboxed as int and values
        /// as T, so T must match the column's runtime type exactly (int for an Access Long column).
        /// DBNull values or duplicate keys throw.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, T> MapFields< T >( string keyField, string valueField, string tableName )
        {
            var map = new System.Collections.Generic.Dictionary<int, T>();
            DataRowCollection rows = GetRows( string.Format( "SELECT [{0}], [{1}] FROM [{2}]", keyField, valueField, tableName ) );
            foreach ( DataRow row in rows )
            {
                map.Add( (int)row[ keyField ], (T)row[ valueField ] );
            }
            return map;
        }
        
        /// <summary>
        /// DbUtil.UpdateTable receives two file paths here, not this open connection.
        /// </summary>
        public void MergeFrom( string defaultDbPath, string tableName, string keyName )
        {
            DbUtil.UpdateTable( defaultDbPath, _dbPath, tableName, keyName );
        }

        public void Open()
        {
            OleDbConnection.Open();
        }
        
        public void ResizeCharColumn( string tableName, string columnName, int newWidth )
        {
            DbUtil.ResizeCharColumn( OleDbConnection, tableName, columnName, newWidth );
        }
        
        /// <summary>
        /// UPDATE only. When no row matches the (ID, Name) pair, nothing is written.
        /// </summary>
        public void SetParameter( string tableName, string paramName, string value, int id = 0 )
        {
            // In this format {1} is the id, {2} the name and {3} the value, matching the argument
            // order of the Format call.
            string format0 = "UPDATE [{0}] SET Val = '{3}' WHERE ID = {1} AND Name = '{2}'";
            string sql = string.Format( format0, tableName, id, EscapeSqlText( paramName ), EscapeSqlText( value ) );
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        /// <summary>
        /// Deletes every row with this ID and Name, so duplicates are removed together.
        /// </summary>
        public void DeleteParameter( string tableName, string paramName, int id = 0 )
        {
            string sql = string.Format("DELETE FROM [{0}] WHERE ID = {1} AND Name = '{2}'", tableName, id, EscapeSqlText( paramName ));
            DbUtil.DoCommand(sql, OleDbConnection);
        }
        
        public void AddParameter( string tableName, string paramName, string value, int id = 0 )
        {
            // In this format {3} is the id, so ID is written as a quoted literal. {1} and {2} are
            // the escaped name and value.
            string format0 = "INSERT INTO [{0}] (ID, Name, Val) VALUES ('{3}', '{1}', '{2}')";
            string sql = string.Format( format0, tableName, EscapeSqlText( paramName ), EscapeSqlText( value ), id);
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        public void SetSavedByVersion( AppVersion version )
        {
            // The stored text is whatever AppVersion.ToString produces. The Version row must
            // already exist, since this is an UPDATE.
            string sql = string.Format( "UPDATE ProjectParam SET Val = '{0}' WHERE Name = 'Version'", version );
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        public void SetSchemaVersion( SchemaVersion version )
        {
            // ToString(3) stores exactly three components, e.g. 2.1.1, the form GetSchemaVersion
            // parses back.
            string sql = string.Format( "UPDATE ProjectParam SET Val = '{0}' WHERE Name = 'SchemaVersion'", version.ToString (3) );
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        public void UpdateModuleISaGRAFFolder( int componentId, string newName )
        {
            UpdateParameter( "ComponentParam", "isagraffoldername", componentId, newName );
        }
        
        /// <summary>
        /// Same UPDATE as SetParameter, except that Save then closes and reopens the connection.
        /// The write is therefore committed to the file before the method returns, and the
        /// connection is open again.
        /// </summary>
        public void UpdateParameter( string tableName, string paramName, int id, string newValue )
        {
            string format0 = "UPDATE {0} SET Val = '{1}' WHERE ID = {2} AND Name = '{3}'";
            string sql = string.Format( format0, tableName, EscapeSqlText( newValue ), id, EscapeSqlText( paramName ) );
            DbUtil.DoCommand( sql, OleDbConnection );
            Save();
        }
        
        public void UpdateRtuISaGRAFFolder( int rtuId, string folder )
        {
            UpdateParameter( "RTUParam", "isagrafname", rtuId, folder );
        }
        
        /// <summary>
        /// Row 0 is read unconditionally, so an unknown user name throws. GetRole and GetPermission
        /// behave the same way for their lookups.
        /// </summary>
        public DataRow GetUser( string userName )
        {
            string format0 = "SELECT [UserID], [UtcWhenAdded], [UserName], [Password] FROM [User] WHERE [UserName] = '{0}'";
            string sql = string.Format( format0, EscapeSqlText( userName ) );
            DataRowCollection rows = DbUtil.GetRows( sql, OleDbConnection );
            return rows[ 0 ];
        }
        
        public DataRow GetRole( string name )
        {
            string format0 = "SELECT [RoleID], [Name], [Permanent], [Description] FROM [Role] WHERE [Name] = '{0}'";
            string sql = string.Format( format0, EscapeSqlText( name ) );
            DataRowCollection rows = DbUtil.GetRows( sql, OleDbConnection );
            return rows[ 0 ];
        }
        
        public DataRow GetPermission( string pid )
        {
            string format0 = "SELECT [PermissionID], [Name], [PID] FROM [Permission] WHERE [PID] = '{0}'";
            string sql = string.Format( format0, EscapeSqlText( pid ) );
            DataRowCollection rows = DbUtil.GetRows( sql, OleDbConnection );
            return rows[ 0 ];
        }
        
        /// <summary>
        /// The IDs and the permanent flag (1 or 0) are written as quoted literals.
        /// </summary>
        public void AddUserRoleRelationship( int userId, int roleId, bool permanent )
        {
            string format0 = "INSERT INTO [UserRoleRelationship] ([UserID], [RoleID], [Permanent]) VALUES ('{0}', '{1}', '{2}')";
            string sql = string.Format( format0, userId, roleId, permanent ? 1 : 0 );
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        public void AddRolePermissionRelationship( int roleId, int permissionId, bool permanent )
        {
            string format0 = "INSERT INTO [RolePermissionRelationship] ([RoleID], [PermissionID], [Permanent]) VALUES ('{0}', '{1}', '{2}')";
            string sql = string.Format( format0, roleId, permissionId, permanent ? 1 : 0 );
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        public void AddRole( string name, string description, bool permanent )
        {
            string format0 = "INSERT INTO [Role] ([Name], [Description], [Permanent]) VALUES ('{0}', '{1}', '{2}')";
            string sql = string.Format( format0, EscapeSqlText( name ), EscapeSqlText( description ), permanent ? 1 : 0 );
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        public void AddPermission( string name, string pid )
        {
            string format0 = "INSERT INTO [Permission] ([Name], [PID]) VALUES ('{0}', '{1}')";
            string sql = string.Format( format0, EscapeSqlText( name ), EscapeSqlText( pid ) );
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        /// <summary>
        /// Inserts an ID 0 row without escaping. Within this class it is called only from
        /// GetSchemaVersion, just before SetSchemaVersion updates that row.
        /// </summary>
        void AddSchemaVersion( string tableName, string paramName, string value )
        {
            string sql = string.Format( "INSERT INTO {0} (ID, Name, Val) VALUES (0, '{1}', '{2}')", tableName, paramName, value);
            DbUtil.DoCommand( sql, OleDbConnection );
        }
        
        /// <summary>
        /// Closing and reopening is how UpdateParameter gets its change written to the database.
        /// The connection must be open when this is called, and it is left open.
        /// </summary>
        void Save()
        {
            OleDbConnection.Close();
            OleDbConnection.Open();
        }

        /// <summary>
        /// Doubles each single quote so the text fits inside '...' literals; for example it's
        /// becomes it''s. A null input returns null, which string.Format renders as an empty
        /// string.
        /// </summary>
        static string EscapeSqlText( string text )
        {
            return text == null ? null : text.Replace( "'", "''" );
        }
    }
}
