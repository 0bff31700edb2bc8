using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The configuration tab of a wide-range analog input module (GeneralAI).
    /// </summary>
    public class ConfigCtrl_AI4 : ModuleSettingsGrid
    {
        public ConfigCtrl_AI4(IOwningWindow parentView, SettingsDictionary settings, int processorId)
            : base(settings, processorId, "Analog Input Module Configuration")
        {
            Name = "ConfigCtrl_AI4";
        }

        public SettingsDictionary GetModuleSettings()
        {
            return GetGridSettings();
        }
    }
}
