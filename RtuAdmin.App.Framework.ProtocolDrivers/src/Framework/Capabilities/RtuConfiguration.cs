namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities
{
    /// <summary>
    ///     Represents a version 4.1 or later Toolkit RTU Configuration yaml file.
    ///     
    ///     Only the branches of the yaml file structure that the application use are
    ///     loaded. These are:
    ///         Product/Firmware
    ///         Capabilities
    /// </summary>
    public class RtuConfiguration
    {
        /// <summary>
        /// Both branches are created so they stay non-null when absent from the YAML.
        /// </summary>
        public RtuConfiguration()
        {
            Firmware = new RtuFirmwareInfo();
            Capabilities = new RtuCapabilities();
        }

        public RtuFirmwareInfo Firmware { get; set; }
        public RtuCapabilities Capabilities { get; set; }
    }
}
