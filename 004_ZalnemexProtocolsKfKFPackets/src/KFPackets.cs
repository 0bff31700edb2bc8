namespace Zalnemex.Protocols.Kf.KFPackets
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    
    /// <summary>
    /// Values are the function-code bytes sent on the wire, so renumbering a member changes the
    /// protocol. Each KF2 code in the ack and status pairs is its partner with the high bit clear:
    /// 128 becomes 0, 129 becomes 1, 162 becomes 34 and 163 becomes 35.
    /// </summary>
    public enum KFFuncCodes
    {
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
        ReqRTUStatusDiscovery = 245
    }

    /// <summary>
    /// Numbering starts at 1, so a default-initialised value of 0 is not any named member.
    /// </summary>
    public enum RxResult
    {
        RX_OK = 1,
        RX_TIMEOUT_ERROR,
        RX_MSG_NUMBER_ERROR,
        RX_CRC_ERROR,
        RX_UNKNOWN_DATA_ERROR,
        RX_ACK
    }

    /// <summary>
    /// Numbering starts at 1, so a default-initialised value of 0 is not any named member.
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
        KF_FINISHED
    }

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
        /// The 16-bit fields are big-endian (high byte first), but the clock at offset 2 is read
        /// little-endian. Keep each field's byte order as it is. HasEnoughBytes must pass before
        /// this runs.
        /// </summary>
        public override void FromBytes(byte[] b)
        {
            this.FirmwareVersion = (b[0] * 256) + b[1];
            // The value is seconds since 1970-01-01. The resulting DateTime has Kind Unspecified.
            uint totalSecs = ToLittleEndUInt32(b, 2);
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);
            this.RTUTime = unixEpoch.AddSeconds(totalSecs);
            this.TimeZone = (short) ((b[6] * 256) + b[7]);
            this.TimeZoneEnabled = Convert.ToBoolean(b[8]);
            // When the time zone is enabled, its sign is inverted, so a raw 600 is stored as -600
            // and a raw -600 as 600. When it is disabled, the raw value is kept.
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
            byte temp = b[9];
            this.Flags = temp;
            this.RAMSize = (b[10] * 256) + b[11];
            this.FlashSize = (b[12] * 256) + b[13];
            this.UserFlashFree = (b[14] * 256) + b[15];
            // Byte 16 holds the protocol count, and one byte per protocol follows from offset 17.
            this.ProtocolNum = b[0x10];
            this.Protocols = new List<int>();
            for (int i = 0; i < this.ProtocolNum; i++)
            {
                this.Protocols.Add(b[0x11 + i]);
            }
        }

        /// <summary>
        /// The packet needs 17 fixed bytes plus one byte per protocol. For example, a count of 3 in
        /// byte 16 needs at least 20 bytes.
        /// </summary>
        public override bool HasEnoughBytes(byte[] b)
        {
            return (base.HasEnoughBytes(b) && ((b.Length >= 0x11) && 
                (b.Length >= (0x11 + b[0x10]))));
        }

        public override byte[] ToBytes()
        {
            return base.ToBytes();
        }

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

        public override string ToString()
        {
            string Retval = "ID:" + this.Id + " Timestamp:" + this.Timestamp +
                 " msec:" + this.TimestampMsec + " rtu:" + this.RTUNumber + " " +
                 this.VariableName + "=" + this.Value;
            return Retval;
        }

    }

    /// <summary>
    /// The payload is a 4-byte little-endian file id.
    /// </summary>
    public class AckReqFileStartArgs : KFResponseEventArgs
    {
        public uint FileId = 0;

        public override void FromBytes(byte[] b)
        {
            this.FileId = KFGenericPacket.ToLittleEndUInt32(b, 0);
        }

        public override bool HasEnoughBytes(byte[] b)
        {
            bool Retval = (b.Length >= 4);
            return Retval;
        }

        public override byte[] ToBytes()
        {
            return base.ToBytes();
        }
    }

    public class AckReqFileDataArgs : KFResponseEventArgs
    {
        public byte[] Chunk = null;
        public uint FileId = 0;
        public byte NumBytes = 0;
        public ushort SequenceNumber = 0;

        /// <summary>
        /// Layout: file id (4 bytes LE), sequence (2 bytes LE), declared length (1 byte), then
        /// chunk data from offset 7.
        /// </summary>
        public override void FromBytes(byte[] b)
        {
            this.FileId = KFGenericPacket.ToLittleEndUInt32(b, 0);
            this.SequenceNumber = KFGenericPacket.ToLittleEndUInt16(b, 4);
            this.NumBytes = b[6];
            // The chunk is clamped to the bytes actually present. For example, NumBytes 50 in a
            // 40-byte buffer yields 33 bytes. Chunk.Length can therefore be smaller than NumBytes.
            int len = Math.Min((int)this.NumBytes, (int)(b.Length - 7));
            this.Chunk = new byte[len];
            Array.Copy(b, 7, this.Chunk, 0, len);
        }

        /// <summary>
        /// This checks the 7-byte header first so that b[6] is within range, then requires the
        /// whole declared chunk.
        /// </summary>
        public override bool HasEnoughBytes(byte[] b)
        {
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

    public class KFSendEventLogNewEventArgs : KFResponseEventArgs
    {
        public int NumberOfEvents;
        public uint PointerStartIndex;
        public List<RTUEvent> RTUEvents;

        public override string ToString()
        {
            string Retval = "PointerStartIndex:" + this.PointerStartIndex + " NumberOfEvents:" + this.NumberOfEvents;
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
	/// A simple ack carries no payload. Any buffer counts as enough, and ToBytes returns null
	/// rather than an empty array.
	/// </summary>
	public class KFSimpleAckEventArgs : KFResponseEventArgs
	{
		public override bool HasEnoughBytes(byte[] b)
		{
			bool Retval = true;
			return Retval;
		}

		public override byte[] ToBytes()
		{
			return null;
		}
	}
	#endregion
	#region KFSendMultiDataArgs
	/// <summary>
	/// Layout: point count (1 byte), then 4 bytes per point, made up of an ID (Int16 LE) and a
	/// value (Int16 LE).
	/// </summary>
	public class KFSendMultiDataArgs : KFResponseEventArgs
	{
		public byte[] Bytes = null;
		public short[] IDs = null;
		public byte NumPoints = 0;
		public short[] Vals = null;

		public override void FromBytes(byte[] b)
		{
			// This keeps a reference to the caller's buffer, not a copy.
			this.Bytes = b;
			this.NumPoints = b[0];
			this.IDs = new short[this.NumPoints];
			this.Vals = new short[this.NumPoints];
			for (int i = 0; i < this.NumPoints; i++)
			{
				// For point i, the ID is at offset 1+4i and the value at 3+4i. For example, point
				// 1 has its ID at 5 and its value at 7.
				this.IDs[i] = KFGenericPacket.ToLittleEndInt16(b, 1 + (i * 4));
				this.Vals[i] = KFGenericPacket.ToLittleEndInt16(b, 3 + (i * 4));
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			// The packet needs 1 + 4×count bytes, so two points need 9. It also needs at least 2
			// bytes, so a zero-point packet of a single byte is refused.
			bool Retval = (b.Length > 1) && (b.Length >= ((b[0] * 4) + 1));
			return Retval;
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
		public bool AnalyserOn = true;
		public byte Port = 0;
		public byte Slot = 0;

		/// <summary>
		/// With a null buffer or fewer than 3 bytes, the fields keep their previous values.
		/// </summary>
		public override void FromBytes(byte[] b)
		{
			if ((b != null) && (b.Length >= 3))
			{
				// Any nonzero byte means on, so the 16 written by ToBytes reads back as on.
				this.AnalyserOn = b[0] != 0;
				this.Slot = b[1];
				this.Port = b[2];
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			bool Retval = b.Length >= 3;
			return Retval;
		}

		public override byte[] ToBytes()
		{
			byte[] Retval = new byte[3];
			// "On" is encoded as 16, not 1.
			Retval[0] = (byte)(this.AnalyserOn ? 16 : 0);
			Retval[1] = this.Slot;
			Retval[2] = this.Port;
			return Retval;
		}
	}
	#endregion
	#region ReqFileStartArgs
	public class ReqFileStartArgs : KFResponseEventArgs
	{
		public static string CP30PATHBASE = "usr/kingfisher/var";
		public string FilePath = "";
		private static readonly ASCIIEncoding _encoding = new ASCIIEncoding();

		public override void FromBytes(byte[] b)
		{
			// ASCII decoding turns any byte above 0x7F into '?'. The whole buffer becomes the
			// path, including any trailing zero bytes.
			this.FilePath = Encoding.ASCII.GetString(b);
		}

		/// <summary>
		/// At least 2 bytes are required, so a single-character path is refused.
		/// </summary>
		public override bool HasEnoughBytes(byte[] b)
		{
			bool Retval = (b.Length > 1);
			return Retval;
		}

		public override byte[] ToBytes()
		{
			// Characters outside ASCII are encoded as '?', so such paths do not round-trip.
			return _encoding.GetBytes(this.FilePath);
		}
	}
	#endregion
	#region ReqFileDataArgs
	public class ReqFileDataArgs : KFResponseEventArgs
	{
		public uint FileId = 0;
		public ushort SequenceNumber = 0;

		/// <summary>
		/// The file id needs at least 4 bytes. Without 6 bytes, SequenceNumber keeps its previous
		/// value.
		/// </summary>
		public override void FromBytes(byte[] b)
		{
			this.FileId = KFGenericPacket.ToLittleEndUInt32(b, 0);
			if (b.Length >= 6)
			{
				this.SequenceNumber = KFGenericPacket.ToLittleEndUInt16(b, 4);
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			bool Retval = (b.Length >= 6);
			return Retval;
		}

		/// <summary>
		/// This writes the same 6-byte layout that FromBytes reads: file id at 0 and sequence at 4.
		/// </summary>
		public override byte[] ToBytes()
		{
			byte[] b = new byte[6];
			this.UInt32ToBytes(this.FileId, b, 0);
			this.UInt16ToBytes(this.SequenceNumber, b, 4);
			return b;
		}
	}
	#endregion
	#region SendDataToFileStartArgs
	public class SendDataToFileStartArgs : KFResponseEventArgs
	{
		public static string CP30PATHBASE = "usr/kingfisher/var";
		public string FilePath = "";
		private static readonly ASCIIEncoding _encoding = new ASCIIEncoding();

		/// <summary>
		/// ASCII decoding turns any byte above 0x7F into '?'. The whole buffer becomes the path.
		/// </summary>
		public override void FromBytes(byte[] b)
		{
			this.FilePath = Encoding.ASCII.GetString(b);
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			bool Retval = (b.Length > 1);
			return Retval;
		}

		/// <summary>
		/// Characters outside ASCII are encoded as '?'.
		/// </summary>
		public override byte[] ToBytes()
		{
			return _encoding.GetBytes(this.FilePath);
		}
	}
	#endregion
	#region SendDataToFileArgs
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
			bool Retval = b.Length >= 4;
			return Retval;
		}

		/// <summary>
		/// This writes the same 7-byte header as AckReqFileDataArgs, followed by the chunk, so the
		/// packet is at most 255 + 7 = 262 bytes. Chunk must be non-null and hold at least NumBytes
		/// bytes, or Array.Copy throws.
		/// </summary>
		public override byte[] ToBytes()
		{
			int len = this.NumBytes + 7;
			byte[] b = new byte[len];
			this.UInt32ToBytes(this.FileId, b, 0);
			this.UInt16ToBytes(this.SequenceNumber, b, 4);
			b[6] = this.NumBytes;
			Array.Copy(this.Chunk, 0, b, 7, this.NumBytes);
			return b;
		}
	}
	#endregion
}
