/*
 * Bundles the RTU's policy cipher file with its configuration file and decodes the configuration
 * on demand. RtuHasDataFolder is true only for a non-empty configuration file. When it is true,
 * Configuration deserializes the file again on each read; otherwise it returns a new empty
 * RtuConfiguration. RtuFirmwareInfo carries product, build number and info version strings, each
 * starting empty.
 */
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework
{
    public class RtuConfigurationData
    {
        public RtuConfigurationData(IFile file)
        {
            PolicyCipherFile = file;
            // A zero-length in-memory file with an empty name, so a new instance reports no data
            // folder.
            ConfigurationFile = new FileInMemory(new byte[0], "");
        }

        public bool RtuHasDataFolder => ConfigurationFile != null && ConfigurationFile.Length > 0;

        public IFile ConfigurationFile { get; private set; }
        public IFile PolicyCipherFile { get; private set; }

        public RtuConfiguration Configuration
        {
            get
            {
                if (!RtuHasDataFolder)
                {
                    return new RtuConfiguration();
                }

                return new RtuConfigurationDeserializer().Deserialize(ConfigurationFile.ReadAllText());
            }
        }
    }

    public class RtuFirmwareInfo
    {
        public RtuFirmwareInfo()
        {
            Product = "";
            BuildNumber = "";
            InfoVersion = "";
        }

        public string Product { get; set; }
        public string BuildNumber { get; set; }
        public string InfoVersion { get; set; }
    }
}
