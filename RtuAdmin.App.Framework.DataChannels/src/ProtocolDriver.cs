/*
 * Pairs a data stream with a data channel supplied at construction; neither property can be
 * changed afterwards.
 */
namespace RtuAdmin.App.Framework.DataChannels
{
    public class ProtocolDriver : IProtocolDriver
    {
        public ProtocolDriver(IDataStream dataStream, IDataChannel dataChannel)
        {
            DataStream = dataStream;
            DataChannel = dataChannel;
        }

        public IDataStream DataStream { get; private set; }
        public IDataChannel DataChannel { get; private set; }
    }
}
