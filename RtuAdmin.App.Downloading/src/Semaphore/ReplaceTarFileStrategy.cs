using ICSharpCode.SharpZipLib.Tar;

namespace ICSharpCode.SharpZipLib.Semaphore
{
    /// <summary>
    /// Replaces the content of the entry with the given name, for example "./postinstall.sh".
    /// </summary>
    public class ReplaceTarFileStrategy : ITarEntryReadStrategy
    {
        private readonly byte[] _content;
        private readonly string _entryName;

        public ReplaceTarFileStrategy(string entryName, byte[] content)
        {
            _entryName = entryName;
            _content = content;
        }

        public bool Read(TarEntry entry, out byte[] content)
        {
            content = entry.Name == _entryName ? _content : null;
            return content != null;
        }
    }
}
