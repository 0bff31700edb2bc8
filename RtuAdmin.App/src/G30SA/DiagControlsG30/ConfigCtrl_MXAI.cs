using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    /// <summary>
    /// The analog input page of an MX card. Which settings the page holds is not known from the code
    /// (no caller, reader or config text names its keys), so it shows the card's settings and
    /// writes none back.
    /// </summary>
    public class ConfigCtrl_MXAI : UserControl
    {
        private readonly SettingsDictionary _settings;
        private readonly int _processorId;

        public ConfigCtrl_MXAI(SettingsDictionary settings, int numChannels, int processorId)
        {
            DebugUtil.Assert(null != settings, "ConfigCtrl_MXAI settings == null");
            _settings = settings;
            _processorId = processorId;
            Size = new Size(385, 380);
        }

        public void WriteSettings()
        {
        }
    }
}
