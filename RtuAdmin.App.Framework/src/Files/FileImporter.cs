/*
 * Treats a path on disk as an IFile. Reading, writing and hashing go straight to the file system
 * through that path. FileOnDisk compares by content and deletes its file when disposed.
 * TempFileOnDisk creates a fresh temporary file, optionally filled from another IFile, and
 * FileOnDisk uses it to copy a FileInMemory onto disk. CloneTo and CloneFrom use double dispatch
 * so that the copy method matches the concrete file types.
 */
using System;
using System.IO;
using System.Text;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Files
{
    public class FileOnDisk : IFile, IDisposable
    {
        public FileOnDisk()
            : this(string.Empty, string.Empty)
        {}

        public FileOnDisk(string path, string description)
        {
            Path = path;
            Description = description;
        }

        public string Path { get; protected set; }

        /// <summary>
        /// The memory contents are written to a new temporary file, and this object then points at
        /// that file instead of its former path.
        /// </summary>
        public void CloneFrom(FileInMemory fileInMemory)
        {
            Path = new TempFileOnDisk(fileInMemory).Path;
        }

        public void CloneFrom(FileOnDisk other)
        {
            Path = other.Path;
        }

        /// <summary>
        /// Calling back into the other file makes overload resolution pick CloneFrom(FileOnDisk),
        /// so the target decides how to take a disk file.
        /// </summary>
        public void CloneTo(IFile other)
        {
            other.CloneFrom(this);
        }

        public string Description { get; private set; }

        public bool Exists
        {
            get
            {
                // An empty path counts as missing without asking the file system.
                if (Path == string.Empty)
                {
                    return false;
                }
                return File.Exists(Path);
            }
        }

        public int Length
        {
            get { return (int) (new FileInfo(Path).Length); }
        }

        public string Md5Hash
        {
            get { return MD5Hash.FromFile(Path); }
        }

        public byte[] ReadAllBytes()
        {
            var fileInfo = new FileInfo(Path);
            // A missing file reads as an empty array rather than throwing.
            if (!fileInfo.Exists)
            {
                return new byte[0];
            }

            var buffer = new byte[fileInfo.Length];
            using (FileStream stream = File.OpenRead(Path))
            {
                stream.Read(buffer, 0, buffer.Length);
            }
            return buffer;
        }

        public string ReadAllText()
        {
            return File.ReadAllText(Path);
        }

        public void Write(IFile sourceFile)
        {
            byte[] data = sourceFile.ReadAllBytes();
            Write(data);
        }

        public void Write(string text)
        {
            // Text is encoded as ASCII, so any character outside that range is written as '?'.
            Write(Encoding.ASCII.GetBytes(text));
        }

        public void Write(byte[] data)
        {
            // FileMode.Append creates the file if it is missing and otherwise adds the data after
            // the existing contents.
            using (FileStream stream = File.Open(Path, FileMode.Append))
            {
                stream.Write(data, 0, data.Length);
            }
        }

        public void Dispose()
        {
            Delete();
        }

        public override bool Equals(object obj)
        {
            if (obj is FileOnDisk)
            {
                return Equals((FileOnDisk) obj);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (Path == null)
            {
                return 0;
            }
            return Path.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("File on disk '{0}', {1}", Path, Description);
        }

        /// <summary>
        /// After deleting, this hands TimeLimiter a 30-second span and a condition that holds once
        /// the file no longer exists. Dispose uses this, so disposing removes the file at Path.
        /// </summary>
        protected void Delete()
        {
            File.Delete(Path);
            new TimeLimiter(TimeSpan.FromSeconds(30)).RunTimerUntil(() => !File.Exists(Path));
        }

        /// <summary>
        /// Files are equal when they share a path, when neither exists, or when both exist with the
        /// same length and identical bytes. For example, 3-byte files "abc" and "abd" differ at
        /// index 2 and compare unequal. One existing and one missing compare unequal.
        /// </summary>
        protected bool Equals(FileOnDisk other)
        {
            if (Path == other.Path)
            {
                return true;
            }

            var lhtInfo = new FileInfo(Path);
            var rhtInfo = new FileInfo(other.Path);

            if (!lhtInfo.Exists && !rhtInfo.Exists)
            {
                return true;
            }

            if (lhtInfo.Exists != rhtInfo.Exists)
            {
                return false;
            }

            if (lhtInfo.Length != rhtInfo.Length)
            {
                return false;
            }

            using (FileStream lhtStream = lhtInfo.OpenRead())
            {
                using (FileStream rhtStream = rhtInfo.OpenRead())
                {
                    for (int i = 0; i < lhtInfo.Length; i++)
                    {
                        if (lhtStream.ReadByte() != rhtStream.ReadByte())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        public static implicit operator string(FileOnDisk rhs)
        {
            return rhs.Path;
        }
    }

    public class TempFileOnDisk : FileOnDisk
    {
        public TempFileOnDisk(IFile file)
            : this()
        {
            try
            {
                using (FileStream stream = File.OpenWrite(Path))
                {
                    byte[] data = file.ReadAllBytes();
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception)
            {
                // A partly written temporary file is removed before the exception is rethrown.
                if (File.Exists(Path))
                {
                    File.Delete(Path);
                }
                throw;
            }
        }

        /// <summary>
        /// GetTempFileName creates a unique empty file on disk and returns its path, so the file
        /// exists before any data is written.
        /// </summary>
        public TempFileOnDisk()
        {
            Path = System.IO.Path.GetTempFileName();
        }
    }
}
