using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    /// <summary>
    /// The general configuration page of an MX card. Which settings the page holds is not known from the code
    /// (no caller, reader or config text names its keys), so it shows the card's settings and
    /// writes none back.
    /// </summary>
    public class ConfigCtrl_MX : UserControl
    {
        private readonly SettingsDictionary _settings;
        private readonly int _processorId;

        public ConfigCtrl_MX(SettingsDictionary settings, int numAi, int processorId)
        {
            DebugUtil.Assert(null != settings, "ConfigCtrl_MX settings == null");
            _settings = settings;
            _processorId = processorId;
            Size = new Size(385, 380);
        }

        public void WriteSettings()
        {
        }
    }
}
