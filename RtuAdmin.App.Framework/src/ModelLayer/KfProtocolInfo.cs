/*
 * Configuration section giving the paths and download efficiency for one protocol; Cp30UpdaterInfo
 * forwards to it once it is set as the protocol being used.
 */
using System.Configuration;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class KfProtocolInfo : ConfigurationSection, IProtocolDependentUpdaterInfo
    {
        /// <summary>
        /// The configuration key is DownloadTgzTargetPath, not the property name, so configuration
        /// files must use that key.
        /// </summary>
        [ConfigurationProperty("DownloadTgzTargetPath", DefaultValue = "usr/kingfisher/var/usr.tgz", IsRequired = false)]
        public string DownloadUsrTgzTargetPath
        {
            get { return (string)this["DownloadTgzTargetPath"]; }
            set { this["DownloadTgzTargetPath"] = value; }
        }

        /// <summary>
        /// The default of 10 makes Cp30UpdaterInfo report ten times the mode's typical download
        /// time.
        /// </summary>
        [ConfigurationProperty("FileDownloadEfficiency", DefaultValue = "10", IsRequired = false)]
        public double FileDownloadEfficiency
        {
            get { return (double) this["FileDownloadEfficiency"]; }
            set { this["FileDownloadEfficiency"] = value; }
        }

        [ConfigurationProperty("UpdaterAuditFilePath", DefaultValue = "usr/kingfisher/var/.update", IsRequired = false)]
        public string UpdaterAuditFilePath
        {
            get { return (string)this["UpdaterAuditFilePath"]; }
            set { this["UpdaterAuditFilePath"] = value; }
        }
    }
}
