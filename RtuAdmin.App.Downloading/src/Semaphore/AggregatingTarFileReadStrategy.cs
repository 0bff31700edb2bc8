using ICSharpCode.SharpZipLib.Tar;

namespace ICSharpCode.SharpZipLib.Semaphore
{
    /// <summary>
    /// Asks each strategy in turn; the first that handles an entry gives its content.
    /// </summary>
    public class AggregatingTarFileReadStrategy : ITarEntryReadStrategy
    {
        private readonly ITarEntryReadStrategy[] _strategies;

        public AggregatingTarFileReadStrategy(ITarEntryReadStrategy[] strategies)
        {
            _strategies = strategies;
        }

        public bool Read(TarEntry entry, out byte[] content)
        {
            foreach (var strategy in _strategies)
            {
                if (strategy.Read(entry, out content))
                {
                    return true;
                }
            }
            content = null;
            return false;
        }
    }
}
