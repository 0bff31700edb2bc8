using System;
using System.IO;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// A backup that can be rolled back onto the original files or thrown away.
    /// </summary>
    public interface IFileRestorePoint : IDisposable
    {
        bool Restore();

        void Discard();

        DirectoryInfo BackupFolder { get; }

        string Category { get; }

        DateTime TimeStamp { get; }

        bool Exists { get; }
    }
}
