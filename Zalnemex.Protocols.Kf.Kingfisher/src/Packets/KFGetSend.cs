/*
 * Shared base for one request and reply exchange with an RTU. Get sends the request under the get
 * code and, only if sending succeeds, registers it as the protocol's last sent message. The reply
 * comes back through ProcessResponse, which builds an ArgClass, classifies the result and raises
 * KFResponse. The checks run in order: a failed receive, a function code other than the expected
 * reply code, too few bytes, and only then parsing.
 */
using System;

using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher.Packets
{
    public class KFGetSend<ArgClass> where ArgClass : KFResponseEventArgs, new()
    {
        // member variables
        private KfProtocol _kf = null;
        private readonly KFFuncCodes _getCode = KFFuncCodes.alllParam;
        private readonly KFFuncCodes _sendCode = KFFuncCodes.alllParam;
        /// <summary>
        /// One record reused for every request this instance sends; Get overwrites its code and
        /// hands the same object to the protocol.
        /// </summary>
        readonly SentMsgInfo _sentMsgInfo = new SentMsgInfo();
        public event EventHandler<ArgClass> KFResponse;

        #region Constructors
        protected KFGetSend(KfProtocol kf, KFFuncCodes getCode, KFFuncCodes sendCode)
        {
            _kf = kf;
            _getCode = getCode;
            _sendCode = sendCode;
        }
        #endregion

        #region Methods

        protected bool Get(byte[] msg)
        {
            var b = false;

            if (_kf.Comm.SendMessage(_getCode, msg))
            {
                _sentMsgInfo.FuncCode = _getCode;
                _kf.SentMessageInfo = _sentMsgInfo;
                b = true;
            }

            return b;
        }

        private void OnKFResponse(ArgClass e)
        {
            // Copied to a local so a handler removed between the check and the call cannot leave
            // it null.
            var handler = KFResponse;
            if (handler != null) handler(this, e);
        }

        public void ProcessResponse(KFRxEventArgs ex)
        {
            var args = new ArgClass();
            args.CommResult = ex.Result;
            args.InitiatingRTU = ex.InitiatingRtu;
            args.Address = ex.Address;
            args.Com = ex.Com;

            var grtuMessage = ex.Data;

            // Determine the result of the receive
            //see if the call has timed out or not (Result is RxResult)
            if (ex.Result != RxResult.Okay)
            {
                args.KFProtocolResult = KFResult.ErrorCommunications;
            }
            //See if the result is the correct type as indicated by the Functional code (FuncCode is a KFFuncCodes type)
            else if (ex.FuncCode != _sendCode)
            {
                args.KFProtocolResult = KFResult.ErrorBadResponse;
            }
            else if (!args.HasEnoughBytes(grtuMessage))
            {
                args.KFProtocolResult = KFResult.ErrorSize;
            }
            else
            {
                args.FromBytes(grtuMessage);
                args.KFProtocolResult = KFResult.OK;
            }

            OnKFResponse(args);
        }

        #endregion
    }
}
