namespace Zalnemex.Utilities
{
    /// <summary>
    /// Result of waiting for an answer on a serial line.
    /// </summary>
    public enum SerialExchangeError
    {
        OKAY,
        TIMEOUT,
        ERROR
    }
}
