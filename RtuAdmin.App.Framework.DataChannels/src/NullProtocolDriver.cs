/*
 * Protocol driver made of a NullDataStream and a NullDataChannel, both created in the constructor;
 * the logger goes only to the channel.
 */
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataChannels
{
    public class NullProtocolDriver : IProtocolDriver
    {
        public NullProtocolDriver(ILogger logger)
        {
            DataStream = new NullDataStream();
            DataChannel = new NullDataChannel(logger);
        }

        public IDataStream DataStream { get; private set; }
        public IDataChannel DataChannel { get; private set; }
    }
}
