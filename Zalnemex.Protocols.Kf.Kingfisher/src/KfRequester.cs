using Zalnemex.Protocols.Kf.KFPackets;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// If it is just a standard check for a parameterless/file 
    /// reply in a reply message, use this handler.
    /// </summary>
    public class KfRequester
    {
        private readonly KfProtocol _kf;
        private KFFuncCodes _funcCode;

        /// <summary>
        /// Registering replaces any previous requester on the protocol, so only the latest one gets
        /// replies.
        /// </summary>
        public KfRequester( KFFuncCodes funcCode, KfProtocol kf)
        {
            _kf = kf;
            _funcCode = funcCode;
            _kf.RequesterManager = this;
        }

        public KFFuncCodes FuncCode
        {
            get { return _funcCode; }
            set { _funcCode = value; }
        }

        public delegate void ResponseDelegate(KFResponseEventArgs args, KFFuncCodes replyCode);
        protected ResponseDelegate _responseDelegate = null;

        /// <summary>
        /// Any on-time reply counts as OK whatever its function code or data; the reply code goes
        /// to the callback so the caller can check it.
        /// </summary>
        public void ProcessReply(KFRxEventArgs ex)
        {
            var args = new KFResponseEventArgs();
            _kf.RxArgsIntoResponseArgs(args, ex);
            var bytes = ex.Data;

            if (args.CommResult != RxResult.OnTime)
            {
                args.KFProtocolResult = KFResult.TIMEOUT;
            }
            else
            {
                args.KFProtocolResult = KFResult.OK;
            }
            OnResponse(args, ex.FuncCode);
        }

        /// <summary>
        /// Sends the given bytes with this requester's function code.
        /// </summary>
        /// <param name="b">bytes</param>
        /// <returns>Whether the comms manager sent the message ok.</returns>
        public bool Request(byte[] b)
        {
            var sentMsgInfo = new SentMsgInfo
            {
                FuncCode = _funcCode
            };

            // Uses the current FuncCode, which can be changed after construction through the
            // property.
            if (_kf.Comm.SendMessage(_funcCode, b))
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

        protected virtual void OnResponse(KFResponseEventArgs e, KFFuncCodes responseFuncCode)
        {
            if (_responseDelegate != null)
            {
                _responseDelegate(e, responseFuncCode);
            }
        }
    }
}
