/*
 * Reads a composite project file whose last 12 bytes hold three little-endian 32-bit values: the
 * metadata offset, the descriptor-table offset and a format version. Load must run first, since
 * both Read methods look up or position by entries from its FileDescriptors. Read<T> finds an
 * entry by name and deserializes it, while the other Read copies an entry's raw bytes into a
 * caller's buffer. Every read moves the one shared stream's Position. All deserialization goes
 * through a binder that admits a fixed list of types.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework.Files
{
    public class CompositeProjectFileReader : IDisposable
    {
        readonly FileStream _inputStream;
        bool _disposed;

        public CompositeProjectFileReader(string filePath)
        {
            _inputStream = File.OpenRead(filePath);
        }

        public void Dispose()
        {
            // Calling Dispose after Close does nothing, whereas a second Close throws.
            if (!_disposed)
            {
                Close();
            }
        }

        public void Close()
        {
            var wasDisposed = _disposed;
            // The flag is set before the stream is closed, so the reader counts as disposed even
            // if closing the stream throws.
            _disposed = true;
            if (wasDisposed)
            {
                throw new RtuAdminException("Cannot close a disposed reader.");
            }
            _inputStream.Close();
            _inputStream.Dispose();
        }

        public void Load()
        {
            // An empty file loads as a project with no entries, and Metadata stays null.
            if (_inputStream.Length == 0)
            {
                FileDescriptors = new CompositeProjectFileWriter.FileDescriptor[0];
                return;
            }
            var binaryFormatter = new BinaryFormatter {Binder = new ProjectFileBinder()};
            var endOfStream = _inputStream.Length;
            // The three trailer values are read in file order: metadata offset, descriptor offset,
            // version.
            _inputStream.Position = endOfStream - 3*sizeof (uint);
            var formatVersionBytes = new byte[4];
            var startOfMetadataBytes = new byte[4];
            var startOfFileDescriptorBytes = new byte[4];
            _inputStream.Read(startOfMetadataBytes, 0, startOfMetadataBytes.Length);
            _inputStream.Read(startOfFileDescriptorBytes, 0, startOfFileDescriptorBytes.Length);
            _inputStream.Read(formatVersionBytes, 0, formatVersionBytes.Length);

            _inputStream.Position = ConvertToInt(startOfMetadataBytes);
            Metadata = (CompositeProjectFileWriter.FileMetadata) binaryFormatter.Deserialize(_inputStream);

            _inputStream.Position = ConvertToInt(startOfFileDescriptorBytes);
            FileDescriptors = (CompositeProjectFileWriter.FileDescriptor[]) binaryFormatter.Deserialize(_inputStream);
        }

        public CompositeProjectFileWriter.FileDescriptor[] FileDescriptors { get; private set; }
        public CompositeProjectFileWriter.FileMetadata Metadata { get; private set; }

        static int ConvertToInt(byte[] buffer)
        {
            // Bytes are little-endian: {0x10, 0x02, 0x00, 0x00} gives 0x10 + 0x200 = 528.
            return buffer[0] + (buffer[1] << 8) + (buffer[2] << 16) + (buffer[3] << 24);
        }

        public T Read<T>(string name)
        {
            // Stored entry paths carry this prefix, so the name "Foo" is looked up as "_e.Foo".
            // SingleOrDefault throws if two descriptors share that path.
            var path = string.Format("_e.{0}", name);
            var descriptor = FileDescriptors.SingleOrDefault(x => x.Path.Equals(path, StringComparison.InvariantCulture));
            if (descriptor == null || descriptor.Length == 0)
            {
                // A missing or zero-length entry yields an empty array for array types and
                // default(T) for any other type, which is null for reference types.
                if (typeof (T).IsArray)
                {
                    return (T) Activator.CreateInstance(typeof (T), 0);
                }
                return default(T);
            }
            _inputStream.Position = descriptor.Position;
            var binaryFormatter = new BinaryFormatter {Binder = new ProjectFileBinder()};
            return (T) binaryFormatter.Deserialize(_inputStream);
        }

        public void Read(CompositeProjectFileWriter.FileDescriptor descriptor, Byte[] buffer)
        {
            _inputStream.Position = descriptor.Position;
            // A short read throws with the entry's path. The buffer must hold at least
            // descriptor.Length bytes.
            if (_inputStream.Read(buffer, 0, (int) descriptor.Length) != descriptor.Length)
            {
                throw new RtuAdminException(string.Format("Unable to read {0}.", descriptor.Path));
            }
        }

        /// <summary>
        /// Admits only the types the writer puts in a project file (its metadata, file descriptors
        /// and the field-access server images), so the formatter builds no other object.
        /// </summary>
        sealed class ProjectFileBinder : SerializationBinder
        {
            static readonly Type[] KnownTypes =
            {
                typeof (CompositeProjectFileWriter.FileMetadata),
                typeof (CompositeProjectFileWriter.FileDescriptor),
                typeof (SeFtaServerEntity.SerializableImage),
                typeof (SeFtaServerEntity.SeFtaRtuConfigEntity.SerializableImage),
                typeof (Guid)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the full type name is compared; the assembly name is ignored.
                var type = KnownTypes.SingleOrDefault(x => x.FullName == typeName);
                if (type == null)
                {
                    throw new RtuAdminException(string.Format("Unexpected type {0} in project file.", typeName));
                }
                return type;
            }
        }
    }
}
