namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// Wraps the paths in Delimon's long-path types, so restoring and deleting work beyond the
    /// normal path length limit.
    /// </summary>
    public class DirectoryRestorePoint : IRestorePointItem
    {
        private readonly BackupService _backupService;
        private readonly Delimon.Win32.IO.DirectoryInfo _originalDirectory;
        private readonly Delimon.Win32.IO.DirectoryInfo _backupDirectory;

        public DirectoryRestorePoint(BackupService backupService, System.IO.DirectoryInfo originalDirectory, System.IO.DirectoryInfo backupDirectory)
        {
            _backupService = backupService;
            _originalDirectory = new Delimon.Win32.IO.DirectoryInfo(originalDirectory.FullName);
            _backupDirectory = new Delimon.Win32.IO.DirectoryInfo(backupDirectory.FullName);
        }

        public bool Restore()
        {
            return _backupService.Restore(_backupDirectory, _originalDirectory);
        }

        public void Discard()
        {
            // Deletes the backup folder's parent, not only the folder itself, so the whole backup
            // point goes.
            _backupService.DeleteRuthlessly(_backupDirectory.Parent);
        }
    }
}
