/*
 * Rewrites a DNP3 parameter string for one point, passing the reference data type to a helper at a
 * position chosen by the point type, and returns the rebuilt string. The abstract migrator
 * supplies its description and target schema version through the constructor, and the base class
 * decides which parameter strings reach MigrateParametersString.
 */
using System;
using System.Data.OleDb;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using Zalnemex.Utilities.Logging;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Migration.Migrators
{
    public abstract class MigratorDnp3InsertRefDefType : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
    {
        /// <summary>
        /// Only description and target version are kept here; path, report and logger go to the
        /// base class.
        /// </summary>
        protected MigratorDnp3InsertRefDefType(string projectPath, IReport report, string description, SchemaVersion schemaVersion, ILogger logger) : base (projectPath, report, logger)
        {
            Description = description;
            ToVersion = schemaVersion;
        }

        public string Description { get; private set; }
        public SchemaVersion ToVersion { get; private set; }

        /// <summary>
        /// The values are joined with commas only so the result can be compared with the original,
        /// and a trace line is written only when the text changed. The migrated string is returned
        /// either way.
        /// </summary>
        internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, DataType dataType, string type,
            DataDirection direction, int processorSlotId, MigratingProjectConnection projectDatabaseConnection, OleDbConnection isagrafDatabaseConnection)
        {
            var orig = string.Join(",", values);
            var migrator = new Dnp3InsertRefDefTypeMigrator(values);
            var migratedVal = migrator.Migrate(dataType, type);
            if (!orig.Equals(migratedVal, StringComparison.InvariantCulture))
            {
                Logger.Trace("Migrated {0} DNP3 parameters from '{1}' to '{2}'.", name, orig, migratedVal);
            }
            return migratedVal;
        }
        /// <summary>
        /// Always true, so no module is skipped by this check.
        /// </summary>
        protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
        {
            return true;
        }

        private class Dnp3InsertRefDefTypeMigrator : Dnp3InsertRefDefTypeMigratorBase
        {
            public Dnp3InsertRefDefTypeMigrator(string[] values) : base(values)
            {
            }

            /// <summary>
            /// Each known point type selects the position handed to FixDataType: BI uses 4, AO and
            /// BO use 5, and CO, BC, FC and AI use 7. Any other point type skips FixDataType and
            /// goes straight to RebuildParamString.
            /// </summary>
            public string Migrate(DataType refDefType, string pointType)
            {
                switch (pointType)
                {
                    case "BI":
                        FixDataType(4, refDefType);
                        break;
                    case "AO":
                        FixDataType(5, refDefType);
                        break;
                    case "BO":
                        FixDataType(5, refDefType);
                        break;
                    case "CO":
                    case "BC":
                    case "FC":
                        FixDataType(7, refDefType);
                        break;
                    case "AI":
                        FixDataType(7, refDefType);
                        break;
                }
                return RebuildParamString();
            }
        }
    }
}
