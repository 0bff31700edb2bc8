using RtuAdmin.App.Framework;

namespace RtuAdmin.App
{
    /// <summary>
    /// The address, serial port and speed last used to reach an RTU, kept in the user settings so
    /// the connection dialogs offer them again.
    /// </summary>
    public class AppConnectionSettings : IConnectionSettings
    {
        public string PreviousRtuIpAddress
        {
            get { return Properties.Settings.Default.PreviousRtuIpAddress; }
            set { Properties.Settings.Default.PreviousRtuIpAddress = value; }
        }

        public string PreviousRtuComPort
        {
            get { return Properties.Settings.Default.PreviousRtuComPort; }
            set { Properties.Settings.Default.PreviousRtuComPort = value; }
        }

        public int PreviousRtuComSpeed
        {
            get { return Properties.Settings.Default.PreviousRtuComSpeed; }
            set { Properties.Settings.Default.PreviousRtuComSpeed = value; }
        }
    }

    public class AppConnectionSettingsFactory : IFactory<IConnectionSettings>
    {
        public IConnectionSettings Create(object param = null)
        {
            return new AppConnectionSettings();
        }
    }
}
