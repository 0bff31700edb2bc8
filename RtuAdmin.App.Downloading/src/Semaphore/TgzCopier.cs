using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Zalnemex.Utilities.Logging;

namespace ICSharpCode.SharpZipLib.Semaphore
{
    /// <summary>
    /// Copies a tar.gz archive entry by entry, letting a read strategy change entry contents.
    /// </summary>
    public class TgzCopier
    {
        private readonly ILogger _logger;
        private readonly ITarEntryReadStrategy _readStrategy;

        public TgzCopier(ITarEntryReadStrategy readStrategy, ILogger logger)
        {
            _readStrategy = readStrategy;
            _logger = logger;
        }

        /// <summary>
        /// Returns the copy as a new tar.gz stream, positioned at its end.
        /// </summary>
        public Stream CopyFromTgz(Stream tgzStream)
        {
            var output = new MemoryStream();
            using (var gzipInput = new GZipInputStream(tgzStream) {IsStreamOwner = false})
            using (var tarInput = new TarInputStream(gzipInput, Encoding.UTF8) {IsStreamOwner = false})
            using (var gzipOutput = new GZipOutputStream(output) {IsStreamOwner = false})
            using (var tarOutput = new TarOutputStream(gzipOutput, Encoding.UTF8) {IsStreamOwner = false})
            {
                TarEntry entry;
                while ((entry = tarInput.GetNextEntry()) != null)
                {
                    byte[] content;
                    if (_readStrategy.Read(entry, out content))
                    {
                        _logger.Info("Replacing '{0}'.", entry.Name);
                    }
                    else
                    {
                        using (var entryContent = new MemoryStream())
                        {
                            tarInput.CopyEntryContents(entryContent);
                            content = entryContent.ToArray();
                        }
                    }
                    entry.Size = content.Length;
                    tarOutput.PutNextEntry(entry);
                    tarOutput.Write(content, 0, content.Length);
                    tarOutput.CloseEntry();
                }
            }
            return output;
        }
    }
}
