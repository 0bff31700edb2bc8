using System.IO.Ports;

using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// This class only contains information used to parse a message to be processed.
    /// </summary>
    public class MessageToProcessData
    {
        /// <summary>
        /// Plain data holder for a message waiting to be sent and processed.
        /// </summary>
        public KFFuncCodes FuncCode;
        public int MsgNumber;
        public byte[] MsgData;

        public MessageToProcessData(KFFuncCodes funcCode, int msgNumber, byte[] msgData)
        {
            FuncCode = funcCode;
            MsgNumber = msgNumber;
            MsgData = msgData;
        }
    } //End of MessageToProcessData class
}
