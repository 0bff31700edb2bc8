/*
 * Asks an RTU for the communication statistics of a given RTU address and decodes the reply into
 * transmit and receive counters. Request sends the address as two most-significant-first bytes and
 * records the sent-message info when the send succeeds. ProcessReply fills a fresh result with the
 * common receive details, validates the reply, decodes the counters and passes the result to the
 * callback set with SetResponseDelegate. The constructor registers the instance as the protocol's
 * comm-stats handler, so the protocol object must not be null.
 */
using System;
using Zalnemex.Protocols.Kf.KFPackets;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// Requests KFSendRtuCommStatsArgs
    /// </summary>
    public class KfReqRtuCommStats
    {
        private readonly KfProtocol _kf;

        public KfReqRtuCommStats(KfProtocol kf)
        {
            _kf = kf;
            _kf.RequestRtuCommStatsManager = this;
        }

        public delegate void ResponseDelegate(KFSendRtuCommStatsArgs args);
        protected ResponseDelegate _responseDelegate = null;

        public void ProcessReply(KFRxEventArgs ex)
        {
            var args = new KFSendRtuCommStatsArgs();
            _kf.RxArgsIntoResponseArgs(args, ex);

            var bytes = ex.Data;
            // Checks run in order: not on time gives TIMEOUT, another function code gives UNKNOWN,
            // fewer than 18 bytes gives ERROR, and only then are the counters decoded.
            if (args.CommResult != RxResult.OnTime)
            {
                args.KFProtocolResult = KFResult.TIMEOUT;
            }
            else if (ex.FuncCode != KFFuncCodes.FC_ZENBERO_COMMS_STATUS_PORT) //235
            {
                args.KFProtocolResult = KFResult.UNKNOWN;
            }
            else if (bytes.Length < 18) //2bytes address + 16bytes data = 18
            {
                args.KFProtocolResult = KFResult.ERROR;
            }
            else
            {
                // Fields arrive most significant byte first, so each field's bytes are reversed
                // before BitConverter reads them in the byte order of a little-endian machine;
                // leading bytes 0x01 0x02 give address 258.
                var addressBytes = new byte[2];
                addressBytes[0] = bytes[1];
                addressBytes[1] = bytes[0];

                // After the 2-byte address come four 32-bit counters at offsets 2, 6, 10 and 14:
                // transmits succeeded and failed, then receives succeeded and failed.
                var txSucceededBytes = new byte[4];
                txSucceededBytes[0] = bytes[5];
                txSucceededBytes[1] = bytes[4];
                txSucceededBytes[2] = bytes[3];
                txSucceededBytes[3] = bytes[2];

                var txFailedBytes = new byte[4];
                txFailedBytes[0] = bytes[9];
                txFailedBytes[1] = bytes[8];
                txFailedBytes[2] = bytes[7];
                txFailedBytes[3] = bytes[6];

                var rxSucceededBytes = new byte[4];
                rxSucceededBytes[0] = bytes[13];
                rxSucceededBytes[1] = bytes[12];
                rxSucceededBytes[2] = bytes[11];
                rxSucceededBytes[3] = bytes[10];

                var rxFailedBytes = new byte[4];
                rxFailedBytes[0] = bytes[17];
                rxFailedBytes[1] = bytes[16];
                rxFailedBytes[2] = bytes[15];
                rxFailedBytes[3] = bytes[14];

                args.CommStatsRtuAddress = BitConverter.ToUInt16(addressBytes, 0);
                args.TxSucceeded = BitConverter.ToUInt32(txSucceededBytes, 0);
                args.TxFailed = BitConverter.ToUInt32(txFailedBytes, 0);
                args.RxSucceeded = BitConverter.ToUInt32(rxSucceededBytes, 0);
                args.RxFailed = BitConverter.ToUInt32(rxFailedBytes, 0);
                args.KFProtocolResult = KFResult.OK;
            }
            // The callback fires for every outcome, so handlers must check KFProtocolResult before
            // reading the counters.
            OnResponse(args);
        }

        /// <summary>
        /// Sends a request for the comm stats of the given RTU address.
        /// </summary>
        /// <param name="rtuAddress">RTU address</param>
        /// <returns>Whether the comms manager sent the message ok.</returns>
        public bool Request(ushort rtuAddress)
        {
            var sentMsgInfo = new SentMsgInfo
            {
                FuncCode = KFFuncCodes.FC_ZENBERO_REQ_RTU_COMM_STATS
            };

            // On a little-endian machine GetBytes puts the low byte first, so swapping sends 258
            // as 0x01 0x02.
            var address = BitConverter.GetBytes(rtuAddress);
            var b = new[] {address[1], address[0]};

            // Sent-message info is recorded only when the send succeeds.
            if (_kf.Comm.SendMessage(KFFuncCodes.FC_ZENBERO_REQ_RTU_COMM_STATS, b))
            {
                _kf.SentMessageInfo = sentMsgInfo;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the call-back for when a response is received.
        /// </summary>
        /// <param name="deleg"></param>
        public void SetResponseDelegate(ResponseDelegate deleg)
        {
            _responseDelegate = deleg;
        }

        protected virtual void OnResponse(KFSendRtuCommStatsArgs e)
        {
            if (_responseDelegate != null)
            {
                _responseDelegate(e);
            }
        }
    }
}
