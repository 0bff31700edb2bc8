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
            // Unlike the analyser, this constructor requires a non-null protocol.
            _kf.RequestRtuCommStatsManager = this;
        }

        public delegate void ResponseDelegate(KFSendRtuCommStatsArgs args);
        protected ResponseDelegate _responseDelegate = null;

        public void ProcessReply(KFRxEventArgs ex)
        {
            var args = new KFSendRtuCommStatsArgs();
            _kf.RxArgsIntoResponseArgs(args, ex);

            var bytes = ex.Data;
            // Reads CommResult from the args after RxArgsIntoResponseArgs has copied the receive
            // details into them.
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
                // Bytes are reversed so BitConverter reads the big-endian fields on a
                // little-endian host, e.g. 00 01 gives address 1.
                var wkshorttemp = new byte[2];
                wkshorttemp[0] = bytes[1];
                wkshorttemp[1] = bytes[0];

                var wkintegertemp = new byte[4];
                wkintegertemp[0] = bytes[5];
                wkintegertemp[1] = bytes[4];
                wkintegertemp[2] = bytes[3];
                wkintegertemp[3] = bytes[2];

                var dwtemp = new byte[4];
                dwtemp[0] = bytes[9];
                dwtemp[1] = bytes[8];
                dwtemp[2] = bytes[7];
                dwtemp[3] = bytes[6];

                var dwrtemp = new byte[4];
                dwrtemp[0] = bytes[13];
                dwrtemp[1] = bytes[12];
                dwrtemp[2] = bytes[11];
                dwrtemp[3] = bytes[10];

                var dwr3Temp = new byte[4];
                dwr3Temp[0] = bytes[17];
                dwr3Temp[1] = bytes[16];
                dwr3Temp[2] = bytes[15];
                dwr3Temp[3] = bytes[14];

                args.CommStatsRtuAddress = BitConverter.ToUInt16(wkshorttemp, 0);
                args.TxSucceeded = BitConverter.ToUInt32(wkintegertemp, 0);
                args.TxFailed = BitConverter.ToUInt32(dwtemp, 0);
                args.RxSucceeded = BitConverter.ToUInt32(dwrtemp, 0);
                args.RxFailed = BitConverter.ToUInt32(dwr3Temp, 0);
                args.KFProtocolResult = KFResult.OK;
            }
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

            // The address is sent high byte first, e.g. 0x0102 is sent as 01 02, which assumes a
            // little-endian host.
            var address = BitConverter.GetBytes(rtuAddress);
            var b = new[] {address[1], address[0]};

            // A null Comm here throws, where the analyser and file requests would return false.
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
