using System.IO;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// Makes, lists and restores backups of project folders and files, by category.
    /// </summary>
    public interface IBackupService
    {
        IFileRestorePoint Backup(BackupRequest request);

        void ClearAllBackupsForTesting();

        IListOfItemsDocument<BackupPoint> GetManifest(string category);

        bool Restore(DirectoryInfo destination, string category, string id);

        void AddListener(string category, IChangeListener<IBackupService> listener);

        void Update(string category, string id, string description);

        DirectoryInfo GetFolder(string category, string id);
    }
}
