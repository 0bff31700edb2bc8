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
        Files,

        // Other names for the modes above. The value indexes the mode names written to info.txt,
        // so each stays one of the five.
        ConfigMinimum = Config,
        ConfigOnly = Config,
        LogicOnly = Logic,
        ISaGRAF = Logic,
        ConfigMinimumLogic = Configandlogic,
        All = Configandlogic,
        CpSecurityConfig = Configandlogic,
        ConfigMinimumLogicProject = Configlogicproject,
        Project = Configlogicproject
    }
}
