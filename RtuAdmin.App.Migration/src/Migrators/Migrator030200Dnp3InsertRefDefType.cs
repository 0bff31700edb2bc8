/*
 * For AI points only, fixes the data type in parameter field 7 from the column's DataType and
 * resets field 8 to '0'. Other point types come back re-joined but unchanged. Every module is
 * migrated, with no version check.
 */
using System;
using System.Data.OleDb;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator030200Dnp3InsertRefDefType : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
	{
		public Migrator030200Dnp3InsertRefDefType(string projectPath, IReport report, ILogger logger)
			: base(projectPath, report, logger.GetChild("030200"))
		{
		}

		#region IDatabaseMigrator Members

		public string Description
		{
			get { return "Insert DNP3 data type."; }
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(3, 2, 0); }
		}

		#endregion

		internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, DataType dataType, string type, DataDirection direction, int processorSlotId,
									   MigratingProjectConnection projectDatabaseConnection,
									   OleDbConnection isagrafDatabaseConnection)
		{
			// Joined before migrating so the log below can compare the before and after strings.
			string originalParams = string.Join(",", values);
			var migrator = new Dnp3InsertRefDefTypeMigrator(values);
			string migratedParams = migrator.Migrate(dataType, type);

			if(!originalParams.Equals(migratedParams, StringComparison.InvariantCulture))
			{
				Logger.Trace("Migrated {0} DNP3 parameters from '{1}' to '{2}'.", name, originalParams, migratedParams);
			}

			return migratedParams;
		}

		protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
		{
			return true;
		}

		private class Dnp3InsertRefDefTypeMigrator : Dnp3InsertRefDefTypeMigratorBase
		{
			public Dnp3InsertRefDefTypeMigrator(string[] values) : base(values)
			{
			}

			public string Migrate(DataType refDefType, string pointType)
			{
				if (pointType == "AI")
				{
					FixDataType(7, refDefType);
					// Field 8 is reset only when present, so a string with eight or fewer fields
					// gets only field 7 fixed.
					if (_values.Length > 8)
					{
						_values[8] = "0";
					}
				}

				return RebuildParamString();
			}
		}
	}
}
