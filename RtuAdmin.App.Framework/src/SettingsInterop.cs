/*
 * Exposes the saved previous service-report path through ISettings by reading and writing
 * Settings.Default. A change is persisted only when Save is called.
 */
using System.Windows.Forms;
using RtuAdmin.App.Framework.Properties;

namespace RtuAdmin.App.Framework
{
    public class SettingsInterop : ISettings
    {
        public string PreviousServiceReportPath
        {
            get { return Settings.Default.PreviousServiceReportPath; }
            set { Settings.Default.PreviousServiceReportPath = value; }
        }

        public void Save()
        {
            Settings.Default.Save();
        }
    }
}
