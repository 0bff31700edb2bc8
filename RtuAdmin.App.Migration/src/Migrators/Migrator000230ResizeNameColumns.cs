/*
 * Brings projects saved by an application older than 3.10.1 up to the default project's layout. It
 * appends two integer category columns, widens the Name column of each parameter table to 40
 * characters, and merges ComponentClass, ProtocolClass and PortClass rows from the default project
 * database, matched on their type columns. Projects with no saved-by version, or saved by 3.10.1
 * or later, are left as they are.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator000230ResizeNameColumns : IDatabaseMigrator
    {
        private readonly string _defaultDbPath;

        public Migrator000230ResizeNameColumns(string defaultProjectPath, string projectDbFileName)
        {
            // Path of the default project database, joined with a Windows backslash separator and
            // used as the source for every MergeFrom call.
            _defaultDbPath = defaultProjectPath + "\\" + projectDbFileName;
        }

        public string Description { get { return "Resize parameter name columns."; } }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            var savedByVersion = conn.GetSavedByVersion();
            var resizeNecessaryVersion = new AppVersion(3, 10, 1);
            if (savedByVersion == null || !(savedByVersion < resizeNecessaryVersion)) return;

            // These columns are appended before the class tables are merged, so they are already
            // present in the project tables when MergeFrom copies in rows from the default
            // database.
            conn.AppendIntegerColumn("PortClass", "Category");
            conn.AppendIntegerColumn("ProtocolClass", "Categories");

            //Name columns are resized in the default project file. Resize them in the project.
            conn.ResizeCharColumn("BPParam", "Name", 40);
            conn.ResizeCharColumn("BPParam", "Name", 40);
            conn.ResizeCharColumn("ComponentParam", "Name", 40);
            conn.ResizeCharColumn("LinkParam", "Name", 40);
            conn.ResizeCharColumn("PortParam", "Name", 40);
            conn.ResizeCharColumn("ProjectParam", "Name", 40);
            conn.ResizeCharColumn("ProtocolParam", "Name", 40);
            conn.ResizeCharColumn("RTUGroupParam", "Name", 40);
            conn.ResizeCharColumn("RTUParam", "Name", 40);

            conn.MergeFrom(_defaultDbPath, "ComponentClass", "ComponentType");
            conn.MergeFrom(_defaultDbPath, "ProtocolClass", "ProtocolType");
            conn.MergeFrom(_defaultDbPath, "PortClass", "PortType");
        }

        public SchemaVersion ToVersion { get { return new SchemaVersion(0, 2, 30); } }
    }
}
