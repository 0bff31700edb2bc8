/*
 * Declares unpacking an IFile into a folder, and packing a source path into a destination.
 */
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Downloading.Interop
{
    public interface ITarGzip
    {
        void Unzip(IFile file, string destinationFolder);
        void Zip(string sourcePath, string destination);
    }
}
