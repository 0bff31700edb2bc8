namespace RtuAdmin.App.Framework.Synchronisation
{
    /// <summary>
    /// Represents the priority of a command in a command queue.
    /// </summary>
    public enum CommandQueuePriority
    {
        /// <summary>
        /// Normal is zero, so lower priorities are below zero and higher ones above.
        /// </summary>
        VeryLow = -2,
        Low = -1,
        Normal = 0,
        High = 1,
        VeryHigh = 2,
        Lowest = VeryLow,
        Background = Low,
        Backup = Low,
        UserAction = High,
        UserCommand = High,
        UI = High,
        Highest = VeryHigh,
        Immediate = 3
    }
}
