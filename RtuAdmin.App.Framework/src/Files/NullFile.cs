/*
 * Null-object file that reports no existence, zero length and empty contents, so callers can read
 * from it without null checks. Its hash is taken over an empty byte array. Every write or clone
 * operation throws NotImplementedException, so the file can only be read.
 */
using System;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Files
{
    public class NullFile : IFile
    {
        public void CloneFrom(FileInMemory fileInMemory)
        {
            throw new NotImplementedException();
        }

        public void CloneFrom(FileOnDisk fileOnDisk)
        {
            throw new NotImplementedException();
        }

        public void CloneTo(IFile file)
        {
            throw new NotImplementedException();
        }

        public string Description => "Null";

        public bool Exists => false;

        public int Length => 0;

        public string Md5Hash => MD5Hash.FromBytes(ReadAllBytes());

        public byte[] ReadAllBytes()
        {
            // A new empty array on each call, matching Length 0.
            return new byte[0];
        }

        public string ReadAllText()
        {
            return string.Empty;
        }

        public void Write(IFile sourceFile)
        {
            throw new NotImplementedException();
        }

        public void Write(byte[] data)
        {
            throw new NotImplementedException();
        }

        public void Write(string text)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
