/*
 * Builds a single container file from a 4-byte leading value, a BinaryFormatter-serialized
 * metadata record, the raw bytes of each added object graph or copied file, a serialized array of
 * descriptors, and finally a 12-byte trailer. Each Add or AddFile call appends its bytes at the
 * current stream position and records its name, start offset and length in the shared _headers
 * list. None of those descriptors reaches disk until Close, which writes the descriptor array and
 * then a trailer pointing back at the metadata and descriptor sections, and then releases the
 * stream. Entries must therefore be added before Close or Dispose, and a reader finds the sections
 * through the trailer at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework.Files
{
    public class CompositeProjectFileWriter : IDisposable
    {
        /// <summary>
        /// Written unchanged into the Signature field of the metadata record by WriteMetadata.
        /// </summary>
        const uint StaticSignatue = 0x5eaeffe7;
        /// <summary>
        /// Descriptors in the order entries were added; Close serializes them as one array and then
        /// clears the list.
        /// </summary>
        readonly List<FileDescriptor> _headers = new List<FileDescriptor>();
        readonly FileStream _outputStream;
        /// <summary>
        /// Copied as the last four bytes of the trailer.
        /// </summary>
        readonly byte[] _formatVersion = new byte[] { 1, 0, 0, 0 };
        /// <summary>
        /// Set by the first Close; a later Close throws, and Dispose after Close does nothing.
        /// </summary>
        bool _disposed;
        /// <summary>
        /// Offset of the metadata record, which is 4 because only the leading 4-byte value precedes
        /// it on a freshly created file; Close writes it into the trailer.
        /// </summary>
        readonly long _startOfMetadata;

        public CompositeProjectFileWriter(string path)
        {
            // File.Create overwrites any existing file at path, and the stream stays open until
            // Close.
            _outputStream = File.Create(path);
            // The leading value 1 goes out as the bytes 01 00 00 00 through the little-endian
            // UInt32 writer.
            Write(1u);
            _startOfMetadata = _outputStream.Position;
            WriteMetadata();
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                Close();
            }
        }

        /// <summary>
        /// Serializes graph straight into the output stream and records it under the name with
        /// "_e." in front, e.g. name "layout" is stored as "_e.layout".
        /// </summary>
        public void Add(object graph, string name)
        {
            // Taken before serializing so the descriptor points at the first byte of the graph
            // rather than past it.
            var position = _outputStream.Position;
            AddFileDescriptor(string.Format("_e.{0}", name), (uint)position, Serialize(graph));
        }

        /// <summary>
        /// Returns the byte count the formatter wrote, measured as the stream position after minus
        /// the position before.
        /// </summary>
        UInt32 Serialize(object graph)
        {
            var startPosition = _outputStream.Position;
            var formatter = new BinaryFormatter();
            formatter.Serialize(_outputStream, graph);
            return (uint)(_outputStream.Position - startPosition);
        }

        /// <summary>
        /// The descriptor stores path exactly as passed, so a reader sees the same relative or
        /// absolute form.
        /// </summary>
        public void AddFile(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                // Offset and length are recorded before CopyTo advances the output stream; the
                // length is the source file's size when it was opened.
                AddFileDescriptor(path, (uint) _outputStream.Position, (uint) stream.Length);
                stream.CopyTo(_outputStream);
            }
        }

        void AddFileDescriptor(string path, UInt32 startPosition, UInt32 length)
        {
            var header = new FileDescriptor {Length = length, Path = path, Position = startPosition};
            _headers.Add(header);
        }

        public void Close()
        {
            // _disposed is set before the check, so the flag is true whether this call finalizes
            // the file or throws RtuAdminException on a repeat.
            var wasClosed = _disposed;
            _disposed = true;
            if (wasClosed)
            {
                throw new RtuAdminException("Cannot close a disposed writer.");
            }
            // Seeking to the end places the descriptor array after the last added entry.
            _outputStream.Position = _outputStream.Length;
            var startOfHeaders = _outputStream.Position;
            WriteFileHeaders();
            // Writing the trailer last puts it at a fixed 12 bytes from the end of the file.
            WriteSectionPointers(startOfHeaders, _startOfMetadata);

            _outputStream.Dispose();
            _headers.Clear();
        }

        /// <summary>
        /// Trailer layout: metadata offset (4 bytes, little-endian), descriptor array offset (4
        /// bytes, little-endian), then the four format-version bytes.
        /// </summary>
        void WriteSectionPointers(long startOfHeaders, long startOfMetadata)
        {
            Write((UInt32)startOfMetadata);
            Write((UInt32)startOfHeaders);
            Write(_formatVersion);
        }

        void WriteMetadata()
        {
            // Project name, description and company start empty, both dates take the current UTC
            // time, and FileVersion starts at 0.
            var metadata = new FileMetadata
            {
                Signature = StaticSignatue,
                ProjectName = "",
                Description = "",
                Company = "",
                CreatedDate = DateTime.UtcNow,
                ModifiedDate = DateTime.UtcNow,
                FileVersion = 0
            };
            var formatter = new BinaryFormatter();
            formatter.Serialize(_outputStream, metadata);
        }

        void WriteFileHeaders()
        {
            var headerFormatter = new BinaryFormatter();
            headerFormatter.Serialize(_outputStream, _headers.ToArray());
        }

        void Write(Byte[] bytes)
        {
            _outputStream.Write(bytes, 0, bytes.Length);
        }

        void Write(UInt32 value32)
        {
            var buffer = UInt32ToBytes(value32);
            Write(buffer);
        }

        /// <summary>
        /// Orders the bytes little-endian whatever the platform, e.g. 0x01020304 becomes 04 03 02
        /// 01.
        /// </summary>
        static Byte[] UInt32ToBytes(UInt32 value32)
        {
            var buffer = new[] { (byte)((value32 >> 0) & 0xFF), (byte)((value32 >> 8) & 0xFF), (byte)((value32 >> 16) & 0xFF), (byte)((value32 >> 24) & 0xFF) };
            return buffer;
        }

        /// <summary>
        /// The keys GetObjectData writes ("l", "p", "x") must match those the deserialization
        /// constructor reads, or stored descriptors can no longer be read back.
        /// </summary>
        [Serializable]
        public class FileDescriptor : ISerializable
        {
            private uint _length;
            private string _path;
            private uint _position;

            internal FileDescriptor()
            {
            }

            /// <summary>
            /// Called by BinaryFormatter when reading; takes the "l", "p" and "x" entries and
            /// ignores the extra "fv" entry.
            /// </summary>
            public FileDescriptor(SerializationInfo info, StreamingContext context)
            {
                _length = (UInt32) info.GetValue("l", typeof (UInt32));
                _path = (string) info.GetValue("p", typeof (string));
                _position = (UInt32) info.GetValue("x", typeof (UInt32));
            }

            public UInt32 Length
            {
                get { return _length; }
                set { _length = value; }
            }

            public string Path
            {
                get { return _path; }
                set { _path = value; }
            }

            public UInt32 Position
            {
                get { return _position; }
                set { _position = value; }
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // A constant 0 goes under "fv" ahead of the real fields.
                info.AddValue("fv", 0, typeof (UInt32));
                info.AddValue("l", _length, typeof (UInt32));
                info.AddValue("p", _path, typeof (string));
                info.AddValue("x", _position, typeof (UInt32));
            }
        }

        /// <summary>
        /// ProjectName is stored under the key "Name", so renaming the field keeps stored data
        /// readable but changing the key does not.
        /// </summary>
        [Serializable]
        public class FileMetadata : ISerializable
        {
            public string Company;
            public DateTime CreatedDate;
            public string Description;
            public int FileVersion;
            public DateTime ModifiedDate;
            public string ProjectName;
            public uint Signature;

            internal FileMetadata()
            {
            }

            public FileMetadata(SerializationInfo info, StreamingContext context)
            {
                Signature = (UInt32) info.GetValue("Signature", typeof (UInt32));
                ProjectName = (string) info.GetValue("Name", typeof (string));
                Description = (string) info.GetValue("Description", typeof (string));
                Company = (string) info.GetValue("Company", typeof (string));
                CreatedDate = (DateTime) info.GetValue("CreatedDate", typeof (DateTime));
                ModifiedDate = (DateTime) info.GetValue("ModifiedDate", typeof (DateTime));
                FileVersion = (int) info.GetValue("FileVersion", typeof (int));
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // FormatVersion is written as 0 but never read back by the deserialization
                // constructor.
                info.AddValue("FormatVersion", 0, typeof (UInt32));
                info.AddValue("Signature", Signature, typeof (UInt32));
                info.AddValue("Name", ProjectName, typeof(string));
                info.AddValue("Description", Description, typeof(string));
                info.AddValue("Company", Company, typeof (string));
                info.AddValue("CreatedDate", CreatedDate, typeof (DateTime));
                info.AddValue("ModifiedDate", ModifiedDate, typeof (DateTime));
                info.AddValue("FileVersion", FileVersion, typeof (int));
            }
        }
    }
}
