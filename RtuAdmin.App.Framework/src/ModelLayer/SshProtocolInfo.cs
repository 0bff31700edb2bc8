/*
 * Configuration section for SSH-based updates. It holds the target path for a downloaded archive,
 * a download efficiency factor and the path of the updater's audit file. Each setting is read and
 * written through the section's indexer and falls back to its declared default when absent.
 * Authorisation is an ordinary property and is not one of the configuration properties.
 */
using System.Configuration;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Parameters;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class SshProtocolInfo : ConfigurationSection, IProtocolDependentUpdaterInfo
    {
        public SshProtocolInfo()
        {
            // Authorisation is never null, because the constructor always gives it a new
            // credentials object.
            Authorisation = new SshUserNameAndPassword();
        }

        public SshUserNameAndPassword Authorisation { get; private set; }

        [ConfigurationProperty("DownloadTgzTargetPath", DefaultValue = "/tmp/usr.tgz", IsRequired = false)]
        public string DownloadUsrTgzTargetPath
        {
            get { return (string) this["DownloadTgzTargetPath"]; }
            set { this["DownloadTgzTargetPath"] = value; }
        }

        [ConfigurationProperty("FileDownloadEfficiency", DefaultValue = "1.0", IsRequired = false)]
        public double FileDownloadEfficiency
        {
            get { return (double) this["FileDownloadEfficiency"]; }
            set { this["FileDownloadEfficiency"] = value; }
        }

        [ConfigurationProperty("UpdaterAuditFilePath", DefaultValue = "/tmp/.update", IsRequired = false)]
        public string UpdaterAuditFilePath
        {
            get { return (string) this["UpdaterAuditFilePath"]; }
            set { this["UpdaterAuditFilePath"] = value; }
        }
    }
}
