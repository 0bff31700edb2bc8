namespace RtuAdmin.App.Framework.DataChannels
{
    // supply/service (protocol driver) managing transaction channel
    public interface IProtocolDriver
    {
        /// <summary>
        /// The stream the driver uses to reach the device.
        /// </summary>
        IDataStream DataStream { get; }

        /// <summary>
        /// The channel whose transactions this driver serves.
        /// </summary>
        IDataChannel DataChannel { get; }
    }
}
