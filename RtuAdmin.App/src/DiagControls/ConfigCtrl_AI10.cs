using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The configuration tab of a low-level analog input module (GeneralLLAI).
    /// </summary>
    public class ConfigCtrl_AI10 : ModuleSettingsGrid
    {
        public ConfigCtrl_AI10(SettingsDictionary settings, int processorId)
            : base(settings, processorId, "Low Level Analog Input Module Configuration")
        {
            Name = "ConfigCtrl_AI10";
        }

        public SettingsDictionary GetModuleSettings()
        {
            return GetGridSettings();
        }
    }
}
