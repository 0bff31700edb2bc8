/*
 * Presents an assembly's embedded resource as a read-only IFile. The constructor reads the whole
 * resource into memory once, and every read and hash afterwards works on that byte array. Every
 * clone and write operation throws InvalidOperationException. Dispose has nothing to release.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Files
{
    public class EmbeddedResourceFile : IFile, IDisposable
    {
        private const int FileSizeLimit = 10*1024*1024;
        private readonly byte[] _contents;

        public EmbeddedResourceFile(Assembly assembly, string path, string description)
        {
            Description = description;
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new RtuAdminException(string.Format("Could not find resource file '{0}' in assembly '{1}'.", path, assembly.GetName()));
                }
                using (var reader = new BinaryReader(stream))
                {
                    // ReadBytes returns at most 10 × 1024 × 1024 = 10,485,760 bytes, so a longer
                    // resource is held only up to that length.
                    _contents = reader.ReadBytes(FileSizeLimit);
                }
            }
        }

        /// <summary>
        /// The three clone methods and the three write methods throw because there is nothing to
        /// write to.
        /// </summary>
        public void CloneFrom(FileInMemory fileInMemory)
        {
            throw new InvalidOperationException();
        }

        public void CloneFrom(FileOnDisk fileOnDisk)
        {
            throw new InvalidOperationException();
        }

        public void CloneTo(IFile file)
        {
            throw new InvalidOperationException();
        }

        public string Description { get; private set; }
        /// <summary>
        /// Exists and Length are never set here, so they stay false and 0.
        /// </summary>
        public bool Exists { get; private set; }
        public int Length { get; private set; }

        /// <summary>
        /// The hash is computed again over the stored bytes on each access.
        /// </summary>
        public string Md5Hash
        {
            get { return MD5Hash.FromStream(new MemoryStream(_contents)); }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes it also changes what later
        /// reads and hashes see.
        /// </summary>
        public byte[] ReadAllBytes()
        {
            return _contents;
        }

        public string ReadAllText()
        {
            byte[] data = ReadAllBytes();
            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        public void Write(IFile sourceFile)
        {
            throw new InvalidOperationException();
        }

        public void Write(byte[] data)
        {
            throw new InvalidOperationException();
        }

        public void Write(string text)
        {
            throw new InvalidOperationException();
        }

        public void Dispose() {}
    }
}
