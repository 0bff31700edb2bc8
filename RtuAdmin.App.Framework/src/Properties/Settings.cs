namespace RtuAdmin.App.Framework.Properties
{
    using System.Configuration;

    /// <summary>
    /// The framework's user settings.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        /// <summary>
        /// The folder the last service report was saved to.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PreviousServiceReportPath
        {
            get { return (string)this["PreviousServiceReportPath"]; }
            set { this["PreviousServiceReportPath"] = value; }
        }
    }
}
