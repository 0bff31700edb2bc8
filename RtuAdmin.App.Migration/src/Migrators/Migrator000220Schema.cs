/*
 * Brings a project database to schema 0.2.20. It appends integer columns to PortClass and
 * ProtocolClass and widens the Name column of eight parameter tables to 40 characters. It then
 * updates the ComponentClass, ProtocolClass and PortClass tables from the default project
 * database, keyed on their type columns.
 */
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator000220Schema : IDatabaseMigrator
	{
        readonly string _defaultProjectPath;
        readonly ILogger _logger;

        public Migrator000220Schema( string defaultProjectPath, string projectDbFileName, ILogger logger )
		{
            // Builds the full path of the default database file that the UpdateTable calls read
            // from.
            _defaultProjectPath = defaultProjectPath + "\\" + projectDbFileName;
            _logger = logger.GetChild( "000220" );
		}

        public string Description
        {
            get
            {
                return string.Format( "Update schema to {0}.", ToVersion );
            }
        }

		public void Migrate( SchemaVersion fromVersion, MigratingProjectConnection conn )
        {
			DbUtil.AppendIntegerColumn( conn.OleDbConnection, "PortClass", "Category" );
			DbUtil.AppendIntegerColumn( conn.OleDbConnection, "ProtocolClass", "Categories" );
			
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "BPParam", "Name", 40 );
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "ComponentParam", "Name", 40 );
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "LinkParam", "Name", 40 );
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "PortParam", "Name", 40 );
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "ProjectParam", "Name", 40 );
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "ProtocolParam", "Name", 40 );
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "RTUGroupParam", "Name", 40 );
			DbUtil.ResizeCharColumn( conn.OleDbConnection, "RTUParam", "Name", 40 );
			
			// Runs after the column changes, so the Category and Categories columns already exist
			// when these class tables are updated.
			DbUtil.UpdateTable( _defaultProjectPath, conn.OleDbConnection, "ComponentClass", "ComponentType" );
			DbUtil.UpdateTable( _defaultProjectPath, conn.OleDbConnection, "ProtocolClass", "ProtocolType" );
			DbUtil.UpdateTable( _defaultProjectPath, conn.OleDbConnection, "PortClass", "PortType" );
        }

        public SchemaVersion ToVersion
        {
            get
            {
				return new SchemaVersion( 0, 2, 20 );
            }
        }
	}
}
