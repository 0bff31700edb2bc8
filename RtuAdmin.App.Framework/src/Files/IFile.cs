using System;

namespace RtuAdmin.App.Framework.Files
{
    /// <summary>
    /// Gives one contract for files held in memory and files on disk.
    /// </summary>
    public interface IFile : IDisposable
    {
        string Description { get; }

        /// <summary>
        /// True when the file is there to be read.
        /// </summary>
        bool Exists { get; }

        int Length { get; }

        string Md5Hash { get; }

        void CloneFrom(FileInMemory fileInMemory);

        void CloneFrom(FileOnDisk fileOnDisk);

        /// <summary>
        /// Copies this file's content into the target.
        /// </summary>
        void CloneTo(IFile file);

        /// <summary>
        /// Returns the exact copy as a byte[] if the source file is immutable.  If the source file is mutable, a copy is returned.
        /// </summary>
        byte[] ReadAllBytes();

        string ReadAllText();

        void Write(IFile sourceFile);

        void Write(byte[] data);

        void Write(string text);
    }
}
