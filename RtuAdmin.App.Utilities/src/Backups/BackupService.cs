/*
 * Keeps file-system backups grouped by category under the application's backup data folder, each
 * backup in its own numbered B.nnn folder with one A.n subfolder per backed-up directory. Backup
 * copies the request's content, records an in-memory restore point and a manifest entry, then
 * prunes the category and notifies that category's listeners. Restore points and manifest
 * documents are held per service instance. Folders found on disk but not tracked are adopted as
 * restore points during pruning. RestorePointCollection calls back into OnDiscarded and the
 * internal Restore overloads, which keep the in-memory list and the manifest in step.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.Revision;

#endregion

namespace RtuAdmin.App.Utilities.Backups
{
    public class BackupService : IBackupService
    {
        /// <summary>
        /// Pruning of a category starts only once it holds more than this many restore points; at
        /// or below it nothing is deleted, whatever the age of the points or the value of
        /// _maxBackups.
        /// </summary>
        const int PersistentBackupsLimit = 20;
        /// <summary>
        /// Restore points older than this are the first to go when pruning runs.
        /// </summary>
        readonly TimeSpan _backupTimeLimit = TimeSpan.FromDays(90);
        readonly IClock _clock;
        /// <summary>
        /// Restore points of every category, made by Backup or adopted from disk; each carries its
        /// Category, so every query filters on it.
        /// </summary>
        readonly List<IFileRestorePoint> _restorePoints = new List<IFileRestorePoint>();
        readonly Dictionary<string, IList<IChangeListener<IBackupService>>> _listeners = new Dictionary<string, IList<IChangeListener<IBackupService>>>();
        readonly ILogger _logger;
        /// <summary>
        /// Number of points a category is trimmed down to once pruning runs; ten times this value
        /// also bounds new folder numbers in GetNextId.
        /// </summary>
        readonly int _maxBackups;
        readonly Dictionary<string, IListOfItemsDocument<BackupPoint>> _manifests = new Dictionary<string, IListOfItemsDocument<BackupPoint>>();

        public BackupService(int maxBackups, IClock clock, ILogger logger)
        {
            _maxBackups = maxBackups;
            _clock = clock;
            _logger = logger.GetChild("Backups");
        }

        static DirectoryInfo BackupFolder
        {
            get { return new ApplicationFolders().BackupsDataFolder; }
        }

        void NotifyChanged(string category)
        {
            if (_listeners.ContainsKey(category))
            {
                // Iterate a copy so a listener that adds listeners during OnChange does not change
                // the list while it is being enumerated.
                var snapshot = _listeners[category].ToArray();

                foreach (var l in snapshot)
                {
                    l.OnChange(this);
                }
            }
        }

        /// <summary>
        /// Retrieves a named sublist of backups for a category e.g. 'Project' or 'App'
        /// </summary>
        public IListOfItemsDocument<BackupPoint> GetManifest(string category)
        {
            // The document is created on first request and cached, so Update, AddToManifest,
            // Cleanup and OnDiscarded all edit the same instance before saving it.
            if (!_manifests.ContainsKey(category))
            {
                var folder = CategoryBackupFolder(category);
                _manifests.Add(category, new BackupManifestDocument(folder, category));
            }
            return _manifests[category];
        }

        public bool Restore(DirectoryInfo destination, string category, string id)
        {
            DirectoryInfo folder = CategoryBackupFolder(category);

            var backupPath = Path.Combine(folder.FullName, id);
            var backupFolder = new DirectoryInfo(backupPath);

            // A missing backup id is reported as false, not thrown.
            if (!backupFolder.Exists)
            {
                return false;
            }

            DirectoryInfo[] backups = new DirectoryInfo(Path.Combine(folder.FullName, id)).GetDirectories();
            // Only a backup made from exactly one directory can be restored; files copied beside
            // A.1 do not count, since GetDirectories lists folders only.
            if (backups.Count() != 1)
            {
                throw new InvalidOperationException("Can only retore a full backup");
            }
            // The single subfolder must also be named A.1; otherwise Single throws
            // InvalidOperationException.
            DirectoryInfo backup = backups.Single(x => x.Name == "A.1");

            // The contents of A.1 are copied into the destination; unlike the internal Restore
            // overload, nothing already in the destination is deleted first.
            Copy(new Delimon.Win32.IO.DirectoryInfo(backup.FullName), new Delimon.Win32.IO.DirectoryInfo(destination.FullName));
            return true;
        }

        /// <summary>
        /// Copies each requested directory into its own A.n folder and each file beside them, in a
        /// new B.nnn folder of the category, then records the point and prunes old ones.
        /// </summary>
        public IFileRestorePoint Backup(BackupRequest request)
        {
            _logger.Debug("Backup {0}", request);
            var categoryFolder = CategoryBackupFolder(request.Category);
            var backupFolder = GetNextBackupFolder(categoryFolder);
            var restorePoint = new RestorePointCollection(this, backupFolder, _clock.UtcNow, request.Category);
            foreach (var directory in request.Directories)
            {
                // GetNextId counts only subfolders of the new B folder, so the first directory
                // goes to A.1, the second to A.2, and the copied files do not affect the
                // numbering.
                var artifactFolder = GetArtifactFolder(backupFolder);
                // Copy writes the directory's contents, not the directory itself, so A.n holds
                // what was inside it.
                Copy(new Delimon.Win32.IO.DirectoryInfo(directory.FullName), artifactFolder);
                restorePoint.Add(directory, new DirectoryInfo(artifactFolder.FullName));
            }

            foreach (var file in request.Files)
            {
                // File names within one request must be distinct, because FileInfo.CopyTo without
                // the overwrite flag throws IOException when the target already exists.
                var backupFile = file.CopyTo(Path.Combine(backupFolder.FullName, file.Name));
                restorePoint.Add(file, backupFile);
            }

            // The new point is in the list before CleanUp runs, so it counts toward the limits;
            // listeners are told only after the manifest is saved and pruning is done.
            _restorePoints.Add(restorePoint);
            AddToManifest(categoryFolder, backupFolder, request);
            CleanUp(request.Category, GetManifest(request.Category));
            NotifyChanged(request.Category);
            return restorePoint;
        }

        public void AddListener(string category, IChangeListener<IBackupService> listener)
        {
            if (!_listeners.ContainsKey(category))
            {
                _listeners.Add(category, new List<IChangeListener<IBackupService>>());
            }
            _listeners[category].Add(listener);
        }

        public void Update(string category, string id, string description)
        {
            var doc = GetManifest(category);
            doc.SetDescription(id, description);
            doc.Save();
        }

        public DirectoryInfo GetFolder(string category, string id)
        {
            return new DirectoryInfo(Path.Combine(CategoryBackupFolder(category).FullName, id));
        }

        public void ClearAllBackupsForTesting()
        {
            _logger.Debug("Clearing all backups");
            // Discard calls back into OnDiscarded, which removes the point from _restorePoints, so
            // the loop runs over a copy.
            foreach (var backup in _restorePoints.ToArray())
                backup.Discard();

            // Every category folder is removed, including folders that no restore point tracks.
            foreach (DirectoryInfo directory in BackupFolder.GetDirectories())
                DeleteRuthlessly(new Delimon.Win32.IO.DirectoryInfo(directory.FullName));
        }

        void AddToManifest(DirectoryInfo categoryFolder, FileSystemInfo backupFolder, BackupRequest request)
        {
            var manifestDocument = GetManifest(request.Category);
            // The record's Id is the B.nnn folder name, the same id later passed to Restore,
            // GetFolder, Update and manifest Delete.
            var manifestRecord = new BackupPoint(categoryFolder)
                            {
                                Id = backupFolder.Name,
                                ProjectName = request.ProjectName,
                                TimeUtc = _clock.UtcNow,
                                PolicyId = request.PolicyId,
                                UserName = request.UserName,
                                Description = request.Description,
                                ApplicationVersion = new ApplicationRevisionInfo().InformationalVersion,
                                Host = Environment.MachineName
                            };
            manifestDocument.Add(manifestRecord);
            manifestDocument.Save();
        }

        public static DirectoryInfo CategoryBackupFolder(string category)
        {
            // The category folder is created on demand, so every caller receives a folder that
            // exists.
            var folder = new DirectoryInfo(Path.Combine(BackupFolder.FullName, category));
            if (!folder.Exists)
                folder.Create();
            return folder;
        }

        void CleanUp(string category, IListOfItemsDocument<BackupPoint> manifestDocument)
        {
            _logger.Trace("Clean up '{0}' backups.", category);
            // Orphans are adopted first so backup folders left from earlier runs count toward the
            // limits and can be pruned.
            AdoptOrphans(category);
            Cleanup(category, manifestDocument);
        }

        void Cleanup(string category, IListOfItemsDocument<BackupPoint> manifestDocument)
        {
            // Points stamped before this instant are obsolete by age, e.g. now minus 90 days.
            DateTime oldestKept = _clock.UtcNow.Subtract(_backupTimeLimit);
            var backupsForCategory = _restorePoints.Where(x => x.Category.Equals(category)).OrderBy(x => x.TimeStamp);
            if (backupsForCategory.Count() <= PersistentBackupsLimit)
            {
                return;
            }

            var manifestChanged = false;
            // ToArray materialises the selection before Discard removes points from
            // _restorePoints, which the lazy query reads.
            var obsoleteByAge = backupsForCategory.Where(x => x.TimeStamp < oldestKept).ToArray();
            foreach (var backup in obsoleteByAge)
            {
                manifestChanged = true;
                backup.Discard();
                manifestDocument.Delete(backup.BackupFolder.Name);
            }

            // The list is queried again after the age removals, so the count reflects only the
            // points that remain.
            var oldestFirst = _restorePoints.Where(x => x.Category.Equals(category)).OrderBy(x => x.TimeStamp).ToList();
            // Example: with 21 points, 3 of them older than 90 days and _maxBackups at 10, the age
            // pass leaves 18 and this loop drops the 8 oldest, leaving 10.
            while (oldestFirst.Count > _maxBackups)
            {
                manifestChanged = true;
                var backup = oldestFirst.First();
                oldestFirst.Remove(backup);
                backup.Discard();
                manifestDocument.Delete(backup.BackupFolder.Name);
            }

            if (manifestChanged)
                manifestDocument.Save();
        }

        void AdoptOrphans(string category)
        {
            var folder = CategoryBackupFolder(category);
            // Each folder not yet tracked for this category becomes a restore point with no items,
            // stamped with the folder's CreationTime; the ordering makes them join the list oldest
            // first.
            var folders = folder.EnumerateDirectories().OrderBy(x => x.CreationTime.ToUniversalTime()).ToArray();
            foreach (var f in folders)
            {
                var folder1 = f;
                // Adds the folder only when no tracked point of this category has the same folder
                // name.
                if (_restorePoints.All(x => !x.Category.Equals(category) || x.BackupFolder.Name != folder1.Name))
                    _restorePoints.Add(new RestorePointCollection(this, folder1, folder1.CreationTime, category));
            }
        }

        static void Copy(Delimon.Win32.IO.DirectoryInfo sourceDirectory, Delimon.Win32.IO.DirectoryInfo destinationDirectory)
        {
            // copy files
            foreach (Delimon.Win32.IO.FileInfo file in sourceDirectory.GetFiles())
                file.CopyTo(Path.Combine(destinationDirectory.FullName, file.Name));

            // recursively copy sub-directories
            foreach (Delimon.Win32.IO.DirectoryInfo sourceSubDirectory in sourceDirectory.GetDirectories())
            {
                // Each destination subfolder is created before recursing into it, so every Copy
                // call gets a destination that exists.
                var destinationSubDirectory = Path.Combine(destinationDirectory.FullName, sourceSubDirectory.Name);
                Delimon.Win32.IO.Directory.CreateDirectory(destinationSubDirectory);
                Copy(sourceSubDirectory, new Delimon.Win32.IO.DirectoryInfo(destinationSubDirectory));
            }
        }

        Delimon.Win32.IO.DirectoryInfo GetArtifactFolder(DirectoryInfo backupFolder)
        {
            var id = GetNextId(backupFolder);
            // Example: with A.1 and A.2 already present, GetNextId returns 3 and this makes A.3.
            var path = Path.Combine(backupFolder.FullName, string.Format("A.{0}", id));
            Delimon.Win32.IO.Directory.CreateDirectory(path);
            return new Delimon.Win32.IO.DirectoryInfo(path);
        }

        DirectoryInfo GetNextBackupFolder(DirectoryInfo categoryFolder)
        {
            var id = GetNextId(categoryFolder);
            return GetBackupFolder(categoryFolder, id);
        }

        static DirectoryInfo GetBackupFolder(DirectoryInfo categoryFolder, int id)
        {
            // The number is padded to three digits: 7 gives B.007, while 1234 gives B.1234.
            return Directory.CreateDirectory(Path.Combine(categoryFolder.FullName, string.Format("B.{0:000}", id)));
        }

        static int GetBackupId(DirectoryInfo directory)
        {
            // The number after the last dot is the id: B.007 gives 7 and A.12 gives 12; if that
            // part does not parse, TryParse leaves 0.
            var parts = directory.Name.Split('.');
            var asString = parts.Last();
            int id;
            int.TryParse(asString, out id);
            return id;
        }

        int GetNextId(DirectoryInfo categoryFolder)
        {
            var id = 1;
            // An empty folder starts numbering at 1.
            if (!categoryFolder.EnumerateDirectories().Any())
                return id;

            id = categoryFolder.EnumerateDirectories().Select(GetBackupId).Max() + 1;
            // Example: with _maxBackups at 10 and B.100 the highest folder, the candidate is 101,
            // which exceeds 100, so a free lower number is searched for.
            if (id <= _maxBackups*10)
                return id;

            // The loop keeps the last unused number it meets, so the highest free value below the
            // bound wins; if all are taken, the id stays at the highest existing id plus one.
            for (var i = 0; i < _maxBackups*10; i++)
            {
                if (categoryFolder.EnumerateDirectories().Select(GetBackupId).All(x => x != i))
                    id = i;
            }

            return id;
        }

        /// <remarks>
        /// Copy to destination after deleting any existing files/folders at the destination
        /// </remarks>
        internal bool Restore(Delimon.Win32.IO.DirectoryInfo sourceDirectory, Delimon.Win32.IO.DirectoryInfo destinationDirectory)
        {
            // Any exception is logged and reported as false, so the caller gets a result rather
            // than an exception.
            try
            {
                if (destinationDirectory.Exists)
                {
                    DeleteFilesAndFolders(destinationDirectory);
                }

                if (!destinationDirectory.Exists)
                {
                    destinationDirectory.Create();
                }

                // If the deletion left any entry, the restore stops with false instead of mixing
                // restored content with leftovers.
                if (!IsDirectoryEmpty(destinationDirectory.ToString()))
                    return false;

                Copy(sourceDirectory, destinationDirectory);
            }
            catch (Exception ex)
            {
                _logger.ErrorException(string.Format("Exception while restoring project folder '{0}'.", destinationDirectory.FullName), ex);
                return false;
            }
            return true;
        }

        public bool IsDirectoryEmpty(string path)
        {
            // EnumerateFileSystemEntries is lazy, so Any stops at the first file or folder found.
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        public void DeleteFilesAndFolders(Delimon.Win32.IO.DirectoryInfo directoryInfo)
        {
            var longPath = new LongPathOperations();
            longPath.DeleteFilesandFolders(directoryInfo);
        }

        public void DeleteRuthlessly(Delimon.Win32.IO.DirectoryInfo directoryInfo)
        {
            var longPath = new LongPathOperations();
            longPath.DeleteRuthlessly(directoryInfo);
        }

        internal bool Restore(FileInfo sourceFile, FileInfo destinationFile)
        {
            try
            {
                // Copy back the source file
                destinationFile.Delete();
                // FileInfo.Delete does not throw when the file is absent, and deleting first is
                // needed because CopyTo without the overwrite flag fails when the target exists.
                sourceFile.CopyTo(destinationFile.FullName);
            }
            catch (Exception ex)
            {
                _logger.ErrorException(string.Format("Exception while restoring project file '{0}'.", destinationFile.FullName), ex);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Called from RestorePointCollection.Discard; removes the point from the list and its
        /// record from the manifest, then saves the manifest.
        /// </summary>
        internal void OnDiscarded(IFileRestorePoint restorePoint)
        {
            _restorePoints.Remove(restorePoint);
            var manifest = GetManifest(restorePoint.Category);
            manifest.Delete(restorePoint.BackupFolder.Name);
            manifest.Save();
        }
    }
}
