using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The Advanced tab of a digital input module, shown in developer mode only.
    /// </summary>
    public class ConfigCtrl_AdvancedDI : ModuleSettingsGrid
    {
        public ConfigCtrl_AdvancedDI(SettingsDictionary settings, int processorId)
            : base(settings, processorId, "Advanced Digital Input Settings")
        {
            Name = "ConfigCtrl_AdvancedDI";
        }

        /// <summary>
        /// Layers the rows onto the settings another tab has already made: a name that tab sets
        /// keeps its value there.
        /// </summary>
        public void UpdateSettings(SettingsDictionary settings)
        {
            foreach (var setting in GetGridSettings())
            {
                if (!settings.ContainsExactKey(setting.Key))
                {
                    settings.Add(setting.Key, setting.Value.Value, setting.Value.SameAcrossRedundancy);
                }
            }
        }
    }
}
