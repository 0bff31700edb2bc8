/*
 * Updates the PortClass table of a project to schema 3.1.0 by handing DbUtil.UpdateTable a
 * reference database path, the project connection and PortType.
 */
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator030100PortClassSchema : IDatabaseMigrator
	{
		readonly string _defaultProjectPath;
		readonly ILogger _logger;

		public Migrator030100PortClassSchema(string defaultProjectPath, string projectDbFileName, ILogger logger)
		{
			// The parts are joined with a single backslash, so 'C:\Defaults' and 'Project.mdb'
			// give 'C:\Defaults\Project.mdb'.
			_defaultProjectPath = defaultProjectPath + "\\" + projectDbFileName;
			_logger = logger.GetChild("020100");
		}

		#region IDatabaseMigrator Members

		public string Description
		{
			get { return string.Format("Update schema to {0}.", ToVersion); }
		}

		public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
		{
			DbUtil.UpdateTable(_defaultProjectPath, conn.OleDbConnection, "PortClass", "PortType");
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(3, 1, 0); }
		}

		#endregion
	}
}
