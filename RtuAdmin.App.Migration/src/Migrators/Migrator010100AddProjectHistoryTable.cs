/*
 * Adds a ProjectHistory table to each module's IsaGraf program database and seeds it with two
 * entries. The first records the project's saved-by version, the target schema and this assembly's
 * product version; the second is the project title, read from the module's Project table. A module
 * whose database already has ProjectHistory returns false and gets no entries, so rerunning does
 * not duplicate them.
 */
using System.Diagnostics;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Migration.Repositories;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Add project history table in IsaGraf program databases.
    /// </summary>
    public class Migrator010100AddProjectHistoryTable : MigrateIsaGrafModulesBase, IDatabaseMigrator
    {
        public Migrator010100AddProjectHistoryTable(string projectPath, ILogger logger) 
            : base(projectPath, logger.GetChild("010100")) { }
        
        public string Description { get { return "Add ProjectHistory table."; } }

        public SchemaVersion ToVersion { get { return new SchemaVersion(1, 1, 0); } }

        protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
        {
            return true;
        }

        protected override bool MigrateModule(string rtuName, string rtuIsaGrafName, string moduleIsaGrafFolderName, int moduleSlotId, MigratingProjectConnection conn)
        {
            base.MigrateModule(rtuName, rtuIsaGrafName, moduleIsaGrafFolderName, moduleSlotId, conn);

            var connectionString = GetModuleProjectConnectionString(rtuIsaGrafName, moduleIsaGrafFolderName);
            // The session is disposed when the block ends, including on the early return when the
            // table already exists.
            using (var session = new DatabaseSession(new System.Data.OleDb.OleDbConnection(connectionString), Logger))
            {
                if (session.TableExists("ProjectHistory")) return false;

                IsagrafModuleMigrationRepository repository = new IsagrafModuleMigrationRepository(session);
                var moduleRepository = repository.AddProjectHistoryTable();

                var thisAssemblyInfo = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location);
                moduleRepository.Add("Table added during migration of a {0} project to schema {1} using {2}.", conn.GetSavedByVersion(), ToVersion, thisAssemblyInfo.ProductVersion);
                // Takes SingleTextLine from the first Project row, so the module database needs at
                // least one Project row; with none, the [0] index throws.
                var projectTitle = (string) session.GetRows("select * from Project")[0]["SingleTextLine"];
                moduleRepository.Add(projectTitle);
            }

            return true;
        }
    }
}
