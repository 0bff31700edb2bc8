using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    /// <summary>
    /// Configuration page of an ACR, ACR-THD or DCU power card. Its settings keys are not known
    /// from the code, so the page hands the card's settings back as they were read.
    /// </summary>
    public class ConfigCtrl_ACR : UserControl
    {
        private readonly SettingsDictionary _settings;
        private readonly int _processorId;

        public ConfigCtrl_ACR(SettingsDictionary settings, int processorId)
        {
            DebugUtil.Assert(null != settings, "ConfigCtrl_ACR settings == null");
            _settings = settings;
            _processorId = processorId;
            Size = new Size(385, 380);
        }

        public SettingsDictionary GetModuleSettings()
        {
            return _settings;
        }
    }
}
