/*
 * Load states with many alias names; each alias shares its target's value, so aliases cannot be
 * told apart.
 */
namespace RtuAdmin.App.Framework
{
    public enum LoadState
    {
        NotLoaded,
        Loading,
        Loaded,
        LoadFailed,
        Unloaded = NotLoaded,
        neverInitialised = NotLoaded,
        Closed = NotLoaded,
        beganLoading = Loading,
        LoadSucceeded = Loaded,
        fullyLoaded = Loaded,
        Open = Loaded,
        Failed = LoadFailed,
        fillError = LoadFailed,
        Error = LoadFailed,
        Queued = NotLoaded,
        /// <summary>
        /// The values jump from LoadFailed (3) to 5, so 4 has no name.
        /// </summary>
        Offline = 5,
        Online = 6,
        Warning = 7,
        Green = 8
    }
}
