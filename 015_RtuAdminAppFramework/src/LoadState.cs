namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// The states of loading a project or device, from NotLoaded to Loaded or LoadFailed.
    /// </summary>
    public enum LoadState
    {
        NotLoaded,
        Loading,
        Loaded,
        LoadFailed
    }
}
