/*
 * Groups the directory and file items captured in one backup folder and acts on them as a single
 * restore point. Restore restores the items in order, stops with false at the first failure, and
 * on full success discards the point, so it can be used once. Discard discards every item, marks
 * the point as gone and tells the owning BackupService to drop it from its list and manifest; a
 * point that no longer exists reports Restore as true without doing anything.
 */
using Zalnemex.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RtuAdmin.App.Utilities.Backups
{
    public class RestorePointCollection : IFileRestorePoint, IRestorePointItem, IDisposable
    {
        readonly BackupService _backupService;

        public DirectoryInfo BackupFolder { get; private set; }
        public string Category { get; private set; }
        readonly List<IRestorePointItem> _restorePoints = new List<IRestorePointItem>();

        public RestorePointCollection(BackupService backupService, DirectoryInfo backupFolder, DateTime timeStamp, string category)
        {
            BackupFolder = backupFolder;
            _backupService = backupService;
            TimeStamp = timeStamp;
            Category = category;
            // Exists starts true; only Discard sets it to false.
            Exists = true;
        }

        public bool Exists { get; private set; }

        public DateTime TimeStamp { get; private set; }

        internal void Add(DirectoryInfo sourceDirectory, DirectoryInfo backupDirectory)
        {
            _restorePoints.Add(new DirectoryRestorePoint(_backupService, sourceDirectory, backupDirectory));
        }

        internal void Add(FileInfo sourceFile, FileInfo backupFile)
        {
            _restorePoints.Add(new FileRestorePoint(_backupService, sourceFile, backupFile));
        }

        public void Discard()
        {
            // Copy and clear first, so the items are discarded from a snapshot and the collection
            // holds none afterwards.
            var items = _restorePoints.ToArray();
            _restorePoints.Clear();
            foreach (var item in items)
                item.Discard();

            Exists = false;
            _backupService.OnDiscarded(this);
        }

        public bool Restore()
        {
            if (Exists)
            {
                foreach (var item in _restorePoints)
                {
                    if (!item.Restore())
                        return false;
                }
                // After every item has been restored, the point is discarded, which also removes
                // its manifest record.
                Discard();
            }
            return true;
        }

        void IDisposable.Dispose()
        {
        }
    }
}
