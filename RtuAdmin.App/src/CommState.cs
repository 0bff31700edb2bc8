namespace RtuAdmin.App
{
    /// <summary>
    /// State of the link to the current RTU, shown in the main window's status bar.
    /// </summary>
    public enum CommState
    {
        Disconnected,
        Connecting,
        Connected,
        Error
    }
}
