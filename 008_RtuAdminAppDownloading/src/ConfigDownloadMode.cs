namespace RtuAdmin.App.Downloading
{
    /// <summary>
    /// Selects which content a download sends to the unit.
    /// </summary>
    public enum ConfigDownloadMode
    {
        Config,
        Logic,
        Configandlogic,
        Configlogicproject,
        Files
    }
}
