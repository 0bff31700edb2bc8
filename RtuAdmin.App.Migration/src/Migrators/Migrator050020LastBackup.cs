/*
 * Schema step to 5.0.20 that adds a LastBackupDateTimePrompt project parameter with an empty
 * value.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator050020LastBackup : IDatabaseMigrator
    {
        public string Description
        {
            get { return "Adding last backed up date/time."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            // Runs unconditionally; nothing here checks whether the parameter already exists.
            conn.AddParameter("ProjectParam", "LastBackupDateTimePrompt", "", 0);
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(5, 0, 20); }
        }
    }
}
