/*
 * Moves exclusive close/latch/pulse options out of the trip and close parameter fields of DNP3
 * symbols, delegating the rewrite of each comma-split parameter list to
 * Dnp3BoTripCloseExclusiveToLatchPulseParametersMigrator. Module selection matches the 0.6.0
 * trip/close mapping: projects saved before 3.10.1, or modules that IsUnmigrated031001 reports.
 */
using System;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// This migration is required to fix the excusive close/latch/pulse options that were formerly stored in the &lt;TripParameters&gt;
    /// and &lt;CloseParameters&gt; fields which are now in deprecated locations.
    /// </summary>
    public class Migrator000602Dnp3TripCloseExclusiveToLatchPulseParametersParameters : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
    {
        public Migrator000602Dnp3TripCloseExclusiveToLatchPulseParametersParameters(string projectPath, IReport report, ILogger logger)
            : base(projectPath, report, logger.GetChild("000602")) { }

        public string Description { get { return "DNP3 BO trip/close clean-up."; } }

        public SchemaVersion ToVersion { get { return new SchemaVersion(0, 6, 2); } }
       
        internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, RtuAdmin.Dictionary.DataType dataType, string type, RtuAdmin.App.IsaGrafCs.DataDirection direction, int processorSlotId, MigratingProjectConnection projectDatabaseConnection, System.Data.OleDb.OleDbConnection isagrafDatabaseConnection)
        {
            var oldValue = string.Join(",", values); // For logging.
            // Unlike the 0.6.0 mapper, this migrator takes the values in its constructor and
            // receives only the symbol type in Migrate.
            var migrator = new Dnp3BoTripCloseExclusiveToLatchPulseParametersMigrator(values);
            var result = migrator.Migrate(type);
            // The comparison is exact and culture-independent; an unchanged string is returned
            // with no log entry, and changes are logged at Trace rather than Debug.
            if (!oldValue.Equals(result, StringComparison.InvariantCulture))
            {
                Logger.Trace("Migrated {0} DNP3 parameters from '{1}' to '{2}'.", name, oldValue, result);
            }

            return result;
        }

        protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
        {
            var savedByVersion = conn.GetSavedByVersion();
            return savedByVersion < new AppVersion(3, 10, 1) || IsUnmigrated031001(moduleIsaGrafFolderName, savedByVersion);
        }
    }
}
