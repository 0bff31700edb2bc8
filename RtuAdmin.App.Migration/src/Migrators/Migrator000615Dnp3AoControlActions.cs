/*
 * Sets the ControlActions field of each DNP3 AO symbol's parameter list to 0 in every module,
 * leaving other symbol types as they were.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator000615Dnp3AoControlActions : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
    {
        private const int ControlActionsFieldIndex = 4;

        public Migrator000615Dnp3AoControlActions(string projectPath, IReport report, ILogger logger) 
            : base(projectPath, report, logger.GetChild("000615")) { }

        public string Description { get { return "Clear <ControlActions> field in DNP3 AO symbols."; } }

        public SchemaVersion ToVersion { get { return new SchemaVersion(0, 6, 15); } }

        internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, RtuAdmin.Dictionary.DataType dataType, string type, RtuAdmin.App.IsaGrafCs.DataDirection direction, int processorSlotId, MigratingProjectConnection projectDatabaseConnection, System.Data.OleDb.OleDbConnection isagrafDatabaseConnection)
        {
            // The values array is changed in place before being joined. An AO list needs at least
            // five fields, or this index throws IndexOutOfRangeException, and the type match is
            // case-sensitive. Rerunning produces the same string.
            if (type == "AO") values[ControlActionsFieldIndex] = "0";
            return string.Join(",", values);
        }

        protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
        {
            return true;
        }
    }
}
