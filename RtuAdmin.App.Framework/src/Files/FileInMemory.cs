/*
 * Holds a file's contents as a byte array in memory behind the IFile interface, so it can stand in
 * for a file on disk. Text is read back as UTF-8, while Write(string) encodes as ASCII. Equality
 * and the hash code depend only on the bytes and never on Description. Cloning between file kinds
 * goes through CloneTo, which calls back into the target's CloneFrom.
 */
using System;
using System.IO;
using System.Text;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Files
{
    public class FileInMemory : IFile
    {
        /// <summary>
        /// The constructors, Write and CloneFrom store the array they are given without copying it,
        /// so a caller that keeps that array and changes it changes this file too.
        /// </summary>
        private byte[] _data;

        public FileInMemory(string contents, string description)
            : this(Encoding.UTF8.GetBytes(contents), description)
        {
        }

        public FileInMemory(byte[] data, string description)
        {
            _data = data;
            Description = description;
        }

        public FileInMemory(FileOnDisk fileOnDisk) : this(fileOnDisk.ReadAllBytes(), fileOnDisk.Description)
        {
        }

        public bool Equals(IFile other)
        {
            // Compares lengths first, then byte by byte. For example, 3 bytes against 4 returns
            // false before the loop, and two empty files compare equal.
            var otherData = other.ReadAllBytes();
            var fileData = ReadAllBytes();
            if (otherData.Length != fileData.Length)
            {
                return false;
            }
            for (var i = 0; i < fileData.Length; i++)
            {
                if (fileData[i] != otherData[i])
                {
                    return false;
                }
            }

            return true;
        }

        public void CloneFrom(FileInMemory fileInMemory)
        {
            _data = fileInMemory.ReadAllBytes();
        }

        public void CloneFrom(FileOnDisk fileOnDisk)
        {
            _data = fileOnDisk.ReadAllBytes();
        }

        public void CloneTo(IFile other)
        {
            // Here this is typed FileInMemory, so the call binds to the target's
            // CloneFrom(FileInMemory) overload and the target copies from memory.
            other.CloneFrom(this);
        }

        public string Description { get; private set; }

        public bool Exists => true;

        public int Length => _data.Length;

        /// <summary>
        /// Computed anew on each read from the current bytes.
        /// </summary>
        public string Md5Hash => MD5Hash.FromStream(new MemoryStream(_data));

        public byte[] ReadAllBytes()
        {
            // Returns the held array itself, not a copy.
            return _data;
        }

        public string ReadAllText()
        {
            var data = ReadAllBytes();
            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        public void Write(IFile sourceFile)
        {
            _data = sourceFile.ReadAllBytes();
        }

        public void Write(byte[] data)
        {
            _data = data;
        }

        public void Write(string text)
        {
            Write(Encoding.ASCII.GetBytes(text));
        }

        public void Dispose()
        {
        }

        public override bool Equals(object obj)
        {
            var other = obj as FileInMemory;
            // Anything that is not a FileInMemory falls back to object reference equality.
            return (other != null) ? Equals((IFile) other) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Built from the contents only, matching Equals, which ignores Description.
                var hash = 17;
                // For example, bytes {1, 2} give 17*31+1 = 528, then 528*31+2 = 16370; unchecked
                // lets the hash of a large file wrap around instead of throwing.
                foreach (var b in _data)
                {
                    hash = hash * 31 + b;
                }
                return hash;
            }
        }

        public override string ToString()
        {
            return $"File of {Length} bytes held in memory";
        }
    }
}
