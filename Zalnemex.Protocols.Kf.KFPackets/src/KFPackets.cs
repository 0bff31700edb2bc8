/*
 * Defines the KF protocol's function codes and result codes, and the payload classes that turn
 * message bodies into fields and back. Most payload classes derive from KFResponseEventArgs and
 * follow one order: HasEnoughBytes checks the length first, because FromBytes mostly indexes the
 * bytes without checks of its own. ToBytes builds an outgoing body. Multi-byte numbers are read
 * high byte first through the ToLittleEnd helpers. The enums give one value many names, so values
 * compare equal across naming styles.
 */
namespace Zalnemex.Protocols.Kf.KFPackets
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    
    /// <summary>
    /// Holds the one-byte function codes. Many names share one value, so code that compares by
    /// value treats them alike, but Enum.ToString or a name lookup on a shared value may return any
    /// of its names. The KF2 forms are the classic codes with the high bit cleared: ReqRTUStatus
    /// 0xA2 (162) minus 0x80 gives ReqRTUStatusKF2 0x22 (34), and SimpleAck 0x80 gives SimpeAckKF2
    /// 0.
    /// </summary>
    public enum KFFuncCodes
    {
        /// <summary>
        /// 255 is shared with NoCommands and FC_NULL, so all three names give the same value.
        /// </summary>
        UnknownFuncCode = 255, // 0x000000FF
        SimpeAckKF2 = 0,
        SimpleAck = 128, // 0x00000080
        NegativeAck = 129, // 0x00000081
        NegativeAckKF2 = 1,
        GetMultiData = 16, // 0x00000010
        SendMultiData = 17, // 0x00000011
        ColdStart = 158, // 0x0000009E
        WarmStart = 159, // 0x0000009F
        ReqRTUStatus = 162, // 0x000000A2
        ReqRTUStatusKF2 = 34,
        SendRTUStatus = 163, // 0x000000A3
        SendRTUStatusKF2 = 35,
        SendFileKF2 = 70,
        ReqFileKF2 = 71,
        ReqEventLogKF2 = 80, // 0x00000050
        SendEventLogKF2 = 81, // 0x00000051
        ProgramControl = 33,
        SetRTC = 164, // 0x000000A4
        ReqModuleInfo = 135, // 0x00000087
        SendModuleInfo = 136, // 0x00000088
        ReqIOValues = 137, // 0x00000089
        SendIOValues = 138, // 0x0000008A
        ClearEventLog = 210, // 0x000000D2
        GetNumEvents = 211, // 0x000000D3
        SendEventNum = 212, // 0x000000D4
        GetEventsStart = 213, // 0x000000D5
        GetEventsMore = 214, // 0x000000D6
        SendEvents = 215, // 0x000000D7
        GetEventsEnd = 216, // 0x000000D8
        ReqRTUStatistics = 220, // 0x000000DC
        SendRTUStatistics = 221, // 0x000000DD
        GetEventLogNew = 240, // 0x000000F0
        SendEventLogNew = 241, // 0x000000F1
        SendDataToFileStart = 224, // 0x000000E0
        AckSendDataToFileStart = 225, // 0x000000E1
        SendDataToFile = 226, // 0x000000E2
        AckSendDataToFile = 227, // 0x000000E3
        ReqFileStart = 230, // 0x000000E6
        AckReqFileStart = 231, // 0x000000E7
        ReqFileData = 232, // 0x000000E8
        AckReqFileData = 233, // 0x000000E9
        ReqRtuCommStats = 234, // 0x000000EA
        SendRtuCommStats = 235, // 0x000000EB
        ReqCommsAnalyser = 236, // 0x000000EC
        SendCommsAnalyser = 237, // 0x000000ED
        ActivateConfig = 242, // 0x000000F2
        GetEventLogIndex = 243, // 0x000000F3
        SendEventLogIndex = 244, // 0x000000F4
        /// <summary>
        /// Its value 245 (0xF5) is the same as KF_FUNC_CODE_RTU_DISCOVERY_0XF5 below.
        /// </summary>
        ReqRTUStatusDiscovery = 245,

        // Names that carry their code.
        KF_FUNC_CODE_POSITIVE_ACK_0X80 = 128, // 0x00000080
        KF_FUNC_CODE_NEGATIVE_ACK_0X81 = 129, // 0x00000081
        KF_FUNC_CODE_LIVE_TX_MULTI_DATA_0X10 = 16, // 0x00000010
        KF_FUNC_CODE_LIVE_RX_MULTI_DATA_0X11 = 17, // 0x00000011
        KF_FUNC_CODE_PROGRAM_CONTROL_0X21 = 33, // 0x00000021
        KF_FUNC_CODE_RIO_STATUS_0X22 = 34, // 0x00000022
        KF_FUNC_CODE_RIO_STATUS_ANS_0X23 = 35, // 0x00000023
        KF_FUNC_CODE_SEND_FILE_0X46 = 70, // 0x00000046
        KF_FUNC_CODE_REQ_FILE_0X47 = 71, // 0x00000047
        KF_FUNC_CODE_EVENT_LOG_GET_0X50 = 80, // 0x00000050
        KF_FUNC_CODE_EVENT_LOG_SEND_0X51 = 81, // 0x00000051
        KF_FUNC_CODE_MODULE_INFO_0X87 = 135, // 0x00000087
        KF_FUNC_CODE_MODULE_INFO_ANS_0X88 = 136, // 0x00000088
        KF_FUNC_CODE_REQ_CURRENT_IO_0X89 = 137, // 0x00000089
        KF_FUNC_CODE_REQ_CURRENT_IO_ANS_0X8A = 138, // 0x0000008A
        /// <summary>
        /// Same value 0x8A as the line above, so the answer to a current IO request and a send of
        /// current IO use one code.
        /// </summary>
        KF_FUNC_CODE_SEND_CURRENT_IO_0X8A = 138, // 0x0000008A
        KF_FUNC_CODE_RESTART_RTU_0X9E = 158, // 0x0000009E
        KF_FUNC_CODE_RESTART_RTU_WARM_0X9F = 159, // 0x0000009F
        KF_FUNC_CODE_RIO_STATUS_0XA2 = 162, // 0x000000A2
        KF_FUNC_CODE_RIO_STATUS_ANS_0XA3 = 163, // 0x000000A3
        KF_FUNC_CODE_SET_RTU_CLOCK_0XA4 = 164, // 0x000000A4
        KF_FUNC_CODE_EVENT_LOG_CLEAR_0XD2 = 210, // 0x000000D2
        KF_FUNC_CODE_EVENT_COUNT_GET_0XD3 = 211, // 0x000000D3
        KF_FUNC_CODE_EVENT_COUNT_SEND_0XD4 = 212, // 0x000000D4
        KF_FUNC_CODE_EVENT_LOG_GET_0XD5 = 213, // 0x000000D5
        KF_FUNC_CODE_EVENT_LOG_GET_MORE_0XD6 = 214, // 0x000000D6
        KF_FUNC_CODE_EVENT_LOG_SEND_0XD7 = 215, // 0x000000D7
        KF_FUNC_CODE_REQ_STATISTICS_0XDC = 220, // 0x000000DC
        KF_FUNC_CODE_REQ_STATISTICS_ANS_0XDD = 221, // 0x000000DD
        KF_FUNC_CODE_SEND_FILE_START_0XE0 = 224, // 0x000000E0
        KF_FUNC_CODE_SEND_FILE_START_ANS_0XE1 = 225, // 0x000000E1
        KF_FUNC_CODE_SEND_FILE_BLOCK_0XE2 = 226, // 0x000000E2
        KF_FUNC_CODE_SEND_FILE_BLOCK_ANS_0XE3 = 227, // 0x000000E3
        KF_FUNC_CODE_REQ_FILE_START_0XE6 = 230, // 0x000000E6
        KF_FUNC_CODE_REQ_FILE_START_ANS_0XE7 = 231, // 0x000000E7
        KF_FUNC_CODE_REQ_FILE_BLOCK_0XE8 = 232, // 0x000000E8
        KF_FUNC_CODE_REQ_FILE_BLOCK_ANS_0XE9 = 233, // 0x000000E9
        KF_FUNC_CODE_REQ_COMMIF_STATUS_GET_0XEA = 234, // 0x000000EA
        KF_FUNC_CODE_REQ_COMMIF_STATUS_SEND_0XEB = 235, // 0x000000EB
        KF_FUNC_CODE_REQ_COMMS_ANLYSER_SEND_0XEC = 236, // 0x000000EC
        KF_FUNC_CODE_EVENT_LOG_NEW_0XF0 = 240, // 0x000000F0
        KF_FUNC_CODE_EVENT_LOG_NEW_RESPONSE_0XF1 = 241, // 0x000000F1
        KF_FUNC_CODE_EVENT_LOG_INDEX_GET_0XF3 = 243, // 0x000000F3
        KF_FUNC_CODE_EVENT_LOG_INDEX_SEND_0XF4 = 244, // 0x000000F4
        KF_FUNC_CODE_RTU_DISCOVERY_0XF5 = 245, // 0x000000F5

        // Synonyms of the codes above, taken from the code that sends, routes and compares them.
        KF_FUNC_CODE_POSITIVE_ACK = 0, // KF2 form of 0x80; a switch holds both
        KF_FUNC_CODE_NEGATIVE_ACK = 1, // KF2 form of 0x81
        FC_ACKNOW = 128, // 0x00000080
        NAK = 129, // 0x00000081
        NoCommands = 255, // 0x000000FF
        FC_NULL = 255, // 0x000000FF
        KFGetEventLog = 80, // 0x00000050
        KFEventLo_Resp = 81, // 0x00000051
        COMMS_ANALYSER = 188, // 0x000000BC, "CommsAnalyser" in KfFuncNames
        SendDataToFileWithSubDir = 224, // 0x000000E0
        SendDataToFileExtended = 226, // 0x000000E2
        AckSendDataToFileExtended = 227, // 0x000000E3
        FC_ZENBERO_REQ_FILE_START = 230, // 0x000000E6
        FC_ZENBERO_ACK_REQ_FILE_START = 231, // 0x000000E7
        FC_ZENBERO_REQ_FILE_DATA = 232, // 0x000000E8
        FC_ZENBERO_ACK_REQ_FILE_DATA = 233, // 0x000000E9
        FC_ZENBERO_REQ_RTU_COMM_STATS = 234, // 0x000000EA
        FC_ZENBERO_COMMS_STATUS_PORT = 235, // 0x000000EB
        FC_ZENBERO_SET_COMMS_ANALYSER = 236, // 0x000000EC
        FC_ZENBERO_COMMS_ANALYSER_PORT = 237, // 0x000000ED
        COMMS_ANALYSER_DATA = 237, // 0x000000ED
        KFAnalRK237_Resp = 237, // 0x000000ED

        /// <summary>
        /// Boundary of the KF2 codes: codes below it have the high bit clear and travel in the
        /// longer KF2 header.
        /// </summary>
        KF2 = 128, // 0x00000080

        // No code is known for these; each takes the next free value.
        Error = 246, // 0x000000F6
        GeneralAck = 247, // 0x000000F7
        GeneralNackNotSupported = 248, // 0x000000F8
        GeneralAckNotComplete = 249, // 0x000000F9
        GeneralNackNotComplete = 250, // 0x000000FA
        KFUnpromptedMessage = 251, // 0x000000FB
        FC_ZENBERO_REQ_FILE_FILE_NOT_FOUND = 252, // 0x000000FC
        alllParam = 253 // 0x000000FD
    }

    /// <summary>
    /// Outcome of one receive attempt, numbered from 1. RX_OK is 1 and the following members run up
    /// to KF_RX_NO_PLEASE_REPEAT at 11. No member is 0, so a zero-initialised RxResult matches no
    /// name.
    /// </summary>
    public enum RxResult
    {
        RX_OK = 1,
        RX_TIMEOUT_ERROR,
        RX_MSG_NUMBER_ERROR,
        RX_CRC_ERROR,
        RX_UNKNOWN_DATA_ERROR,
        RX_ACK,
        Nak,
        NORX,
        NoAccess,
        CommsError,
        KF_RX_NO_PLEASE_REPEAT,

        // Synonyms. A reply that passed its checks:
        Success = RX_OK,
        KF_RX_ANSWER_RECEIVED = RX_OK,
        OnTime = RX_OK,
        Okay = RX_OK,
        OK = RX_OK,
        Ok = RX_OK,
        NoError = RX_OK,
        g_RXGOOD = RX_OK,
        Valid_Response = RX_OK,
        RESPONSE_VALID = RX_OK,
        // No reply before the retries ran out (KfComm reports it as InvalidLength):
        Timeout = RX_TIMEOUT_ERROR,
        TIMEOUT = RX_TIMEOUT_ERROR,
        InvalidLength = RX_TIMEOUT_ERROR,
        InvalidMsgNumber = RX_MSG_NUMBER_ERROR,
        InvalidCrc = RX_CRC_ERROR,
        InvalidMessage = RX_UNKNOWN_DATA_ERROR,
        PROTOCOL_ERROR = RX_UNKNOWN_DATA_ERROR,
        ACK = RX_ACK,
        NAK = Nak
    }

    /// <summary>
    /// Outcome of decoding a reply or of a whole request, numbered 1 to 14 in declaration order.
    /// Success is KF_OK with value 2, not 1, so a success test must compare with KF_OK or one of
    /// its synonyms. No member is 0.
    /// </summary>
    public enum KFResult
    {
        KF_UNKNOWN = 1,
        KF_OK,
        KF_UNKNOWN_DATA_ERROR,
        KF_DATA_LENGTH_ERROR,
        KF_FUNCTION_CODE_ERROR,
        KF_RACK_NUMBER_ERROR,
        KF_SLOT_NUMBER_ERROR,
        KF_FINISHED,
        TIMEOUT,
        KF_RESULT_NEGATIVE_ACK,
        KF_RESULT_NO,
        KF_RESPONSE_LAST,
        ERROR,
        NOT_FOUND,

        // Synonyms.
        UNKNOWN = KF_UNKNOWN,
        OK = KF_OK,
        KF_RESULT_OK = KF_OK,
        KF_RESPONSE_OK = KF_OK,
        Response = KF_OK,
        // Too few bytes in the reply:
        KF_RESULT_FORMAT_ERROR = KF_DATA_LENGTH_ERROR,
        ErrorSize = KF_DATA_LENGTH_ERROR,
        // A reply with another function code than the one expected:
        KF_RESULT_REMOTE_ERROR = KF_FUNCTION_CODE_ERROR,
        ErrorBadResponse = KF_FUNCTION_CODE_ERROR,
        FINISHED = KF_FINISHED,
        // The exchange itself failed (no good reply):
        KF_RESULT_RI_TX_FAIL = TIMEOUT,
        ErrorCommunications = TIMEOUT,
        ErrorNak = KF_RESULT_NEGATIVE_ACK,
        // A plain ack instead of more events:
        KF_RESPONSE_NOMORE = KF_RESULT_NO
    }

    /// <summary>
    /// Holds module details in plain fields with no methods. The fields keep their defaults, 0 or
    /// null, until other code sets them.
    /// </summary>
    public class ModuleInfoData
    {
        public int cardID;
        public string hwVersion;
        public int mc30SwVersion;
        public int minScanTime;
        public int numAnIn;
        public int numAnOut;
        public int numDigIn;
        public int numDigOut;
        public int numEthernet;
        public int numOption;
        public int numSerial;
        public int numUSB;
        public int serialNumber;
        public string swVersion;
    }

    /// <summary>
    /// Decoded RTU status reply. The payload is a fixed 17-byte block, with the protocol count at
    /// offset 16 (0x10), followed by one byte per protocol.
    /// </summary>
    public class KFStatusEventArgs : KFResponseEventArgs
    {
        public int FirmwareVersion;
        public byte Flags;
        public short TimeZone;
        public bool TimeZoneEnabled;
        public int FlashSize;
        public int ProtocolNum;
        public List<int> Protocols;
        public int RAMSize;
        public DateTime RTUTime;
        public int UserFlashFree;

        /// <summary>
        /// The 16-bit fields are big-endian (high byte first), and so is the clock at offset 2
        /// (ToLittleEndUInt32 reads the high byte first). HasEnoughBytes must pass before
        /// this runs.
        /// </summary>
        public override void FromBytes(byte[] b)
        {
            // Example: bytes 0x01,0x02 give 258.
            this.FirmwareVersion = (b[0] * 256) + b[1];
            // The value counts seconds from the Unix epoch; for example, 86400 gives one day after
            // it. The DateTime built here has unspecified Kind, so it is marked neither UTC nor
            // local.
            uint totalSecs = ToLittleEndUInt32(b, 2);
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);
            this.RTUTime = unixEpoch.AddSeconds(totalSecs);
            // The bytes are read as an unsigned 0..65535 value and then cast, so 0xFF,0xC4 (65476)
            // becomes -60.
            this.TimeZone = (short) ((b[6] * 256) + b[7]);
            // Any nonzero byte counts as enabled.
            this.TimeZoneEnabled = Convert.ToBoolean(b[8]);
            // When enabled, the sign is flipped: -60 becomes 60 and 60 becomes -60. When disabled,
            // the raw signed value is kept.
            if (this.TimeZoneEnabled)
            {
                if (this.TimeZone < 0)
                {
                    this.TimeZone = (short) Math.Abs(this.TimeZone);
                }
                else
                {
                    this.TimeZone = (short) (this.TimeZone * -1);
                }
            }
            this.Flags = b[9];
            this.RAMSize = (b[10] * 256) + b[11];
            this.FlashSize = (b[12] * 256) + b[13];
            this.UserFlashFree = (b[14] * 256) + b[15];
            // The count byte is at 0x10 and the entries follow from 0x11, one byte each. For
            // example, a count of 3 reads offsets 17, 18 and 19.
            this.ProtocolNum = b[0x10];
            this.Protocols = new List<int>();
            for (int i = 0; i < this.ProtocolNum; i++)
            {
                this.Protocols.Add(b[0x11 + i]);
            }
        }

        public override bool HasEnoughBytes(byte[] b)
        {
            // A reply needs the 17 fixed bytes plus one byte per protocol, so a count of 3 needs
            // at least 20 bytes. The 0x11 length test runs first, so b[0x10] is only read once it
            // exists.
            return (base.HasEnoughBytes(b) && ((b.Length >= 0x11) && 
                (b.Length >= (0x11 + b[0x10]))));
        }

        /// <summary>
        /// No status-specific payload is built here, and the result is whatever the base class
        /// returns.
        /// </summary>
        public override byte[] ToBytes()
        {
            return base.ToBytes();
        }

        /// <summary>
        /// Lists the decoded fields for display. TimeZoneEnabled and the individual protocol
        /// numbers are not printed, and a null Address prints as an empty value.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            string address = "";
            
            if (Address != null)
            {
                address = this.Address.ToString();
            }

            sb.AppendLine("IP Address = " + address);
            sb.AppendLine("RTU Address = " + this.InitiatingRTU);
            sb.AppendLine("FirmwareVersion = " + this.FirmwareVersion);
            sb.AppendLine("RTUTime = " + this.RTUTime);
            sb.AppendLine("TimeZone = " + this.TimeZone);
            sb.AppendLine("Flags = " + this.Flags);
            sb.AppendLine("RAMSize = " + this.RAMSize);
            sb.AppendLine("FlashSize = " + this.FlashSize);
            sb.AppendLine("UserFlashFree = " + this.UserFlashFree);
            sb.AppendLine("ProtocolNum = " + this.ProtocolNum);
            return sb.ToString();
        }
    }

    /// <summary>
    /// One event reported by an RTU. Other code fills the fields, and here only ToString reads
    /// them.
    /// </summary>
    public class RTUEvent
    {
        public int DataType;
        public int Flags;
        public uint Id;
        public int Priority;
        public ushort RTUNumber;
        public uint Timestamp;
        public int TimestampMsec;
        public int Type;
        public string Value;
        public string VariableName;

        /// <summary>
        /// Example: Id 5, Timestamp 1000, TimestampMsec 250, RTUNumber 3, VariableName P1 and Value
        /// on give 'ID:5 Timestamp:1000 msec:250 rtu:3 P1=on'.
        /// </summary>
        public override string ToString()
        {
            return "ID:" + this.Id + " Timestamp:" + this.Timestamp +
                 " msec:" + this.TimestampMsec + " rtu:" + this.RTUNumber + " " +
                 this.VariableName + "=" + this.Value;
        }

    }

    /// <summary>
    /// The payload is a 4-byte big-endian file id.
    /// </summary>
    public class AckReqFileStartArgs : KFResponseEventArgs
    {
        public uint FileId = 0;

        public override void FromBytes(byte[] b)
        {
            // Bytes past the first four are ignored.
            this.FileId = KFGenericPacket.ToLittleEndUInt32(b, 0);
        }

        public override bool HasEnoughBytes(byte[] b)
        {
            // Only the id is needed, so any payload of four or more bytes passes.
            return b.Length >= 4;
        }

        public override byte[] ToBytes()
        {
            return base.ToBytes();
        }
    }

    public class AckReqFileDataArgs : KFResponseEventArgs
    {
        /// <summary>
        /// Sized by the smaller of the declared length and the bytes actually present after the
        /// header.
        /// </summary>
        public byte[] Chunk = null;
        public uint FileId = 0;
        public byte NumBytes = 0;
        public ushort SequenceNumber = 0;

        /// <summary>
        /// Layout: file id (4 bytes BE), sequence (2 bytes BE), declared length (1 byte), then
        /// chunk data from offset 7.
        /// </summary>
        public override void FromBytes(byte[] b)
        {
            this.FileId = KFGenericPacket.ToLittleEndUInt32(b, 0);
            this.SequenceNumber = KFGenericPacket.ToLittleEndUInt16(b, 4);
            this.NumBytes = b[6];
            // The length is clamped to the bytes present: a declared length of 200 with a 107-byte
            // payload copies 100 bytes. When HasEnoughBytes has passed first, the declared length
            // always fits.
            int len = Math.Min(this.NumBytes, b.Length - 7);
            this.Chunk = new byte[len];
            Array.Copy(b, 7, this.Chunk, 0, len);
        }

        public override bool HasEnoughBytes(byte[] b)
        {
            // The 7-byte header must be present before b[6] is read. After that, the whole
            // declared chunk must be present; for example, a length of 10 needs 17 bytes.
            bool Retval = (b.Length >= 7);
            if (Retval)
            {
                Retval = (b.Length >= (7 + b[6]));
            }
            return Retval;
        }

        public override byte[] ToBytes()
        {
            return base.ToBytes();
        }
    }

    /// <summary>
    /// Holds a batch of events and the index it starts at.
    /// </summary>
    public class KFSendEventLogNewEventArgs : KFResponseEventArgs
    {
        public int NumberOfEvents;
        public uint PointerStartIndex;
        public List<RTUEvent> RTUEvents;

        public override string ToString()
        {
            string Retval = "PointerStartIndex:" + this.PointerStartIndex + " NumberOfEvents:" + this.NumberOfEvents;
            // A null event list prints only the counters. Otherwise each event goes on its own
            // indented line.
            if (this.RTUEvents != null)
            {
                foreach (RTUEvent Evt in this.RTUEvents)
                {
                    Retval += "\n     " + Evt;
                }
            }
            return Retval;
        }
    }

	#region KFSendEventsEventArgs
	/// <summary>
	/// Holds a batch of events plus counters, with the same ToString pattern: counters first, then
	/// one indented line per event when the list is not null.
	/// </summary>
	public class KFSendEventsEventArgs : KFResponseEventArgs
	{
		public ushort EventsRemaining;
		public int FuncCode;
		public int NumberOfEvents;
		public List<RTUEvent> RTUEvents;

		public override string ToString()
		{
			string Retval = "FuncCode:" + this.FuncCode + " EventsRemaining:" + this.EventsRemaining +
				" NumEvents:" + this.NumberOfEvents;
			if (this.RTUEvents != null)
			{
				foreach (RTUEvent Evt in this.RTUEvents)
				{
					Retval += "\n     " + Evt;
				}
			}
			return Retval;
		}
	}
	#endregion
	#region KFSimpleAckEventArgs
	/// <summary>
	/// Payload of a plain acknowledgement, which carries no data.
	/// </summary>
	public class KFSimpleAckEventArgs : KFResponseEventArgs
	{
		public override bool HasEnoughBytes(byte[] b)
		{
			// Any payload passes, even an empty one, because an ack reads no bytes.
			return true;
		}

		public override byte[] ToBytes()
		{
			// Returns null, not an empty array, so a caller must handle null before using the
			// result.
			return null;
		}
	}
	#endregion
	#region KFSendMultiDataArgs
	/// <summary>
	/// Layout: point count (1 byte), then 4 bytes per point, made up of an ID (Int16 BE) and a
	/// value (Int16 BE).
	/// </summary>
	public class KFSendMultiDataArgs : KFResponseEventArgs
	{
		public byte[] Bytes = null;
		public short[] IDs = null;
		public byte NumPoints = 0;
		public short[] Vals = null;

		public override void FromBytes(byte[] b)
		{
			// Keeps the payload array itself, not a copy.
			this.Bytes = b;
			this.NumPoints = b[0];
			this.IDs = new short[this.NumPoints];
			this.Vals = new short[this.NumPoints];
			// Point i has its id at offset 1+4i and its value at 3+4i, so point 0 uses bytes 1-4
			// and point 1 uses bytes 5-8.
			for (int i = 0; i < this.NumPoints; i++)
			{
				this.IDs[i] = KFGenericPacket.ToLittleEndInt16(b, 1 + (i * 4));
				this.Vals[i] = KFGenericPacket.ToLittleEndInt16(b, 3 + (i * 4));
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			// A payload needs the count byte plus four bytes per point, so 2 points need 9 bytes.
			// The first test rejects a lone count byte, so a zero-point payload must be at least
			// two bytes long.
			return (b.Length > 1) && (b.Length >= ((b[0] * 4) + 1));
		}

		public override byte[] ToBytes()
		{
			return base.ToBytes();
		}
	}
	#endregion
	#region KFSendNumberEventArgs
	public class KFSendNumberEventArgs : KFResponseEventArgs
	{
		public int Number;
	}
	#endregion
	#region KfSetCommsAnalyserArgs
	public class KfSetCommsAnalyserArgs : KFResponseEventArgs
	{
		/// <summary>
		/// These defaults (on, slot 0, port 0) stay in place when FromBytes gets null or fewer than
		/// 3 bytes.
		/// </summary>
		public bool AnalyserOn = true;
		public byte Port = 0;
		public byte Slot = 0;

		public override void FromBytes(byte[] b)
		{
			if ((b != null) && (b.Length >= 3))
			{
				// Any nonzero byte reads as on. ToBytes always writes 16 for on and 0 for off, so
				// a received 1 is sent back as 16.
				this.AnalyserOn = b[0] != 0;
				this.Slot = b[1];
				this.Port = b[2];
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			return b.Length >= 3;
		}

		public override byte[] ToBytes()
		{
			// Layout: on/off byte, then slot, then port, the same order FromBytes reads.
			byte[] Retval = new byte[3];
			Retval[0] = (byte)(this.AnalyserOn ? 16 : 0);
			Retval[1] = this.Slot;
			Retval[2] = this.Port;
			return Retval;
		}
	}
	#endregion
	#region ReqFileStartArgs
	/// <summary>
	/// Request to start reading a file. Its payload is just the path as ASCII text.
	/// </summary>
	public class ReqFileStartArgs : KFResponseEventArgs
	{
		public static string CP30PATHBASE = "usr/kingfisher/var";
		public string FilePath = "";
		private static readonly ASCIIEncoding _encoding = new ASCIIEncoding();

		public override void FromBytes(byte[] b)
		{
			// Every byte is decoded, with no length prefix or terminator removed. ASCII decoding
			// turns bytes above 0x7F into '?'.
			this.FilePath = Encoding.ASCII.GetString(b);
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			// Only payloads of two or more bytes pass, so a one-character path is rejected.
			return b.Length > 1;
		}

		public override byte[] ToBytes()
		{
			// Encodes one byte per character, with no terminator or length. Non-ASCII characters
			// become '?'.
			return _encoding.GetBytes(this.FilePath);
		}
	}
	#endregion
	#region ReqFileDataArgs
	/// <summary>
	/// Asks for one block of a file by file id and sequence number.
	/// </summary>
	public class ReqFileDataArgs : KFResponseEventArgs
	{
		public uint FileId = 0;
		public ushort SequenceNumber = 0;

		public override void FromBytes(byte[] b)
		{
			this.FileId = KFGenericPacket.ToLittleEndUInt32(b, 0);
			// A payload of 4 or 5 bytes sets only the file id and leaves SequenceNumber as it was.
			// Fewer than 4 bytes cannot be read at all.
			if (b.Length >= 6)
			{
				this.SequenceNumber = KFGenericPacket.ToLittleEndUInt16(b, 4);
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			return b.Length >= 6;
		}

		public override byte[] ToBytes()
		{
			// Builds a fixed 6-byte payload with the file id at offset 0 and the sequence at 4,
			// the same offsets FromBytes reads.
			byte[] b = new byte[6];
			this.UInt32ToBytes(this.FileId, b, 0);
			this.UInt16ToBytes(this.SequenceNumber, b, 4);
			return b;
		}
	}
	#endregion
	#region SendDataToFileStartArgs
	/// <summary>
	/// Request to start writing a file. It carries the path as ASCII text in the same form as
	/// ReqFileStartArgs.
	/// </summary>
	public class SendDataToFileStartArgs : KFResponseEventArgs
	{
		public static string CP30PATHBASE = "usr/kingfisher/var";
		public string FilePath = "";
		private static readonly ASCIIEncoding _encoding = new ASCIIEncoding();

		public override void FromBytes(byte[] b)
		{
			this.FilePath = Encoding.ASCII.GetString(b);
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			return b.Length > 1;
		}

		public override byte[] ToBytes()
		{
			return _encoding.GetBytes(this.FilePath);
		}
	}
	#endregion
	#region SendDataToFileArgs
	/// <summary>
	/// One block of file data to write, using the same 7-byte header and chunk layout that
	/// AckReqFileDataArgs reads.
	/// </summary>
	public class SendDataToFileArgs : KFResponseEventArgs
	{
		public byte[] Chunk = null;
		public uint FileId = 0;
		public byte NumBytes = 0;
		public ushort SequenceNumber = 0;
		private static ASCIIEncoding _encoding = new ASCIIEncoding();

		public override void FromBytes(byte[] b)
		{
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			return b.Length >= 4;
		}

		public override byte[] ToBytes()
		{
			// The buffer is the 7-byte header plus the chunk. NumBytes is a byte, so a payload is
			// at most 262 bytes.
			int len = this.NumBytes + 7;
			byte[] b = new byte[len];
			this.UInt32ToBytes(this.FileId, b, 0);
			this.UInt16ToBytes(this.SequenceNumber, b, 4);
			b[6] = this.NumBytes;
			// Only the first NumBytes of Chunk are copied, so Chunk must hold at least that many
			// bytes. For example, NumBytes 100 fills offsets 7 to 106.
			Array.Copy(this.Chunk, 0, b, 7, this.NumBytes);
			return b;
		}
	}
	#endregion
}
