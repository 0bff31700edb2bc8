using System;
using System.IO;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// A no-op backup service. Backups always report success, while manifest, folder and restore
    /// lookups throw NotSupportedException.
    /// </summary>
    public class NullBackupService : IBackupService
    {
        public IFileRestorePoint Backup(BackupRequest request)
        {
            return new NullRestorePoint();
        }

        public IFileRestorePoint Backup(BackupRequest request, string description)
        {
            return new NullRestorePoint();
        }

        public void ClearAllBackupsForTesting()
        {
        }

        public IListOfItemsDocument<BackupPoint> GetManifest(string category)
        {
            throw new NotSupportedException();
        }

        public bool Restore(DirectoryInfo destination, string category, string id)
        {
            throw new NotSupportedException();
        }

        public void AddListener(string category, IChangeListener<IBackupService> listener)
        {
        }

        public void Update(string projectsFullUser, string id, string description)
        {
        }

        public DirectoryInfo GetFolder(string category, string id)
        {
            throw new NotSupportedException();
        }
    }

    public class NullRestorePoint : IFileRestorePoint
    {
        public bool Restore()
        {
            // Always reports success, even though nothing was backed up.
            return true;
        }
        public void Discard()
        {
        }

        /// <summary>
        /// Never assigned, so always null.
        /// </summary>
        public DirectoryInfo BackupFolder { get; private set; }

        public string Category
        {
            get { return ""; }
        }

        public DateTime TimeStamp
        {
            get { return DateTime.MinValue; }
        }

        public bool Exists { get { return false; }}

        public void Dispose()
        {
        }
    }
}
