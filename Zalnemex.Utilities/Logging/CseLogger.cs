namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// Root loggers of the application; the same loggers as ZenmezoLogger hands out.
    /// </summary>
    public static class CseLogger
    {
        public static ILogger GetRootLogger(string name)
        {
            return ZenmezoLogger.GetRootLogger(name);
        }
    }
}
