/*
 * Rewrites the DNP3 binary output trip/close fields in each symbol's parameter string by handing
 * the split values to Dnp3BoTripCloseMappingMigrator. It does this only for modules of projects
 * saved before 3.10.1, or modules that IsUnmigrated031001 reports as unmigrated.
 */
using System;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Remaps the DNP3 BO trip/close parameters of the DNP3 symbols in all RTU modules.
    /// </summary>
    public class Migrator000600Dnp3BoTripCloseMapping : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
    {
        public Migrator000600Dnp3BoTripCloseMapping(string projectPath, IReport report, ILogger logger)
            : base(projectPath, report, logger.GetChild("000600")) { }

        public string Description { get { return "Add DNP3 BO trip/close mapping."; } }

        public SchemaVersion ToVersion { get { return new SchemaVersion(0, 6, 0); } }

        internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, RtuAdmin.Dictionary.DataType dataType, string type, RtuAdmin.App.IsaGrafCs.DataDirection direction, int processorSlotId, MigratingProjectConnection projectDatabaseConnection, System.Data.OleDb.OleDbConnection isagrafDatabaseConnection)
        {
            // Joined before the mapper runs, so the log compares the original string with the
            // result; a Debug entry is written only when the two differ.
            var oldValue = string.Join(",", values); // For logging.
            var mapper = new Dnp3BoTripCloseMappingMigrator();
            var result = mapper.Migrate(values, type);
            if (!oldValue.Equals(result, StringComparison.InvariantCulture))
            {
                Logger.Debug("Migrated {0} DNP3 parameters from '{1}' to '{2}'.", name, oldValue, result);
            }

            return result;
        }

        protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
        {
            var savedByVersion = conn.GetSavedByVersion();
            // A project saved by 3.10.1 or later still migrates a module when IsUnmigrated031001
            // reports that its folder has not been migrated yet.
            return savedByVersion < new AppVersion(3, 10, 1) || IsUnmigrated031001(moduleIsaGrafFolderName, savedByVersion);
        }
    }
}
