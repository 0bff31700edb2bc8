// Stand-in for the Delimon.Win32.IO long-path library (not on NuGet): the members the backup code
// calls, over System.IO. Length reads 0 once the item is gone, as the code polls it after deleting.
using System.Linq;

namespace Delimon.Win32.IO
{
    public static class Directory
    {
        public static DirectoryInfo CreateDirectory(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            return new DirectoryInfo(path);
        }
    }

    public class DirectoryInfo
    {
        private readonly System.IO.DirectoryInfo _inner;

        public DirectoryInfo(string path)
        {
            _inner = new System.IO.DirectoryInfo(path);
        }

        public string FullName { get { return _inner.FullName; } }

        public string Name { get { return _inner.Name; } }

        public bool Exists { get { return _inner.Exists; } }

        public DirectoryInfo Parent { get { return _inner.Parent == null ? null : new DirectoryInfo(_inner.Parent.FullName); } }

        public long Length
        {
            get { return System.IO.Directory.Exists(FullName) ? _inner.EnumerateFiles("*", System.IO.SearchOption.AllDirectories).Sum(x => x.Length) : 0; }
        }

        public void Create()
        {
            _inner.Create();
        }

        public void Delete(bool recursive)
        {
            _inner.Delete(recursive);
        }

        public void Refresh()
        {
            _inner.Refresh();
        }

        public FileInfo[] GetFiles()
        {
            return _inner.GetFiles().Select(x => new FileInfo(x.FullName)).ToArray();
        }

        public DirectoryInfo[] GetDirectories()
        {
            return _inner.GetDirectories().Select(x => new DirectoryInfo(x.FullName)).ToArray();
        }

        public override string ToString()
        {
            return _inner.ToString();
        }
    }

    public class FileInfo
    {
        private readonly System.IO.FileInfo _inner;

        public FileInfo(string path)
        {
            _inner = new System.IO.FileInfo(path);
        }

        public string FullName { get { return _inner.FullName; } }

        public string Name { get { return _inner.Name; } }

        public bool Exists { get { return _inner.Exists; } }

        public long Length { get { return System.IO.File.Exists(FullName) ? new System.IO.FileInfo(FullName).Length : 0; } }

        public bool IsReadOnly
        {
            get { return _inner.IsReadOnly; }
            set { _inner.IsReadOnly = value; }
        }

        public FileInfo CopyTo(string destFileName)
        {
            return new FileInfo(_inner.CopyTo(destFileName).FullName);
        }

        public void Delete()
        {
            _inner.Delete();
        }

        public void Refresh()
        {
            _inner.Refresh();
        }
    }
}
