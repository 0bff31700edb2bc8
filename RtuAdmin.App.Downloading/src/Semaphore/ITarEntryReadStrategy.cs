using ICSharpCode.SharpZipLib.Tar;

namespace ICSharpCode.SharpZipLib.Semaphore
{
    /// <summary>
    /// Decides what a copied tar entry holds. An entry the strategy does not handle is copied as
    /// it is.
    /// </summary>
    public interface ITarEntryReadStrategy
    {
        /// <summary>
        /// Returns true, with the content to write in place of the entry's own, when the strategy
        /// handles the entry.
        /// </summary>
        bool Read(TarEntry entry, out byte[] content);
    }
}
