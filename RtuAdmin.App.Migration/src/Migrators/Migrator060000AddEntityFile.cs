/*
 * Schema step to 6.0.0 that makes sure an empty entities file exists in the project folder. The
 * file is named "Entities.1." followed by the extension from ApplicationFolders. An existing file
 * is left as it is, so running the step again changes nothing.
 */
using System.IO;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator060000AddEntityFile : IDatabaseMigrator
    {
        private readonly string _projectPath;
        private readonly IReport _report;
        private readonly ILogger _logger;

        public Migrator060000AddEntityFile(string projectPath, IReport report, ILogger logger)
        {
            _projectPath = projectPath;
            _report = report;
            _logger = logger.GetChild("060000");
        }

        public string Description
        {
            get { return "Adding entity file."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            var appFolders = new ApplicationFolders();
            var entitiesFilePath = Path.Combine(_projectPath, string.Format("Entities.1.{0}", appFolders.EntitiesFileExtension));
            if (!File.Exists(entitiesFilePath))
            {
                // The using block disposes the stream at once, so the new empty file is not left
                // open.
                using (File.Create(entitiesFilePath))
                {
                }
            }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(6, 0, 0); }
        }
    }
}
