namespace RtuAdmin.App.Framework.Config
{
    using System.Configuration;

    /// <summary>
    /// The "SeFTA" section of the user configuration: the user's settings for each SeFTA server.
    /// </summary>
    public sealed class SeFtaConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("servers", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(SeFtaServerCollection))]
        public SeFtaServerCollection Servers
        {
            get { return (SeFtaServerCollection)base["servers"]; }
        }
    }
}
