namespace RtuAdmin.App.Framework.Config
{
    using System;
    using System.Configuration;

    /// <summary>
    /// The user's settings for one SeFTA server, keyed by the server's id.
    /// </summary>
    public sealed class SeFtaServerConfigElement : ConfigurationElement
    {
        [ConfigurationProperty("id", IsKey = true, IsRequired = true)]
        public Guid ID
        {
            get { return (Guid)this["id"]; }
            set { this["id"] = value; }
        }

        /// <summary>
        /// Whole days since 1 Jan 2010 UTC of the last save.
        /// </summary>
        [ConfigurationProperty("lastUpdated", DefaultValue = 0)]
        public int LastUpdated
        {
            get { return (int)this["lastUpdated"]; }
            set { this["lastUpdated"] = value; }
        }

        [ConfigurationProperty("rtus", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(SeFtaServerRtuCollection))]
        public SeFtaServerRtuCollection Rtus
        {
            get { return (SeFtaServerRtuCollection)base["rtus"]; }
        }
    }
}
