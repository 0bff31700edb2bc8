namespace RtuAdmin.App.Framework.Config
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Whether the user connects to one RTU through its SeFTA server.
    /// </summary>
    public sealed class SeFtaServerRtuConfigElement : ConfigurationElement
    {
        [ConfigurationProperty("id", IsKey = true, IsRequired = true)]
        public Guid ID
        {
            get { return (Guid)this["id"]; }
            set { this["id"] = value; }
        }

        [ConfigurationProperty("use", DefaultValue = false)]
        public bool Use
        {
            get { return (bool)this["use"]; }
            set { this["use"] = value; }
        }
    }
}
