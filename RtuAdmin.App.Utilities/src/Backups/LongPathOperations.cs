using Delimon.Win32.IO;
using System.Threading;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// Deletes folder trees with Delimon's long-path API. Read-only flags are cleared first and
    /// each delete is polled until gone.
    /// </summary>
    public class LongPathOperations
    {
        public DirectoryInfo NewDirectoryInfoToFullNameOf(string normalPath)
        {
            var canonicalisedFolderFullPath = System.IO.Path.GetFullPath(normalPath);
            var dirInfo = new DirectoryInfo(canonicalisedFolderFullPath);
            return dirInfo;
        }

        public void DeleteRuthlessly(DirectoryInfo directoryInfo)
        {
            DeleteFilesandFolders(directoryInfo);
            directoryInfo.Delete(true);
            WaitTillDirDeleted(directoryInfo);
            // A short extra pause after the poll, giving the file system time to release the
            // folder.
            Thread.Sleep(100);
        }

        public void WaitTillDirDeleted(DirectoryInfo directory)
        {
            int timeOutBackup = 0;
            // Returns at once when Length is zero or less, without polling.
            if (directory.Length <= 0)
            {
                return;
            }

            directory.Refresh();
            while (directory.Exists)
            {
                timeOutBackup++;
                // Gives up after about one second (10 × 100 ms) and does not report whether the
                // item still exists.
                if (timeOutBackup >= 10)
                {
                    break;
                }

                Thread.Sleep(100);
                directory.Refresh();
            }
        }

        public void WaitTillFileDeleted(FileInfo file)
        {
            int timeOutBackup = 0;
            if (file.Length <= 0)
            {
                return;
            }

            file.Refresh();
            while (file.Exists)
            {
                timeOutBackup++;
                if (timeOutBackup >= 10)
                {
                    break;
                }

                Thread.Sleep(100);
                file.Refresh();
            }
        }

        public void ChangeReadonlyToNormalUnder(DirectoryInfo directoryInfo)
        {
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                if (fileInfo.IsReadOnly)
                    fileInfo.IsReadOnly = false;
            }
            foreach (DirectoryInfo dirInfo in directoryInfo.GetDirectories())
            {
                ChangeReadonlyToNormalUnder(dirInfo);
            }
        }

        public void DeleteFilesandFolders(DirectoryInfo directoryInfo)
        {
            // Read-only files would make Delete fail, so the flags are cleared recursively first.
            ChangeReadonlyToNormalUnder(directoryInfo);
            if (directoryInfo.Exists)
            {
                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    fileInfo.Delete();
                    fileInfo.Refresh();
                    WaitTillFileDeleted(fileInfo);
                }

                foreach (DirectoryInfo dirInfo in directoryInfo.GetDirectories())
                {
                    dirInfo.Delete(true);
                    WaitTillDirDeleted(dirInfo);
                }
            }
        }
    }
}
