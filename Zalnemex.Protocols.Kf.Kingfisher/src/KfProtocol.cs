/*
 * Builds KF request frames, sends them through a KfComm, and turns the replies it raises back into
 * typed event arguments and public events. Each request method encodes its payload and sends it.
 * Only when the send succeeds does it store a SentMsgInfo holding the function code it used, in a
 * single pending slot shared by all requests. RxResponse is subscribed to KfComm.KFRxMessage and
 * uses that stored code, not the received one, to pick a Process* method or a helper manager; it
 * then clears the slot unless the request was RTU discovery. Most Process* methods check the comm
 * result, then the reply's function code, then its length, decode big-endian fields and raise
 * their event with a KFResult. Only one request can be awaited at a time, because a second
 * successful send overwrites the slot.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// KfProtocol Class
    /// 
    /// Layer joining transmission comms layer (KfComm) to the applications needs
    /// 
    /// Has all KF2 message IDs of requests (prefix Reg) and responses (prefix 'On', suffix 'Response').
    /// 
    /// Register* functions get a request message build and routed to transmission comms layer for transmission.
    /// 
    /// Registering gets a structure to store details of the 'Reg' sent request in order to link it,
    /// via the requests Msg Id (which also is included in the response and allows for link reconstruction),
    /// to the raw received response.
    /// 
    /// RxResponse() in this file constructs a typed response object and routes it to the callback created in Register* to
    /// deal with the response to the relevant request.
    /// </summary>
	public class KfProtocol : IDisposable
	{        
        //--------------------VARIABLES FOR EVENTS-------------------------------------------------//
        #region Public events

        public event EventHandler<KFReqModuleInfoEventArgs> KFReqModuleInfoResponse;
        /// <summary>
        /// Each of these events is raised by its On* method at the end of the matching Process*
        /// method, whatever the outcome, so subscribers must check KFProtocolResult before reading
        /// any decoded field.
        /// </summary>
        public event EventHandler<KFReqIOValuesEventArgs> KFReqIOValuesResponse;
        public event EventHandler<KFResponseEventArgs> KFSendIOValuesResponse;
        public event EventHandler<KFResponseEventArgs> KFSetRTUClockResponse;
        public event EventHandler<KFSendMultiDataArgs> KFGetMultiDataResponse;
        public event EventHandler<KFStatusEventArgs> KFReqRTUStatusResponse;
        public event EventHandler<KFReqRTUStatisticsEventArgs> KFReqRTUStatisticsResponse;
        public event EventHandler<KFSendEventLogNewEventArgs> KFGetEventLogNewResponse;
        /// <summary>
        /// The start and more event-log replies share one argument type, filled by
        /// FillInKFSendEventsEventArgs.
        /// </summary>
        public event EventHandler<KFSendEventsEventArgs> KFGetEventsStartResponse;

        public event EventHandler<KFSendEventsEventArgs> KFGetEventsMoreResponse;
        public event EventHandler<KFResponseEventArgs> KFClearEventLogResponse;
        /// <summary>
        /// Raised with a KFSendNumberEventArgs instance; handlers receive it as KFResponseEventArgs
        /// and must cast to read Number.
        /// </summary>
        public event EventHandler<KFResponseEventArgs> KFSendEventLogIndexResponse;
        /// <summary>
        /// Also raised with a KFSendNumberEventArgs instance that needs a cast to reach Number.
        /// </summary>
        public event EventHandler<KFResponseEventArgs> KFSendEventNumResponse;
        public event EventHandler<KFResponseEventArgs> KFRestartRTUResponse;
        /// <summary>
        /// The reply to a file request arrives as a send-file frame, hence the KFSendFileEventArgs
        /// type.
        /// </summary>
        public event EventHandler<KFSendFileEventArgs> KFRequestFileResponse;
        /// <summary>
        /// Raised when a positive ack answers a SendFile request.
        /// </summary>
        public event EventHandler<KFSimpleAckEventArgs> KFSendFileResponse;

        #endregion

        //--------------------VARIABLES------------------------------------------------------------//
        #region Public variables

        public KfCommsAnalyser      CommsAnalyserManager        = null;
  
	    /// <summary>
	    /// Only consulted when no request is pending: true hands every such frame to
	    /// CommsAnalyserManager, false logs a warning and drops it.
	    /// </summary>
	    public bool                 isCapturing                 = false;
        /// <summary>
        /// Created in the constructor with this instance; RxResponse passes event-log get and send
        /// replies to it whole.
        /// </summary>
        public Packets.KF2EventLogGetSend          KF2EventLog = null;
        /// <summary>
        /// Also created in the constructor; receives replies to program-control requests.
        /// </summary>
        public Packets.ProgramControlGetSend ProgramControl = null;
        /// <summary>
        /// These four managers start null and must be assigned by the caller; while one is null,
        /// RxResponse drops the frames routed to it without logging.
        /// </summary>
        public KfReqFile            RequestFileManager          = null;
        public KfReqRtuCommStats    RequestRtuCommStatsManager  = null;
        /// <summary>
        /// Catches replies for function codes that have no case in RxResponse's switch, but only
        /// when its own FuncCode equals the pending request's code.
        /// </summary>
        public KfRequester          RequesterManager            = null;
        public KfSendFile           SendFileManager             = null;
        #endregion

        #region Private variables

        /// <summary>
        /// Both sink for sent frames and source of received ones; RxResponse stays subscribed to
        /// whichever instance this holds.
        /// </summary>
        private KfComm _kfComm;
        private readonly ILogger _logger;
        /// <summary>
        /// The one pending-request slot. Request methods set it only after SendMessage succeeds.
        /// RxResponse clears it on the next frame, except during discovery, and
        /// OnDiscoveryCompleted clears a pending discovery; while it is null, every received frame
        /// is unsolicited.
        /// </summary>
        private SentMsgInfo _sentMsgInfo;

        #endregion

		//--------------------PROPERTIES-----------------------------------------------------------//
		#region Public properties

        public KfComm Comm
        {
            // Replacing Comm moves the RxResponse subscription made in the constructor to the new KfComm.
            // Dispose unsubscribes from whichever KfComm is current at that time.
            get { return this._kfComm; }
            set
            {
                if (this._kfComm != null) this._kfComm.KFRxMessage -= new EventHandler<KFRxEventArgs>(RxResponse);
                this._kfComm = value;
                if (this._kfComm != null) this._kfComm.KFRxMessage += new EventHandler<KFRxEventArgs>(RxResponse);
            }
        }

        /// <summary>
        /// Gives direct access to the pending slot; assigning it changes how the next received
        /// frame is routed, and null makes that frame unsolicited.
        /// </summary>
        public SentMsgInfo SentMessageInfo
        {
            get { return this._sentMsgInfo; }
            set { this._sentMsgInfo = value; }
        }

        #endregion

		//-------------------FUNCTIONS-------------------------------------//
		#region Public functions

        public KfProtocol(KfComm comm, ILogger logger)
		{
			//cache the passed in reference to the kf2 Com object
			_kfComm = comm;
			// comm is dereferenced right below and logger on every received frame, so both must be
			// non-null.
			_logger = logger;

			//wire up handler to receive Rx messages
			_kfComm.KFRxMessage += new EventHandler<KFRxEventArgs>(RxResponse);
                
            #region 2014-12-09 - Left to add these Protocol level managers
            
            // Only these two helpers are built here, each given this instance; the manager fields
            // stay null until the caller sets them.
            KF2EventLog = new Packets.KF2EventLogGetSend(this);
            ProgramControl = new Packets.ProgramControlGetSend(this);

            #endregion

		}

		#region IDisposable Members
		/// <summary>
		/// Only removes the RxResponse subscription from the current Comm; nothing else is
		/// released.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// disposing is false only when called from the finalizer; there the KfComm may already
		/// have been finalized, so the handler is left alone.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// A fresh delegate still removes the earlier subscription because delegates compare
			// equal by target and method; removing one that is no longer there, as on a second
			// Dispose, does nothing.
			if (disposing)
			{
				//unregister handler
				_kfComm.KFRxMessage -= new EventHandler<KFRxEventArgs>(RxResponse);
			}
		}

		/// <summary>
		/// Calls Dispose(false), which does no work.
		/// </summary>
		~KfProtocol()
		{
			Dispose(false);
		}
		#endregion
		#endregion 

		#region Private functions

		/// <summary>
        /// This function is our interface with the Kf protocol.  When the Kings2 
		/// protocol receives a response, this function is called to interpret what 
		/// references are contained within the response.
		/// </summary>
		private void RxResponse(object obj, KFRxEventArgs e)
		{
            // Every frame is traced before routing, including unsolicited ones.
            _logger.LogBuffer(e.Data).Trace("Received");

            // Exceptions from decoding or from event subscribers are logged here and never
            // propagate back to KfComm's KFRxMessage raiser.
            try
            {
                // Routing depends on what was sent, not on what arrived; each Process* method
                // checks the received function code itself.
                if (_sentMsgInfo != null)
                {
                    // Copied before the slot may be cleared so the switch still sees the sent
                    // code.
                    KFFuncCodes FuncCode = _sentMsgInfo.FuncCode;
                    // Discovery can draw replies from several RTUs, so its slot stays set and each
                    // reply goes to ProcessReqRTUStatusResponse until OnDiscoveryCompleted clears
                    // it; any other request accepts one frame and then clears the slot.
                    if (_sentMsgInfo.FuncCode != Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_RTU_DISCOVERY_0XF5)
                        //Needs to stay for a while to take multiple responses
                        _sentMsgInfo = null; //Get ready for next message

                    switch (FuncCode)
                    {
                        #region Module Info Request
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_MODULE_INFO_0X87:
                            ProcessReqModuleInfoResponse(e);
                            break;
                        #endregion

                        #region Request I/O Values
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_REQ_CURRENT_IO_0X89:
                            ProcessReqIOValuesResponse(e);
                            break;
                        #endregion

                        #region Send I/O Values
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_SEND_CURRENT_IO_0X8A:
                            ProcessSendIOValuesResponse(e);
                            break;
                        #endregion

                        #region Get Multidata
                        // RegMultiData stores the TX code; the RX code shares the case so either
                        // stored code reaches the same decoder.
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_LIVE_RX_MULTI_DATA_0X11:
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_LIVE_TX_MULTI_DATA_0X10:
                            ProcessGetMultiDataResponse(e);
                            break;
                        #endregion

                        #region Get RTU Status
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_0XA2:
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_0X22:
                        // Discovery replies share the status decoder, which accepts both status
                        // answer codes.
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_RTU_DISCOVERY_0XF5:
                            ProcessReqRTUStatusResponse(e);
                            break;
                        #endregion

                        #region Request File
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_REQ_FILE_0X47:
                            ProcessRequestFileResponse(e);
                            break;
                        #endregion

                        #region Send File
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_SEND_FILE_0X46:
                            ProcessSendFileResponse(e);
                            break;

                        #endregion

                        #region Event log
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_0X50:
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_SEND_0X51:
                            // The whole receive args go to the helper built in the constructor;
                            // nothing is decoded here.
                            KF2EventLog.ProcessResponse(e);
                            break;
                        #endregion

                        #region Program Control
                        case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_PROGRAM_CONTROL_0X21:
                            ProgramControl.ProcessResponse(e);
                            break;
                        #endregion

                        #region Set RTU Clock
                        case KFFuncCodes.KF_FUNC_CODE_SET_RTU_CLOCK_0XA4:
                            ProcessSetRTUClockResponse(e);
                            break;
                        #endregion

                        #region Get RTU Statistics
                        case KFFuncCodes.KF_FUNC_CODE_REQ_STATISTICS_0XDC:
                            ProcessReqRTUStatisticsResponse(e);
                            break;
                        #endregion

                        #region Events
                        case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_0XD5:
                            ProcessGetEventsStart(e);
                            break;

                        case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_MORE_0XD6:
                            ProcessGetEventsMore(e);
                            break;

                        case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_CLEAR_0XD2:
                            ProcessClearEventLog(e);
                            break;

                        case KFFuncCodes.KF_FUNC_CODE_EVENT_COUNT_GET_0XD3:
                        case KFFuncCodes.KF_FUNC_CODE_EVENT_COUNT_SEND_0XD4:
                            ProcessSendEventNum(e);
                            break;

                        case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_INDEX_GET_0XF3:
                        case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_INDEX_SEND_0XF4:
                            ProcessSendEventLogIndex(e);
                            break;

                        case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_NEW_0XF0:
                            ProcessGetEventLogNew(e);
                            break;
                        #endregion

                        #region Restart RTU
                        case KFFuncCodes.KF_FUNC_CODE_RESTART_RTU_0X9E:
                        case KFFuncCodes.KF_FUNC_CODE_RESTART_RTU_WARM_0X9F:
                            ProcessRestartRTUResponse(e);
                            break;
                        #endregion

                        #region Send File manager
                        case KFFuncCodes.KF_FUNC_CODE_SEND_FILE_START_0XE0:
                        case KFFuncCodes.KF_FUNC_CODE_SEND_FILE_START_ANS_0XE1:
                        case KFFuncCodes.KF_FUNC_CODE_SEND_FILE_BLOCK_0XE2:
                        case KFFuncCodes.KF_FUNC_CODE_SEND_FILE_BLOCK_ANS_0XE3:
                            // Frames of a multi-step send-file exchange go to SendFileManager only
                            // if the caller has assigned it.
                            if (SendFileManager != null)
                            {
                                SendFileManager.ProcessReply(e);
                            }
                            break;
                        #endregion

                        #region Request File manager
                        case KFFuncCodes.KF_FUNC_CODE_REQ_FILE_START_0XE6:
                        case KFFuncCodes.KF_FUNC_CODE_REQ_FILE_START_ANS_0XE7:
                        case KFFuncCodes.KF_FUNC_CODE_REQ_FILE_BLOCK_0XE8:
                        case KFFuncCodes.KF_FUNC_CODE_REQ_FILE_BLOCK_ANS_0XE9:
                            // Frames of a multi-step file request exchange go to
                            // RequestFileManager only if it is assigned.
                            if (RequestFileManager != null)
                            {
                                RequestFileManager.ProcessReply(e);
                            }
                            break;
                        #endregion

                        #region Req CommIF stats
                        case KFFuncCodes.KF_FUNC_CODE_REQ_COMMIF_STATUS_GET_0XEA:
                        case KFFuncCodes.KF_FUNC_CODE_REQ_COMMIF_STATUS_SEND_0XEB:
                            // Comm-interface statistics replies are forwarded only when
                            // RequestRtuCommStatsManager is set.
                            if (RequestRtuCommStatsManager != null)
                            {
                                RequestRtuCommStatsManager.ProcessReply(e);
                            }
                            break;
                        #endregion

                        #region Comms Analyser
                        // A pending comms-analyser request routes here; unsolicited frames reach
                        // the same manager through the isCapturing branch below.
                        case KFFuncCodes.KF_FUNC_CODE_REQ_COMMS_ANLYSER_SEND_0XEC:
                            if (CommsAnalyserManager != null)
                            {
                                CommsAnalyserManager.ProcessReply(e);
                            }
                            break;
                        #endregion
                        default:
                            #region Default (is for all other custom requests and responses)
                            // Covers any other sent code, but only when RequesterManager exists
                            // and is set up for that same code; anything else is dropped without a
                            // log entry.
                            if (RequesterManager != null && FuncCode == RequesterManager.FuncCode)
                            {
                                RequesterManager.ProcessReply(e);
                            }
                            break;
                            #endregion
                    }
                }
                else
                {
                    // No request is pending: in capture mode the frame goes to the analyser, or is
                    // dropped silently if none is assigned.
                    if (isCapturing)
                    {
                        if (CommsAnalyserManager != null)
                        {
                            CommsAnalyserManager.ProcessReply(e);
                        }
                    }
                    else
                    {
                        _logger.Warn("Received an unsolicited message. Discarded.");                        
                    }  
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while processing received message.", ex);
            }
		}
		#endregion

		#region REQUEST MODULE INFO
		/// <summary>
		/// Rack and slot are cast to one byte each, so values above 255 wrap.
		/// </summary>
		public bool ReqModuleInfo(int rack, int slot)
		{
			byte[] bRackSlot = new byte[2];
			bRackSlot[0] = (byte)rack;
            bRackSlot[1] = (byte)slot;

            // Built before sending but stored only on success, so a failed send leaves any earlier
            // pending request in place and returns false.
            SentMsgInfo sentMessageInfo = new SentMsgInfo();
            sentMessageInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_MODULE_INFO_0X87;

			//write data to kf2 module
			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_MODULE_INFO_0X87, bRackSlot))
            {
                _sentMsgInfo = sentMessageInfo;
                return true;
            }

		    return false;
		}

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe on another thread between the
        /// null check and the call cannot turn it null.
        /// </summary>
        protected virtual void OnKFReqModuleInfoResponse(KFReqModuleInfoEventArgs e)
        {
            EventHandler<KFReqModuleInfoEventArgs> handler = KFReqModuleInfoResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Decodes a module-info answer into one ModuleInfoData. The checks run in order and the
        /// first failure sets the result, leaving the args without a module.
        /// </summary>
        private void ProcessReqModuleInfoResponse(KFRxEventArgs ex)
        {
            KFReqModuleInfoEventArgs ea = new KFReqModuleInfoEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;
			int responseRackNumber;
			int responseSlotNumber;

			// Any comm result other than an answer is reported as a transmit failure.
			if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
			else if (ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_MODULE_INFO_ANS_0X88)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
            }
            //23 bytes at least must be received.
			else if (rcvdData.Length < 23)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
            }
			else
			{
			    responseRackNumber = rcvdData[0];
			    responseSlotNumber = rcvdData[1];

                var m = new ModuleInfoData();

			    // The serial number occupies bytes 2..5 with the most significant byte first;
			    // reversing them lets BitConverter read it on a little-endian host, e.g. 00 00 01
			    // 02 gives 258.
			    byte[] tempSerialNumberData = {rcvdData[5], rcvdData[4], rcvdData[3], rcvdData[2]};

			    m.serialNumber = BitConverter.ToInt32(tempSerialNumberData, 0);

                // Bytes 6 and 7 are passed in received order, unlike the serial number, so byte 6
                // is the low byte on a little-endian host: 10 00 gives 16.
                byte[] tempMinScanData = {rcvdData[6], rcvdData[7]};

			    m.minScanTime = BitConverter.ToInt16(tempMinScanData, 0);
			    m.cardID = rcvdData[8];

			    // Hardware version bytes 9..11 become a dotted string, e.g. 1, 4 and 0 give 1.4.0;
			    // software bytes 12..14 follow the same pattern below.
			    int tempMaj = Convert.ToInt16(rcvdData[9]);
			    int tempMin = Convert.ToInt16(rcvdData[10]);
			    int tempMic = Convert.ToInt16(rcvdData[11]);
			    m.hwVersion = string.Format("{0}.{1}.{2}", tempMaj, tempMin, tempMic);

                int softMaj = Convert.ToInt16(rcvdData[12]);
                int softMin = Convert.ToInt16(rcvdData[13]);
                int softMic = Convert.ToInt16(rcvdData[14]);
                m.swVersion = String.Format("{0}.{1}.{2}", softMaj, softMin, softMic);

                // Packs software major and minor into one number as major * 256 + minor, e.g. 2
                // and 5 give 517; the micro byte is not included.
                m.mc30SwVersion = (softMin + softMaj * 256);

                // Bytes 15..22 each hold one count; byte 22 is the last field, which is why at
                // least 23 bytes are required.
                m.numAnIn = Convert.ToInt16(rcvdData[15]);
                m.numAnOut = Convert.ToInt16(rcvdData[16]);
                m.numDigIn = Convert.ToInt16(rcvdData[17]);
                m.numDigOut = Convert.ToInt16(rcvdData[18]);
                m.numOption = Convert.ToInt16(rcvdData[19]);
                m.numEthernet = Convert.ToInt16(rcvdData[20]);
                m.numSerial = Convert.ToInt16(rcvdData[21]);
                m.numUSB = Convert.ToInt16(rcvdData[22]);

                ea.AddModule(m);
                
                ea.KFProtocolResult = KFResult.KF_RESULT_OK;
            }

			OnKFReqModuleInfoResponse(ea);
		}
		#endregion

		#region REQUEST IO VALUES
		/// <summary>
		/// Not all of the IO can be requested at a time, only 16 values.
		/// </summary>
        public bool RegIOValues(int rackNo, int slotNo, int startIndex, int numberOfPoints)
		{
			// Four one-byte fields: rack, slot, first point index and point count, each cast to a
			// byte.
			byte[] databuff = new byte[4];

			databuff[0] = (byte)rackNo;
			databuff[1] = (byte)slotNo;
			databuff[2] = (byte)startIndex;
			databuff[3] = (byte)numberOfPoints;

            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_REQ_CURRENT_IO_0X89;

			//write data to kf2 module
            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_REQ_CURRENT_IO_0X89, databuff))
            {
			    _sentMsgInfo = sentMsgInfo;
                return true;
            }

		    return false;
		}

        protected virtual void OnKFReqIOValuesResponse(KFReqIOValuesEventArgs e)
        {
            EventHandler<KFReqIOValuesEventArgs> handler = KFReqIOValuesResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The reply has a 4-byte header echoing rack, slot, start index and count, then 12 bytes
        /// per point.
        /// </summary>
        private void ProcessReqIOValuesResponse(KFRxEventArgs ex)
        {
            KFReqIOValuesEventArgs ea = new KFReqIOValuesEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;
			int responseRackNumber;
			int responseSlotNumber;
			int responseStartIndex;
			int responseNumberOfPoints;

			if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
			else if (ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_REQ_CURRENT_IO_ANS_0X8A)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
            }
            //At least the header bytes must be there.
			else if (rcvdData.Length < 4)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
            }
			else
			{
			    // The length must equal 4 plus 12 per point exactly, e.g. 3 points need 40 bytes;
			    // both shorter and longer replies are format errors.
			    responseRackNumber = rcvdData[0];
			    responseSlotNumber = rcvdData[1];
			    responseStartIndex = rcvdData[2];
			    responseNumberOfPoints = rcvdData[3];

                //no. of points is out of bounds
			    if (rcvdData.Length != (responseNumberOfPoints * 12) + 4)
                {
                    ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
			    }
                else
                {
                    ea.StartIndex = responseStartIndex;
                    ea.NumberOfPoints = responseNumberOfPoints;
                    ea.IOPoints = new List<IOPoint>();
                    ea.Slot = responseSlotNumber;
                    ea.Rack = responseRackNumber;
                    // Same value that RxArgsIntoResponseArgs already stored as InitiatingRTU.
                    ea.RtuAddress = ex.InitiatingRtu;

                    for (int i = 0; i < responseNumberOfPoints; i++)
                    {
                        // Per point, bytes 0..3 hold the value, 4..7 seconds, 8..9 milliseconds,
                        // 10 flags and 11 type, with multi-byte fields most significant first.
                        // Point i starts at 4 + 12 * i, so point 1 spans bytes 16..27.
                        IOPoint ioValue = new IOPoint();

                        // Flags and type are read first because bits 4 and 5 of the type decide
                        // how the value bytes are decoded.
                        ioValue.flags = rcvdData[4 + (12 * i) + 10];
                        ioValue.type = rcvdData[4 + (12 * i) + 11];

                        byte[] tempValueBytes = new byte[4];

                        // (type >> 4) & 3 gives 0 for signed, 1 for unsigned and 2 for float, e.g.
                        // type 0x25 gives 2; a result of 3 matches no case and Value is not
                        // assigned.
                        switch ((ioValue.type >> 4) & 3)
                        {
                            case 0: //Integer
                                tempValueBytes[3] = rcvdData[4 + (12 * i) + 0];
                                tempValueBytes[2] = rcvdData[4 + (12 * i) + 1];
                                tempValueBytes[1] = rcvdData[4 + (12 * i) + 2];
                                tempValueBytes[0] = rcvdData[4 + (12 * i) + 3];
                                ioValue.Value = BitConverter.ToInt32(tempValueBytes, 0);
                                break;

                            case 1: //Unsigned
                                tempValueBytes[3] = rcvdData[4 + (12 * i) + 0];
                                tempValueBytes[2] = rcvdData[4 + (12 * i) + 1];
                                tempValueBytes[1] = rcvdData[4 + (12 * i) + 2];
                                tempValueBytes[0] = rcvdData[4 + (12 * i) + 3];
                                ioValue.Value = BitConverter.ToUInt32(tempValueBytes, 0);
                                break;

                            case 2: //Float
                                // Float bytes arrive big-endian too, as SendIOValues writes
                                // them, and are reversed like the integer cases above.
                                tempValueBytes[3] = rcvdData[4 + (12 * i) +0];
                                tempValueBytes[2] = rcvdData[4 + (12 * i) +1];
                                tempValueBytes[1] = rcvdData[4 + (12 * i) +2];
                                tempValueBytes[0] = rcvdData[4 + (12 * i) +3];
                                // Rounded to two decimals and stored as a double, e.g. 3.14159
                                // becomes 3.14.
                                double val = Math.Round(BitConverter.ToSingle(tempValueBytes, 0), 2); //Original implementation background was that MC30 only has 4-6 decimal places of accuracy for Float data-type.
                                ioValue.Value = val;
                                break;
                        }

                        // Seconds come from bytes 4..7 and milliseconds from bytes 8..9, both
                        // reversed for BitConverter like the value.
                        byte[] tempDateBytes = new byte[4];
                        tempDateBytes[3] = rcvdData[4 + (12 * i) + 4];
                        tempDateBytes[2] = rcvdData[4 + (12 * i) + 5];
                        tempDateBytes[1] = rcvdData[4 + (12 * i) + 6];
                        tempDateBytes[0] = rcvdData[4 + (12 * i) + 7];
                        ioValue.sec = BitConverter.ToUInt32(tempDateBytes, 0);

                        byte[] tempMsecBytes = new byte[2];
                        tempMsecBytes[1] = rcvdData[4 + (12 * i) + 8];
                        tempMsecBytes[0] = rcvdData[4 + (12 * i) + 9];
                        ioValue.msec = BitConverter.ToUInt16(tempMsecBytes, 0);

                        ea.IOPoints.Add(ioValue);
			        }

                    ea.KFProtocolResult = KFResult.KF_RESULT_OK;
                }
            }

            OnKFReqIOValuesResponse(ea);
        }
        #endregion

        #region SEND IO VALUES
        /// <summary>
        /// Encodes numberOfPoints entries of ioPoints in the same 12-byte layout that
        /// ProcessReqIOValuesResponse reads. ioPoints must hold at least that many points, and the
        /// count must fit in one byte.
        /// </summary>
        public bool SendIOValues(int rackNo, int slotNo, int startIndex, int numberOfPoints, List<IOPoint> ioPoints)
        {
            byte[] databuff = new byte[4 + (numberOfPoints * 12)];
            databuff[0] = (byte)rackNo;
            databuff[1] = (byte)slotNo;
            databuff[2] = (byte)startIndex;
            databuff[3] = (byte)numberOfPoints;

            //Write the Point information
            for (int i = 0; i < numberOfPoints; i++)
            {
                // Each point's type must have 0, 1 or 2 in bits 4..5, since no other value fills
                // valueBytes before it is indexed below.
                int iType = ((ioPoints[i].type >> 4) & 0x3);

                // Filled with the value's host-order bytes, which are written reversed below so
                // the most significant byte goes first on the wire.
                byte[] valueBytes = null;
                #region Point Value
				//Write point value
                switch (iType)
                {
                    case 0: //Integer
                        // Convert.ToInt32 rounds a fractional Value to the nearest integer, halves
                        // to even, and throws OverflowException when the value is out of range.
                        valueBytes = BitConverter.GetBytes(Convert.ToInt32(ioPoints[i].Value));
                        break;

                    case 1: //Unsigned
                        valueBytes = BitConverter.GetBytes(Convert.ToUInt32(ioPoints[i].Value));
                        break;

                    case 2: //Float
                        valueBytes = BitConverter.GetBytes(Convert.ToSingle(ioPoints[i].Value));
                        break;                    
                }

                // No need to check for 4 byte length, as all point Values are basic .NET Int32, UInt32 or Float
                databuff[4 + (i*12) + 0] = valueBytes[3];
                databuff[4 + (i*12) + 1] = valueBytes[2];
                databuff[4 + (i*12) + 2] = valueBytes[1];
                databuff[4 + (i*12) + 3] = valueBytes[0];
                
                #endregion

                #region Point Date and Time
                // Write point date and time
                var timeBytes = BitConverter.GetBytes(ioPoints[i].sec);

                // The GetBytes length reflects the width of sec: only a 4-byte value is written,
                // otherwise bytes 4..7 stay zero.
                if (timeBytes.Length == 4) //Check these are of the right type, so test for 4 bytes length.
                {
                    databuff[4 + (i*12) + 4] = timeBytes[3];
                    databuff[4 + (i*12) + 5] = timeBytes[2];
                    databuff[4 + (i*12) + 6] = timeBytes[1];
                    databuff[4 + (i*12) + 7] = timeBytes[0];
                }
                #endregion
                
                #region Point msec
                //Write msec
                var msecBytes = BitConverter.GetBytes(ioPoints[i].msec);

                // Likewise, msec is written only when it is two bytes wide; otherwise bytes 8..9
                // stay zero.
                if (msecBytes.Length == 2) //Check it's the right type
                {
                    databuff[4 + (i*12) + 8] = msecBytes[1];
                    databuff[4 + (i*12) + 9] = msecBytes[0];
                }
                #endregion
                
                //Write point flags
                databuff[4 + (i*12) + 10] = ioPoints[i].flags;

                //Write point type (unsigned 8bit int)
                databuff[4 + (i*12) + 11] = ioPoints[i].type;
            }

            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_SEND_CURRENT_IO_0X8A;
            
            //write data to kf2 module
            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_SEND_CURRENT_IO_0X8A, databuff))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;                
            }
            return false;
        }
        
        protected virtual void OnKFSendIOValuesResponse(KFResponseEventArgs e)
        {
            EventHandler<KFResponseEventArgs> handler = KFSendIOValuesResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Any answer or a please-repeat counts as success; the reply's function code and data are
        /// not inspected.
        /// </summary>
        private void ProcessSendIOValuesResponse(KFRxEventArgs ex)
        {
            KFResponseEventArgs ea = new KFResponseEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

			if (ea.CommResult == RxResult.KF_RX_ANSWER_RECEIVED || ea.CommResult == RxResult.KF_RX_NO_PLEASE_REPEAT)
			{
				ea.KFProtocolResult = KFResult.KF_RESULT_OK;
			}
			else
			{
				ea.KFProtocolResult = KFResult.KF_RESULT_NEGATIVE_ACK;
			}

            OnKFSendIOValuesResponse(ea);
        }
		#endregion

		#region SET RTU CLOCK
		/// <summary>
		/// Seven one-byte fields: years since 2000, month, day, hour, minute, second and weekday;
		/// the DateTime fields are sent as given, with no time-zone conversion.
		/// </summary>
		public bool SetRTUClock(DateTime dt)
		{
			byte[] databuff = new byte[7];

    	    // Only years 2000 to 2255 fit; other years wrap when cast to byte.
    	    databuff[0] = (byte)( dt.Year - 2000 );  
			databuff[1] = (byte)dt.Month; 
			databuff[2] = (byte)dt.Day;
			databuff[3] = (byte)dt.Hour; 
			databuff[4] = (byte)dt.Minute;
			databuff[5] = (byte)dt.Second;
            // Firmware implementation based on MC30 starts week on Monday @ 1, Sunday is 0.
            // FIRMWARE LOOKUP TABLE: 0 is sunday, 1 is monday, 2 is tuesday, 3 is wednesday, 4 is thursday, 5 is friday, 6 is saturday
			databuff[6] = (byte) dt.DayOfWeek;

            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_SET_RTU_CLOCK_0XA4;	
			
			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_SET_RTU_CLOCK_0XA4, databuff))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }
            return false;
		}

        protected virtual void OnKFSetRTUClockResponse(KFResponseEventArgs e)
        {
            EventHandler<KFResponseEventArgs> handler = KFSetRTUClockResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// An answer or a please-repeat is success and every other comm result is a transmit
        /// failure; neither the function code nor the data is checked.
        /// </summary>
        private void ProcessSetRTUClockResponse(KFRxEventArgs ex)
        {
            KFResponseEventArgs ea = new KFResponseEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

			if (ea.CommResult == RxResult.KF_RX_ANSWER_RECEIVED || ea.CommResult == RxResult.KF_RX_NO_PLEASE_REPEAT)
			{
				ea.KFProtocolResult = KFResult.KF_RESULT_OK;
			}
			else
			{
				ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
			}

            OnKFSetRTUClockResponse(ea);
		}
		#endregion
		
		#region GET MULTIDATA
		/// <summary>
		/// Its up to you to format the multidata command, have a look in the SetLiveMultiData.cs file.
		/// </summary>
        public bool RegMultiData(byte[] message)
		{
            // The caller's message is sent unchanged as the payload.
            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_LIVE_TX_MULTI_DATA_0X10;

            //write data to kf2 module
			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_LIVE_TX_MULTI_DATA_0X10, message))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }

		    return false;
		}

        protected virtual void OnKFGetMultiDataResponse(KFSendMultiDataArgs e)
        {
            EventHandler<KFSendMultiDataArgs> handler = KFGetMultiDataResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }
       
        /// <summary>
        /// Only the RX multi-data code is accepted as the reply; FromBytes is called only after
        /// HasEnoughBytes accepts the buffer.
        /// </summary>
        private void ProcessGetMultiDataResponse(KFRxEventArgs ex)
        {
            KFSendMultiDataArgs ea = new KFSendMultiDataArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

			if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
				ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
			}
            else if (ex.FuncCode != Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.KF_FUNC_CODE_LIVE_RX_MULTI_DATA_0X11)
			{
				ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
			}
			else if (!ea.HasEnoughBytes(rcvdData))
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
			}
			else
			{
				ea.FromBytes(rcvdData);

                ea.KFProtocolResult = KFResult.KF_RESULT_OK;
			}

            OnKFGetMultiDataResponse(ea);
		}
		#endregion

		#region GET RTU STATUS
		/// <summary>
		/// Sends the status request with null data; this request, RegRTUStatusKF2 and discovery all
		/// share ProcessReqRTUStatusResponse.
		/// </summary>
		public bool RegRTUStatus()
		{
            _logger.Trace("Send RTU status request.");

			//no message to send, overload reserved for future possibility
			//for function to request another rtu status ??

            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_0XA2;

			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_0XA2, null))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }

            _logger.Warn("Send RTU status request failed.");
            return false;
		}

        /// <summary>
        /// Same as RegRTUStatus but with the other status function code, whose answer code the
        /// shared decoder also accepts.
        /// </summary>
        public bool RegRTUStatusKF2()
        {
            SentMsgInfo sentMessageInfo = new SentMsgInfo();
            sentMessageInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_0X22;

            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_0X22, null))
            {
                _sentMsgInfo = sentMessageInfo;
                return true;
            }
            return false;
        }

		/// <summary>
		/// Starts discovery. The pending slot stays set after each reply, so every answering RTU
		/// produces its own status event until OnDiscoveryCompleted is called. Any other request
		/// sent meanwhile replaces the slot and ends the discovery routing.
		/// </summary>
		public bool ReqRTUStatusDiscovery()
		{
            SentMsgInfo sentMessageInfo = new SentMsgInfo();
            sentMessageInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_RTU_DISCOVERY_0XF5;

            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_RTU_DISCOVERY_0XF5, null))
            {
                _sentMsgInfo = sentMessageInfo;
                return true;
            }
            return false;
		}

        protected virtual void OnKFReqRTUStatusResponse(KFStatusEventArgs e)
        {
            EventHandler<KFStatusEventArgs> handler = KFReqRTUStatusResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Accepts either status answer code; decoding is left to the args' HasEnoughBytes and
        /// FromBytes.
        /// </summary>
        private void ProcessReqRTUStatusResponse(KFRxEventArgs rxEventArgs)
        {
            KFStatusEventArgs eventArgs = new KFStatusEventArgs();
            RxArgsIntoResponseArgs(eventArgs, rxEventArgs);

			byte[] rcvdData = rxEventArgs.Data;

			if (eventArgs.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                eventArgs.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
			}
            else if (rxEventArgs.FuncCode != KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_ANS_0XA3 && rxEventArgs.FuncCode != KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_ANS_0X23)
			{
                eventArgs.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
			}
            else if (!eventArgs.HasEnoughBytes(rcvdData))
            {
                eventArgs.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
            }
			else
			{
                eventArgs.FromBytes(rcvdData);

                eventArgs.KFProtocolResult = KFResult.KF_RESULT_OK;
			}

            OnKFReqRTUStatusResponse(eventArgs);
		}
		#endregion

		#region GET RTU STATISTICS
		/// <summary>
		/// No payload; the answer carries four counters.
		/// </summary>
		public bool RegRTUStatistics()
		{
            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_REQ_STATISTICS_0XDC;

			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_REQ_STATISTICS_0XDC, null))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }
            return false;
		}

        protected virtual void OnKFReqRTUStatisticsResponse(KFReqRTUStatisticsEventArgs e)
        {
            EventHandler<KFReqRTUStatisticsEventArgs> handler = KFReqRTUStatisticsResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Expects four 32-bit counters, most significant byte first, in bytes 0..15: transmit
        /// succeeded, transmit failed, receive succeeded, receive failed.
        /// </summary>
        private void ProcessReqRTUStatisticsResponse(KFRxEventArgs ex)
        {
            KFReqRTUStatisticsEventArgs ea = new KFReqRTUStatisticsEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

			if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
            {
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;			}
            else if (ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_REQ_STATISTICS_ANS_0XDD)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
			}
			else if (rcvdData.Length < 16)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
			}
			else
			{
				// Each group of four bytes is reversed for BitConverter, e.g. 00 00 00 0A at bytes
				// 0..3 gives TxSucceeded 10.
				byte[] tempTxSucceeded = { rcvdData[3], rcvdData[2], rcvdData[1], rcvdData[0] };
				byte[] tempTxFailed = { rcvdData[7], rcvdData[6], rcvdData[5], rcvdData[4] };
				byte[] tempRxSucceeded = { rcvdData[11], rcvdData[10], rcvdData[9], rcvdData[8] };
				byte[] tempRxFailed = { rcvdData[15], rcvdData[14], rcvdData[13], rcvdData[12] };

                ea.TxSucceeded = BitConverter.ToUInt32(tempTxSucceeded, 0);
                ea.TxFailed = BitConverter.ToUInt32(tempTxFailed, 0);
                ea.RxSucceeded = BitConverter.ToUInt32(tempRxSucceeded, 0);
                ea.RxFailed = BitConverter.ToUInt32(tempRxFailed, 0);

                ea.KFProtocolResult = KFResult.KF_RESULT_OK;            }

            OnKFReqRTUStatisticsResponse(ea);
		}
		#endregion

		#region GET EVENT LOG NEW
        /// <summary>
        /// Builds an 18-byte request: a 4-byte start pointer, then the same 14-byte filter layout
        /// that GetEventsStart sends. A null filter leaves bytes 4..17 zero.
        /// </summary>
        public bool GetEventLogNew(UInt32 pointerStartIndex, EventLogFilter eventLogFilter)
		{
			byte[] message;

            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_NEW_0XF0;

			message = new byte[18];
			int i = 0;

			//Encode message data
            byte[] pointerStartIndexBytes = BitConverter.GetBytes(pointerStartIndex);

            // Start pointer goes out most significant byte first.
            message[i++] = pointerStartIndexBytes[3];
            message[i++] = pointerStartIndexBytes[2];
            message[i++] = pointerStartIndexBytes[1];
            message[i++] = pointerStartIndexBytes[0];

            if (eventLogFilter != null)
            {
                // Only bytes 1 and 0 of GetBytes are sent, which are the two low-order bytes on a
                // little-endian host; RtuNumber below is handled the same way.
                byte[] maxNumberBytes = BitConverter.GetBytes(eventLogFilter.MaxNumber);

                message[i++] = maxNumberBytes[1];
                message[i++] = maxNumberBytes[0];

                byte[] startTimeBytes = BitConverter.GetBytes(eventLogFilter.StartTime);

			    message[i++] = startTimeBytes[3];
			    message[i++] = startTimeBytes[2];
			    message[i++] = startTimeBytes[1];
			    message[i++] = startTimeBytes[0];

                byte[] finishTimeBytes = BitConverter.GetBytes(eventLogFilter.FinishTime);

			    message[i++] = finishTimeBytes[3];
			    message[i++] = finishTimeBytes[2];
			    message[i++] = finishTimeBytes[1];
			    message[i++] = finishTimeBytes[0];

                byte[] rtuNumberBytes = BitConverter.GetBytes(eventLogFilter.RtuNumber);

                message[i++] = rtuNumberBytes[1];
                message[i++] = rtuNumberBytes[0];

                // A nonzero priority is sent with its two top bits set, e.g. 3 becomes 0xC3; zero
                // stays zero. Type follows the same rule.
                if (eventLogFilter.Priority != 0)
                {
                    message[i++] = (byte)(eventLogFilter.Priority | 0xC0);
                }
                else
                {
                    message[i++] = 0;
                }
                
                if (eventLogFilter.Type != 0)
                {
                    message[i++] = (byte)(eventLogFilter.Type | 0xC0);
                }
                else
                {
                    message[i++] = 0;
                }
            }

            // Send message to the RTU
			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_NEW_0XF0, message))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }
            return false;
		}

        /// <summary>
        /// Copies the transport result, initiating RTU and address from the received frame; every
        /// Process* method calls it first, so failure events still say where the frame came from.
        /// </summary>
        public void RxArgsIntoResponseArgs(KFResponseEventArgs response, KFRxEventArgs rx)
        {
            response.CommResult = rx.Result;
            response.InitiatingRTU = rx.InitiatingRtu;
            response.Address = rx.Address;
        }

        protected virtual void OnKFGetEventLogNew(KFSendEventLogNewEventArgs e)
        {
            EventHandler<KFSendEventLogNewEventArgs> handler = KFGetEventLogNewResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Header: bytes 0..3 hold the start pointer most significant first and byte 4 the event
        /// count; events of evln bytes each follow from byte 5.
        /// </summary>
        private void FillInKFSendEventLogNewArgs(KFSendEventLogNewEventArgs e, byte[] msgData, int evln)
        {
            #region Pointer Start Index
            byte[] pointerStartIndexData = new byte[4];
		    pointerStartIndexData[3] = msgData[0];
		    pointerStartIndexData[2] = msgData[1];
		    pointerStartIndexData[1] = msgData[2];
		    pointerStartIndexData[0] = msgData[3];
            e.PointerStartIndex = BitConverter.ToUInt32(pointerStartIndexData, 0);
            #endregion

            #region Number of Events
		    e.NumberOfEvents = msgData[4]; 
            #endregion

            // The count comes from the reply itself, so it is at most 255.
            e.RTUEvents = ReadEvents(5, evln, e.NumberOfEvents, msgData);

            e.KFProtocolResult = KFResult.KF_RESULT_OK;
        }

        /// <summary>
        /// Only the 5-byte header is length checked. Events whose bytes run past the end of the
        /// data throw inside ReadEvents and are left out, so RTUEvents can be shorter than
        /// NumberOfEvents.
        /// </summary>
        private void ProcessGetEventLogNew(KFRxEventArgs ex)
        {
            _logger.Trace("Received response to SendEventLogNew.");

            KFSendEventLogNewEventArgs ea = new KFSendEventLogNewEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
            {
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
			else if (ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_NEW_RESPONSE_0XF1)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
                _logger.Warn("KF_FUNCTION_CODE_ERROR error in SendEventLogNew response.");
			}
			else if (rcvdData.Length < 5) 
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
				_logger.Warn("KF_DATA_LENGTH_ERROR error in SendEventLogNew response.");
			}
			else
			{
				//retrieve the message
			    FillInKFSendEventLogNewArgs(ea, rcvdData, 40);
			}

            OnKFGetEventLogNew(ea);
		}

		#endregion

		#region GET EVENTS
        /// <summary>
        /// Reads numEvents events of evln bytes each from data, starting at offset.
        /// </summary>
        private List<RTUEvent> ReadEvents(int offset, int evln, int numEvents, byte[] data)
        {
            // Event i starts at offset + evln * i; e.g. with offset 5 and evln 40, event 2 starts
            // at byte 85.
            List<RTUEvent> events = new List<RTUEvent>();

            for (int i = 0; i < numEvents; i++)
            {
                // An event whose bytes raise any exception, such as running past the end of data,
                // is skipped and the loop goes on with the next one.
                try
                {
                    RTUEvent rtuEvent = new RTUEvent();

				    //read out the message
                    byte[] idData = { data[offset + (evln * i) + 0], data[offset + (evln * i) + 1], data[offset + (evln * i) + 2], data[offset + (evln * i) + 3] };
                    // Id, timestamp, milliseconds and RTU number are passed to BitConverter in
                    // received order, not reversed like the header fields, so a little-endian host
                    // reads the first byte as least significant.
                    rtuEvent.Id = BitConverter.ToUInt32(idData, 0);

				    byte[] timestampData = { data[offset + (evln * i) + 4], data[offset + (evln * i) + 5], data[offset + (evln * i) + 6], data[offset + (evln * i) + 7] };
                    rtuEvent.Timestamp = BitConverter.ToUInt32(timestampData, 0);

				    byte[] timestampmsecData = { data[offset + (evln * i) + 8], data[offset + (evln * i) + 9]};
                    rtuEvent.TimestampMsec = BitConverter.ToUInt16(timestampmsecData, 0);
            
				    byte[] RTUNumberData = { data[offset + (evln * i) + 10], data[offset + (evln * i) + 11]};
				    rtuEvent.RTUNumber = BitConverter.ToUInt16(RTUNumberData, 0);

				    byte[] variableName = new byte[16];
				    // Bytes 12..27 hold a 16-character name.
				    Array.Copy(data, offset + (evln*i) + 12, variableName, 0, 16);

				    for (int x = 0; x < variableName.Length; x++)
				    {
                        if (variableName[x] < ' ' || variableName[x] > '~') //Replace non-printable ASCII characters with spaces
					    {
						    variableName[x] = 32;
					    }
				    }

				    rtuEvent.VariableName = Encoding.ASCII.GetString(variableName);               
				    // Bytes 37 and 38 are data type and flags. Byte 39 packs the type in its low
				    // five bits and the priority in its top three, e.g. 0x65 gives type 5 and
				    // priority 3.
				    rtuEvent.DataType = data[offset + (evln * i) + 37];
				    rtuEvent.Flags = data[offset + (evln*i) + 38];
				    rtuEvent.Type = data[offset + (evln*i) + 39] & 0x1F;
				    rtuEvent.Priority = (data[offset + (evln * i) + 39] >> 5) & 0x7;


				    byte[] value = new byte[8];
				    // The value sits in bytes 29..36; the switch below uses the first 1, 2, 4 or
				    // all 8 of them. Byte 28 is not read.
				    Array.Copy(data, offset + (evln*i) + 29, value, 0, 8);

				    string val = "";
				    // Every type is turned into text, so Value is always a string, and the text
				    // error for an unknown data type.
				    switch (rtuEvent.DataType)
				    {
					    case KFData.KF_DATA_TYPE_CHAR :
						    // Gives the byte's number, e.g. 65 gives 65, not a character.
						    val = value[0].ToString();
						    break;
					
					    case KFData.KF_DATA_TYPE_SIGNED_CHAR :
						    val = Convert.ToInt16(value[0]).ToString();
						    break;
					
					    case KFData.KF_DATA_TYPE_UNSIGNED_SHORT :
						    byte[] usValue = new byte[2];
						    Array.Copy(value, usValue, 2);
						    val = BitConverter.ToUInt16(usValue, 0).ToString();
						    break;
                
					    case KFData.KF_DATA_TYPE_SIGNED_SHORT :
						    byte[] sValue = new byte[2];
						    Array.Copy(value, sValue, 2);
						    val = BitConverter.ToInt16(sValue, 0).ToString();
						    break;
                
					    case KFData.KF_DATA_TYPE_UNSIGNED_LONG :
						    byte[] ulValue = new byte[4];
						    Array.Copy(value, ulValue, 4);
						    val = BitConverter.ToUInt32(ulValue, 0).ToString();
						    break;
                
					    case KFData.KF_DATA_TYPE_SIGNED_LONG :
						    byte[] lValue = new byte[4];
						    Array.Copy(value, lValue, 4);
						    val = BitConverter.ToInt32(lValue, 0).ToString();
						    break;
                
					    case KFData.KF_DATA_TYPE_FLOAT :
						    byte[] fValue = new byte[4];
						    Array.Copy(value, fValue, 4);
						    // ToString uses the current culture, so the decimal separator can
						    // differ between machines; the double case below behaves the same.
						    val = BitConverter.ToSingle(fValue, 0).ToString();
						    break;
                
					    case KFData.KF_DATA_TYPE_DOUBLE :
						    byte[] dValue = new byte[8];
						    Array.Copy(value, dValue, 8);
						    val = BitConverter.ToDouble(dValue, 0).ToString();
						    break;
                
					    // Control bytes, including zero, become spaces, so short strings come out
					    // padded to 8 characters.
					    case KFData.KF_DATA_TYPE_KF_STRING :
						    byte[] stValue = new byte[8];
						    Array.Copy(value, stValue, 8);

						    for (int x = 0; x < stValue.Length; x++)
						    {
							    if (stValue[x] < ' '  ||  stValue[x] > '~')
							    {
								    stValue[x] = 32;
							    }
						    }

						    val = Encoding.ASCII.GetString(stValue);
						    break;
                
					    default :
						    val = "error";
						    break;
				    }

				    rtuEvent.Value = val;

				    events.Add(rtuEvent);
                }
                catch (Exception)
                {
                }
			}

            return events;
        }

        /// <summary>
        /// Sends the 14-byte filter: max number, start time, finish time, RTU number, priority and
        /// type. A null filter sends 14 zero bytes.
        /// </summary>
        public bool GetEventsStart(EventLogFilter elFilter)
        {
            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_0XD5;    

            byte[] message = new byte[14];

            if (elFilter != null)
            {
                int i = 0;

                //Encode message data
                byte[] maxnumberBytes = BitConverter.GetBytes(elFilter.MaxNumber);

                message[i++] = maxnumberBytes[1];
                message[i++] = maxnumberBytes[0];

                byte[] startTime = BitConverter.GetBytes(elFilter.StartTime);

                message[i++] = startTime[3];
                message[i++] = startTime[2];
                message[i++] = startTime[1];
                message[i++] = startTime[0];

                byte[] finishTime = BitConverter.GetBytes(elFilter.FinishTime);

                message[i++] = finishTime[3];
                message[i++] = finishTime[2];
                message[i++] = finishTime[1];
                message[i++] = finishTime[0];

                byte[] rtuNumber = BitConverter.GetBytes(elFilter.RtuNumber);

                message[i++] = rtuNumber[1];
                message[i++] = rtuNumber[0];

                // Priority and type get the same two top bits as in GetEventLogNew; zero stays
                // zero.
                if (elFilter.Priority != 0)
                {
                    message[i++] = (byte)(elFilter.Priority | 0xC0);
                }
                else
                {
                    message[i++] = 0;
                }

                if (elFilter.Type != 0)
                {
                    message[i++] = (byte)(elFilter.Type | 0xC0);
                }
                else
                {
                    message[i++] = 0;
                }
            }

            // Send message to the RTU
            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_0XD5, message))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }

            return false;
        }
        
        protected virtual void OnKFGetEventsStartResponse(KFSendEventsEventArgs e)
        {
            EventHandler<KFSendEventsEventArgs> handler = KFGetEventsStartResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Header: byte 0 holds a function code, bytes 1..2 the events remaining most significant
        /// first, and byte 3 the event count; events follow from byte 4.
        /// </summary>
        private void FillInKFSendEventsEventArgs(KFSendEventsEventArgs e, byte[] msgData, int evln)
        {
            e.FuncCode = msgData[0];

            #region Events Remaining
            byte[] eventsRemainingBytes = new byte[2];
            eventsRemainingBytes[1] = msgData[1];
            eventsRemainingBytes[0] = msgData[2];
            e.EventsRemaining = BitConverter.ToUInt16(eventsRemainingBytes, 0);
            #endregion

            e.NumberOfEvents = msgData[3]; 

            e.RTUEvents = ReadEvents(4, evln, e.NumberOfEvents, msgData);

            // Debug.WriteLine is compiled in whatever the build configuration, because this file
            // defines DEBUG at its top.
            Debug.WriteLine(e + "\n");

            e.KFProtocolResult = KFResult.KF_RESULT_OK;
        }
        
        /// <summary>
        /// Requires 4 bytes plus 40 per event, e.g. 3 events need 124 bytes; extra bytes are
        /// ignored.
        /// </summary>
        private void ProcessGetEventsStart(KFRxEventArgs ex)
        {
            int evln = 40; //40 data bytes per event in new event log.

            KFSendEventsEventArgs ea = new KFSendEventsEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
            {
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
			else if (ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_SEND_0XD7)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
			}
			else if (rcvdData.Length < 4 || rcvdData.Length < (rcvdData[3] * evln)+4) 
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
			}
			else
			{
				//retrieve the message
			    FillInKFSendEventsEventArgs(ea, rcvdData, evln);
			}

            OnKFGetEventsStartResponse(ea);
		}
		#endregion

		#region GET EVENTS MORE
        /// <summary>
        /// Sends four bytes in the events-reply header layout: function code, events remaining most
        /// significant first, and a count; funcCode and eventsProcessed are cast to one byte each.
        /// </summary>
        public bool GetEventsMore(int funcCode, ushort eventsRemaining, int eventsProcessed)
		{
            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_MORE_0XD6;

			byte[] message = new byte[4];

			message[0] = (byte)funcCode;
			
            byte[] eventsRemainingBytes = BitConverter.GetBytes(eventsRemaining);

            message[1] = eventsRemainingBytes[1];
            message[2] = eventsRemainingBytes[0];
			message[3] = (byte)eventsProcessed;
			
			// Send message to the RTU
			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_MORE_0XD6, message))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }
            return false;
		}

        protected virtual void OnKFGetEventsMoreResponse(KFSendEventsEventArgs e)
        {
            EventHandler<KFSendEventsEventArgs> handler = KFGetEventsMoreResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Unlike the start reply, this one may be an ack instead of more events, so the received
        /// function code picks the result.
        /// </summary>
        private void ProcessGetEventsMore(KFRxEventArgs ex)
        {
            int evln = 40; //40 data bytes per event in new event log.

            KFSendEventsEventArgs ea = new KFSendEventsEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
            else
            {
                switch (ex.FuncCode)
                {
                    case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_SEND_0XD7:
                        // Same rule of 4 bytes plus 40 per event as the start reply.
                        if (rcvdData.Length < 4 || rcvdData.Length < (rcvdData[3] * evln) + 4)
                        {
                            ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
                        }
                        else
                        {
                            // retrieve the message
                            FillInKFSendEventsEventArgs(ea, rcvdData, evln);
                        }
                        break;

                    //IF USER DIDN'T RESPOND IN TIME, THE RTU WILL HAVE TRANSMITTED THE LAST ACK WITH A REQUEST TO USE THIS FUNCTION CODE
                    case KFFuncCodes.KF_FUNC_CODE_POSITIVE_ACK:
                    case KFFuncCodes.KF_FUNC_CODE_POSITIVE_ACK_0X80:
                        ea.KFProtocolResult = KFResult.KF_RESULT_NO;
                        break;

                    case KFFuncCodes.KF_FUNC_CODE_NEGATIVE_ACK:
                    case KFFuncCodes.KF_FUNC_CODE_NEGATIVE_ACK_0X81:
                        ea.KFProtocolResult = KFResult.KF_RESULT_NEGATIVE_ACK;
                        break;
                    
                    default:
                        ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
                        break;
                } //switch(ex.FuncCode)
            }
                        
			OnKFGetEventsMoreResponse(ea);
		}
		#endregion

		#region CLEAR EVENT LOG
        public bool ClearEventLog()
		{
            SentMsgInfo sentMessageInfo = new SentMsgInfo();
            sentMessageInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_CLEAR_0XD2;

			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_CLEAR_0XD2, null))
            {
                _sentMsgInfo = sentMessageInfo;
                return true;
            }
            return false;
		}

        protected virtual void OnKFClearEventLogResponse(KFResponseEventArgs e)
        {
            EventHandler<KFResponseEventArgs> handler = KFClearEventLogResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Only an answer counts as success; every other comm result is a transmit failure.
        /// </summary>
        private void ProcessClearEventLog(KFRxEventArgs ex)
        {
            KFResponseEventArgs ea = new KFResponseEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
			}
			else if (ea.CommResult == RxResult.KF_RX_NO_PLEASE_REPEAT || ea.CommResult == RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_OK;
			}
			else
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_NEGATIVE_ACK;
			}

            OnKFClearEventLogResponse(ea);
		}
		#endregion

		#region GET EVENT LOG INDEX
        public bool GetEventLogIndex()
		{
            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_INDEX_GET_0XF3;

			if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_INDEX_GET_0XF3, null))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;                
            }
		    return false;
		}
		
        protected virtual void OnKFSendEventLogIndexResponse(KFResponseEventArgs e)
        {
            EventHandler<KFResponseEventArgs> handler = KFSendEventLogIndexResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Reads a 32-bit index from bytes 2..5, most significant first, with bytes 0 and 1 unread;
        /// e.g. 00 00 00 00 01 00 gives 256. Number stays 0 on every other path.
        /// </summary>
        private void ProcessSendEventLogIndex(KFRxEventArgs ex)
        {
            KFSendNumberEventArgs ea = new KFSendNumberEventArgs();
            RxArgsIntoResponseArgs(ea, ex);
            
            ea.Number = 0;
			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
			}
            else
            {
                switch (ex.FuncCode)
                {
                    case KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_INDEX_SEND_0XF4:
                        if (ex.Data.Length < 6)
                        {
                            ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
                        }
                        else
                        {
                            byte[] tempIndex = new byte[4];
                            for (int i = 0; i < 4; i++)
                                tempIndex[i] = ex.Data[5 - i];
                            ea.Number = BitConverter.ToInt32(tempIndex, 0);
                        }
                        break;

                    // Only the 0x81 negative-ack code is recognised; any other code counts as a
                    // remote error.
                    case KFFuncCodes.KF_FUNC_CODE_NEGATIVE_ACK_0X81:
                        ea.KFProtocolResult = KFResult.KF_RESULT_NEGATIVE_ACK;
                        break;

                    default:
                        ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
                        break;
                } //switch
            }

            OnKFSendEventLogIndexResponse(ea);
		}        
        #endregion

        #region GET EVENT NUMBER
        public bool GetNumEvents()
        {
            SentMsgInfo sentMsgInfo = new SentMsgInfo();
            sentMsgInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_EVENT_COUNT_GET_0XD3;

            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_EVENT_COUNT_GET_0XD3, null))
            {
                _sentMsgInfo = sentMsgInfo;
                return true;
            }
            return false;
        }
        
        protected virtual void OnKFSendEventNumResponse(KFResponseEventArgs e)
        {
            EventHandler<KFResponseEventArgs> handler = KFSendEventNumResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Uses the same layout as the event-log index: a 32-bit count in bytes 2..5, most
        /// significant first, needing at least 6 bytes.
        /// </summary>
        private void ProcessSendEventNum(KFRxEventArgs ex)
        {
            KFSendNumberEventArgs ea = new KFSendNumberEventArgs();
            RxArgsIntoResponseArgs(ea, ex);
            
            ea.Number = 0;
			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
			}
            else
            {
                switch (ex.FuncCode)
                {
                    case KFFuncCodes.KF_FUNC_CODE_EVENT_COUNT_SEND_0XD4:
                        if (ex.Data.Length < 6)
                        {
                            ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
                        }
                        else
                        {
                            byte[] tempCount = new byte[4];
                            for (int i = 0; i < 4; i++)
                                tempCount[i] = ex.Data[5 - i];
                            ea.Number = BitConverter.ToInt32(tempCount, 0);
                        }
                        break;

                    case KFFuncCodes.KF_FUNC_CODE_NEGATIVE_ACK_0X81:
                        ea.KFProtocolResult = KFResult.KF_RESULT_NEGATIVE_ACK;
                        break;

                    default:
                        ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
                        break;
                } //switch
            }

            OnKFSendEventNumResponse(ea);
		}

		#endregion

		#region RESTART RTU
		/// <summary>
		/// Cold and warm restart each use their own function code with no payload; both share
		/// ProcessRestartRTUResponse.
		/// </summary>
		public bool RestartRTU(bool warmStartRTU)
		{
            SentMsgInfo sentMessageInfo;
			if (!warmStartRTU)
			{
                sentMessageInfo = new SentMsgInfo {FuncCode = KFFuncCodes.KF_FUNC_CODE_RESTART_RTU_0X9E};

				if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_RESTART_RTU_0X9E, null))
                {
                    _sentMsgInfo = sentMessageInfo;
                    return true;
                }
            }
			else
			{
                sentMessageInfo = new SentMsgInfo {FuncCode = KFFuncCodes.KF_FUNC_CODE_RESTART_RTU_WARM_0X9F};

			    if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_RESTART_RTU_WARM_0X9F, null))
                {
                    _sentMsgInfo = sentMessageInfo;
                    return true;
                }
            }
            return false;
		}

        protected virtual void OnKFRestartRTUResponse(KFResponseEventArgs e)
        {
            EventHandler<KFResponseEventArgs> handler = KFRestartRTUResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }

        private void ProcessRestartRTUResponse(KFRxEventArgs ex)
        {
            KFResponseEventArgs ea = new KFResponseEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

			if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
			else if (ea.CommResult == RxResult.KF_RX_NO_PLEASE_REPEAT)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_OK;
			}
			else
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_NEGATIVE_ACK;
			}

            OnKFRestartRTUResponse(ea);
		}
        #endregion

        #region GET FILE

        /// <summary>
        /// Segment, offset and pin go out as 16-bit values, most significant first, e.g. segment
        /// 0x1234 gives 12 34. fileLength is a single byte, so only 0..255 fits.
        /// </summary>
        public bool RequestFile(int segment, int offset, int fileLength, int pin)
        {
            SentMsgInfo sentMessageInfo = new SentMsgInfo();
            sentMessageInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_REQ_FILE_0X47;
            
            byte[] message = new byte[7];
            message[0] = (byte)(segment >> 8);
            message[1] = (byte)(segment & 0xff);
            message[2] = (byte)(offset >> 8);
            message[3] = (byte)(offset & 0xff);
            message[4] = (byte)fileLength;
            message[5] = (byte)(pin >> 8);
            message[6] = (byte)(pin & 0xff);

            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_REQ_FILE_0X47, message))
            {
                _sentMsgInfo = sentMessageInfo;
                return true;
            }
            return false;
        }

        protected virtual void OnKFRequestFileResponse(KFSendFileEventArgs e)
        {
            EventHandler<KFSendFileEventArgs> handler = KFRequestFileResponse;
            if (handler != null) 
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The reply is decoded by KFSendFileEventArgs once HasEnoughBytes accepts it.
        /// </summary>
        private void ProcessRequestFileResponse(KFRxEventArgs ex)
        {
            KFSendFileEventArgs ea = new KFSendFileEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
            {
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
            else if (ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_SEND_FILE_0X46)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
			}
            else if (!ea.HasEnoughBytes(rcvdData))
            {
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
            }
			else
			{
				ea.FromBytes(rcvdData);

                ea.KFProtocolResult = KFResult.KF_RESULT_OK;
			}

            OnKFRequestFileResponse(ea);		
        }

        #endregion
     
        #region SEND FILE
        
        /// <summary>
        /// A null array or a length outside 0..fileData.Length returns false before anything is
        /// built or sent.
        /// </summary>
        public bool SendFile(int segment, byte[] fileData, int offset, int fileLength, int pin)
        {
            if (fileData == null || fileLength < 0 || fileLength > fileData.Length) return false;

            SentMsgInfo sentMessageInfo = new SentMsgInfo();
            sentMessageInfo.FuncCode = KFFuncCodes.KF_FUNC_CODE_SEND_FILE_0X46;

            // The seven-byte header is laid out as in RequestFile, followed by fileLength data
            // bytes. The header keeps only the low byte of fileLength. Copying always starts at
            // fileData[0], and offset is only written into the header.
            byte[] message = new byte[7 + fileLength];
            message[0] = (byte)(segment >> 8);
            message[1] = (byte)(segment & 0xff);
            message[2] = (byte)(offset >> 8);
            message[3] = (byte)(offset & 0xff);
            message[4] = (byte)fileLength;
            message[5] = (byte)(pin >> 8);
            message[6] = (byte)(pin & 0xff);

            //Copy file bytes into remaining parcel bytes
            Array.Copy(fileData, 0, message, 7, fileLength);

            if (_kfComm.SendMessage(KFFuncCodes.KF_FUNC_CODE_SEND_FILE_0X46, message))
            {
                _sentMsgInfo = sentMessageInfo;
                return true;
            }

            return false;
        }

        protected virtual void OnKFSendFileResponse(KFSimpleAckEventArgs e)
        {
            EventHandler<KFSimpleAckEventArgs> handler = KFSendFileResponse;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Success needs an answer carrying either positive-ack code, with data that HasEnoughBytes
        /// accepts.
        /// </summary>
        private void ProcessSendFileResponse(KFRxEventArgs ex)
        {
            KFSimpleAckEventArgs ea = new KFSimpleAckEventArgs();
            RxArgsIntoResponseArgs(ea, ex);

			byte[] rcvdData = ex.Data;

            if (ea.CommResult != RxResult.KF_RX_ANSWER_RECEIVED)
            {
                ea.KFProtocolResult = KFResult.KF_RESULT_RI_TX_FAIL;
            }
            else if (ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_POSITIVE_ACK_0X80 && ex.FuncCode != KFFuncCodes.KF_FUNC_CODE_POSITIVE_ACK)
			{
                ea.KFProtocolResult = KFResult.KF_RESULT_REMOTE_ERROR;
			}
            else if(!ea.HasEnoughBytes(rcvdData))
            {
                ea.KFProtocolResult = KFResult.KF_RESULT_FORMAT_ERROR;
            }
			else
			{
				ea.FromBytes(rcvdData);

                ea.KFProtocolResult = KFResult.KF_RESULT_OK;				
			}
            
            OnKFSendFileResponse(ea);		
        }

        /// <summary>
        /// Ends discovery routing by clearing the slot, but only while discovery is still the
        /// pending request, so a later request that replaced it is kept.
        /// </summary>
        public void OnDiscoveryCompleted()
        {
            if (_sentMsgInfo != null && _sentMsgInfo.FuncCode == KFFuncCodes.KF_FUNC_CODE_RTU_DISCOVERY_0XF5)
            {
                _sentMsgInfo = null; //Get ready for next message
            }
        }
        #endregion
    }
}
