/*
 * For each ISaGRAF module that the base class processes, appends an entry to the module project's
 * history. The entry records the version that last saved the RTU project, the target schema and
 * this assembly's product version. ModuleRequiresMigration returns true, so no module is skipped,
 * and ToVersion reports the schema version passed to the constructor.
 */
using System.Data.OleDb;
using System.Diagnostics;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Migration.Repositories;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    public class RecordAnyMigrationInIsaGrafProjectHistoryTables : MigrateIsaGrafModulesBase, IDatabaseMigrator
    {
        readonly SchemaVersion _schemaVersion;

        public RecordAnyMigrationInIsaGrafProjectHistoryTables( string projectPath, ILogger logger, SchemaVersion schemaVersion ) : base ( projectPath, logger.GetChild( "AnyMigration" ) )
        {
            _schemaVersion = schemaVersion;
        }

        protected override bool ModuleRequiresMigration( string moduleIsaGrafFolderName, MigratingProjectConnection conn )
        {
            return true;
        }

        protected override bool MigrateModule( string rtuName, string rtuIsaGrafName, string moduleIsaGrafFolderName, int moduleSlotId, MigratingProjectConnection conn )
        {
            // The base implementation runs first. Its return value is discarded, and this override
            // reports success regardless.
            base.MigrateModule( rtuName, rtuIsaGrafName, moduleIsaGrafFolderName, moduleSlotId, conn );

            // Version History
            string projectConnectionString = GetModuleProjectConnectionString( rtuIsaGrafName, moduleIsaGrafFolderName );
            // Opens a separate session on the module's own project database, which is disposed
            // once the entry is written.
            using ( var moduleSession = new DatabaseSession( new OleDbConnection( projectConnectionString ), Logger ) )
            {
                var repo = new IsagrafModuleMigrationRepository( moduleSession );
                var assemblyInfo = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location);
                // GetSavedByVersion re-reads the project database's Version row, so that row must
                // exist here or RaMigrationException is thrown.
                repo.History.Add( "Migrated {0} project to schema {1} using {2}.", conn.GetSavedByVersion(), ToVersion, assemblyInfo.ProductVersion );
            }
            return true;
        }

        public string Description
        {
            get
            {
                return "RTU project migration marker.";
            }
        }

        public SchemaVersion ToVersion
        {
            get
            {
                return _schemaVersion;
            }
        }
    }
}
