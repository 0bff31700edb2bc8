namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// Hands out root loggers by name; the NLog configuration shipped with the program decides
    /// where they write.
    /// </summary>
    public static class ZenmezoLogger
    {
        public static ILogger GetRootLogger(string name)
        {
            return new NLogLogger(name);
        }
    }
}
