/*
 * Switches an RTU's communications analyser on or off for one slot and port, and turns the replies
 * into response objects. The constructor registers the instance with the protocol object as its
 * comms-analyser handler and sets the comms layer's monitoring function code to the analyser port
 * code. Request sends the set command and, only after a successful send, records the capture state
 * and the sent-message info. ProcessReply later builds a result according to the reply's function
 * code, copies the common receive details into it and hands it, together with the raw receive
 * data, to the callback set with SetResponseDelegate.
 */
using Zalnemex.Protocols.Kf.KFPackets;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// Requests KfCommsAnalyserDataArgs
    /// </summary>
    public class KfCommsAnalyser
    {
        private readonly KfProtocol _kf;

        public KfCommsAnalyser(KfProtocol kf)
        {
            _kf = kf;
            // Registration only happens when a protocol object is given; Request checks for null
            // itself and then simply returns false.
            if (_kf != null)
            {
                _kf.CommsAnalyserManager = this;
                _kf.Comm.MonitoringFuncCode = KFFuncCodes.FC_ZENBERO_COMMS_ANALYSER_PORT;
            }
        }
        public delegate void ResponseDelegate(KFResponseEventArgs args, KFRxEventArgs ex);
        protected ResponseDelegate _responseDelegate = null;

        public void ProcessReply(KFRxEventArgs ex)
        {
            KFResponseEventArgs responseEventArgs;

            // Only an acknowledgement or analyser data produce a parsed result; any other function
            // code is reported as TIMEOUT.
            switch (ex.FuncCode)
            {
                case KFFuncCodes.FC_ACKNOW:
                    responseEventArgs = ProcessAck(ex);
                    break;
                case KFFuncCodes.FC_ZENBERO_COMMS_ANALYSER_PORT:
                    responseEventArgs = ProcessSendCommsAnalyser(ex);
                    break;
                default:
                    responseEventArgs = new KFResponseEventArgs
                    {
                        KFProtocolResult = KFResult.TIMEOUT
                    };
                    break;
            }
            // Common receive details are copied into the result whichever branch built it, before
            // the callback fires.
            _kf.RxArgsIntoResponseArgs(responseEventArgs, ex);
            OnResponse(responseEventArgs, ex);
        }

        /// <summary>
        /// Request that RTU switch on/off analyser for particular slot/port.
        /// </summary>
        /// <param name="analyserOn">
        /// On/off switch
        /// </param>
        /// <param name="slot"></param>
        /// <param name="port"></param>
        /// <returns>Whether the comms manager sent the message ok.</returns>
        public bool Request(bool analyserOn, byte slot, byte port)
        {
            var sentMsgInfo = new SentMsgInfo
            {
                FuncCode = KFFuncCodes.FC_ZENBERO_SET_COMMS_ANALYSER
            };

            var set = new KfSetCommsAnalyserArgs {AnalyserOn = analyserOn, Slot = slot, Port = port};
            var b = set.ToBytes();
            // The checks short-circuit left to right, so with no protocol or comms layer nothing
            // is sent, false is returned and the capture flag stays as it was.
            if ((_kf != null) && (_kf.Comm != null) && (_kf.Comm.SendMessage(KFFuncCodes.FC_ZENBERO_SET_COMMS_ANALYSER, b)))
            {
                // The capture flag and sent-message info change only once the send has succeeded.
                _kf.isCapturing = analyserOn;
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

        protected virtual void OnResponse(KFResponseEventArgs e, KFRxEventArgs ex)
        {
            if (_responseDelegate != null)
            {
                _responseDelegate(e, ex);
            }
        }

        /// <summary>
        /// Any receive result other than OnTime becomes TIMEOUT.
        /// </summary>
        private KFResponseEventArgs ProcessAck(KFRxEventArgs ex)
        {
            var responseEventArgs = new KFSimpleAckEventArgs();

            if (ex.Result == RxResult.OnTime)
            {
                responseEventArgs.KFProtocolResult = KFResult.OK;
            }
            else
            {
                responseEventArgs.KFProtocolResult = KFResult.TIMEOUT;
            }

            return responseEventArgs;
        }

        
        private KFResponseEventArgs ProcessSendCommsAnalyser(KFRxEventArgs ex)
        {
            var args = new KfCommsAnalyserDataArgs();

            if (ex.Result == RxResult.OnTime)
            {
                // A reply that arrived on time but is too short to parse is an ERROR rather than a
                // timeout.
                if (args.HasEnoughBytes(ex.Data))
                {
                    args.FromBytes(ex.Data);
                    args.KFProtocolResult = KFResult.OK;
                }
                else
                {
                    args.KFProtocolResult = KFResult.ERROR;
                }
            }
            else
            {
                args.KFProtocolResult = KFResult.TIMEOUT;
            }

            return args;
        }
    }
}
