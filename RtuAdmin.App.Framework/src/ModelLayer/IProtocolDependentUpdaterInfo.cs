/*
 * Three optional updater settings, each with a configuration default; the FileDownloadEfficiency
 * default "1.0" is written as a string for a double property.
 */
using System.Configuration;
using System.Xml.Serialization;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IProtocolDependentUpdaterInfo
    {
        /// <summary>
        /// The configuration key is DownloadTgzTargetPath, which differs from the property name.
        /// </summary>
        [ConfigurationProperty("DownloadTgzTargetPath", IsRequired = false, DefaultValue = "/tmp/usr.tgz")]
        string DownloadUsrTgzTargetPath { get; set; }

        [ConfigurationProperty("FileDownloadEfficiency", DefaultValue = "1.0", IsRequired = false)]
        double FileDownloadEfficiency { get; set; }

        [ConfigurationProperty("UpdaterAuditFilePath", IsRequired = false, DefaultValue = "/tmp/.update")]
        string UpdaterAuditFilePath { get; set; }
    }
}
