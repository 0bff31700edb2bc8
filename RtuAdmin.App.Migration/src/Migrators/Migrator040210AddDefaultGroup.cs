/*
 * Ensures the RTUGroup table holds at least one row by inserting a group named 'None' when the
 * table is empty.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator040210AddDefaultGroup : IDatabaseMigrator
	{
		private readonly ILogger _logger;

		public Migrator040210AddDefaultGroup(ILogger logger)
		{
			_logger = logger.GetChild("040210");
		}

		public string Description
		{
			get { return "Add default RTU Group entry."; }
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(4, 2, 10); }
		}

		public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
		{
			var rows = DbUtil.GetRows("SELECT * FROM [RTUGroup]", conn.OleDbConnection);
			// Any existing row, even one not named 'None', means nothing is inserted, so rerunning
			// adds no duplicate.
			if (rows.Count == 0)
			{
				conn.ExecuteSql("insert into [RTUGroup] (Name) values ('None')");
			}
		}
	}
}
