/*
 * Creates backup restore points for a project through the injected backup service. Each backup
 * method holds the project's update scope while it builds a BackupRequest and passes it to the
 * service, and returns whatever restore point the service gives back. FullBackup backs up one
 * whole directory under the label "Full". PreSaveBackup picks specific items from the project
 * folder under the label "PreSave": every .mdb file, the manifest, the data file and the ISaGRAF
 * subfolder. Close does nothing.
 */
using System;
using System.IO;
using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities.Backups;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    /// <summary>
    /// Handles integrity of RTU configurations while editing and saving.
    /// </summary>
    public class ProjectIntegrityController : IProjectIntegrityController
    {
        private readonly IBackupService _backupService;
        private readonly ILogger _logger;
        private readonly IProject _project;

        public ProjectIntegrityController(IBackupService backupService, IProject project, ILogger logger)
        {
            _backupService = backupService;
            _project = project;
            // Log entries from this controller go to a child logger named "Integrity".
            _logger = logger.GetChild("Integrity");
        }

        public IFileRestorePoint FullBackup(DirectoryInfo projectDirectory)
        {
            using (_project.GetUpdateScope())
            {
                var backupRequest = new BackupRequest("Full");
                backupRequest.Add(projectDirectory);
                return _backupService.Backup(backupRequest);
            }
        }

        public void Close()
        {}

        public IFileRestorePoint PreSaveBackup()
        {
            _logger.Debug("Pre-save backup of '{0}'.", _project.ProjectPath);
            using (_project.GetUpdateScope())
            {
                var backupRequest = new BackupRequest("PreSave");
                var folder = new DirectoryInfo(_project.ProjectPath);
                // EnumerateFiles lists only the top level of the folder; ToArray materialises it
                // so the list is read once and searched several times below.
                var filesInProjectFolder = folder.EnumerateFiles().ToArray();
                var databaseFiles = filesInProjectFolder.Where(x => x.Name.EndsWith(".mdb", StringComparison.InvariantCultureIgnoreCase)).ToArray();
                foreach (var file in databaseFiles)
                {
                    backupRequest.Add(file);
                }

                // Single throws unless exactly one file matches by case-insensitive name. The
                // exception escapes before Backup is called, and the using block still releases
                // the update scope.
                backupRequest.Add(filesInProjectFolder.Single(x => x.Name.Equals("Project.1.manifest", StringComparison.InvariantCultureIgnoreCase)));
                backupRequest.Add(filesInProjectFolder.Single(x => x.Name.Equals("data.1.1", StringComparison.InvariantCultureIgnoreCase)));
                backupRequest.Add(new DirectoryInfo(Path.Combine(_project.ProjectPath, "ISaGRAF")));
                return _backupService.Backup(backupRequest);
            }
        }
    }
}
