using System.IO;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// A file-level restore point. Discard removes only the backup copy and leaves the original
    /// untouched.
    /// </summary>
    public class FileRestorePoint : IRestorePointItem
    {
        private readonly BackupService _backupService;
        private readonly FileInfo _originalFile;
        private readonly FileInfo _backupFile;

        public FileRestorePoint(BackupService backupService, FileInfo originalFile, FileInfo backupFile)
        {
            _backupService = backupService;
            _originalFile = originalFile;
            _backupFile = backupFile;
        }

        public bool Restore()
        {
            return _backupService.Restore(_backupFile, _originalFile);
        }

        public void Discard()
        {
            if (_backupFile.Exists)
            {
                _backupFile.Delete();
            }
        }
    }
}
