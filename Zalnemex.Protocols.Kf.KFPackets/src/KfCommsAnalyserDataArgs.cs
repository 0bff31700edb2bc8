using System;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// Containns raw protocol comms between local rtu and master
	/// Offset
	/// 0        2 (Mode and Extended Format) OR ((R/T) and Data Length) 
	/// 1        2 Data Length Upper
	/// 2        2 Data Length lower
	/// 3        2 ..
	/// (DataLength + 1)
	/// Mode and Extended Format 4 bit
	/// Anlogous to the Data Length fild but gives up to 65535 bytes to be sent
	/// Values between 1 and 15 overlap with the short format for backward
	/// Compatability and are same as (R/T) and Data Length aboce.
	/// Data Length     1 this (and the desclaration in Data Field) overlaps with Extended Format
	/// Data Length Up  2 can hold up to 254 data and use the R/T
	/// Data Length Up  3 Up        can be redundant data
	/// Data                      comms analayser data
	/// </summary>
	public class KfCommsAnalyserDataArgs : KFResponseEventArgs
	{
		public byte[] Data = null;

		/// <summary>
		/// When true the maximum data that can be sett is the ushort max
		/// Takes 3 bytes in payload
		/// When false the maximum data that can be sent is byte max
		/// Takes 2 bytes in payload
		/// </summary>
		public bool ExtendedFormat = true;

		public DataMode Mode = DataMode.RX;

		public int NumBytes = 0;

		public enum DataMode
		{
			RX = 0x02,
			TX = 0x03,
			RX_ERROR = 0x04,
			TX_ERROR = 0x05,
			INFO = 0x06,
			NONE = 0x07,
			Error = 0x08,
			Corrected = 0x09,
			UserAction = 0x0A,
			Invalid = 0x0B
		}

		private const byte ExtendedFormatMask = 0x10;

		private const byte ModeMask = 0x0F;

		public const int ModeAndExtendedFormatOffset = 0;
		public const int ModeOffset = 0;
		public const int DataLengthOffset = 1;
		public const int DataLengthHigherOffset = 1;
		public const int DataLengthLowerOffset = 2;

		public override void FromBytes(byte[] b)
		{
			// Parsing is skipped entirely below two bytes, leaving the previous field values in
			// place.
			if (b != null && b.Length >= 2)
			{
				ExtendedFormat = ((b[ModeAndExtendedFormatOffset] & ExtendedFormatMask) != 0);	
				int v = b[ModeAndExtendedFormatOffset] & ModeMask;
				// Unknown mode nibbles leave Mode unchanged rather than throwing.
				if (Enum.IsDefined(typeof(DataMode), v))
				{
					Mode = (DataMode)v;
				}		
				if (!ExtendedFormat || b.Length > DataLengthLowerOffset)
				{
					// Extended length is big-endian over bytes 1 and 2, e.g. 0x01,0x2C gives 300;
					// short format uses byte 1 alone.
					NumBytes = ExtendedFormat ? b[DataLengthHigherOffset] * 256 + b[DataLengthLowerOffset] : b[DataLengthHigherOffset];
					// Extended data starts at 4, not 3, so byte 3 is skipped.
					int dataOffset = ExtendedFormat ? 4 : 2;
					int len = NumBytes + dataOffset;
					// A payload shorter than the declared length leaves Data null while NumBytes
					// is already updated.
					if (b.Length >= len)
					{
						Data = new byte[NumBytes];
						Array.Copy(b, dataOffset, Data, 0, NumBytes);
					}
				}
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			bool rtn = b.Length >= 2;
			if (rtn)
			{
				bool extended = (b[ModeAndExtendedFormatOffset] & ExtendedFormatMask) != 0;
				// An extended header needs at least three bytes before the length can be read.
				if (extended && b.Length <= DataLengthLowerOffset)
				{
					return false;
				}
				int numBytes = extended ? b[DataLengthHigherOffset] * 256 + b[DataLengthLowerOffset] : b[DataLengthHigherOffset];
				rtn = b.Length >= numBytes + (extended ? 4 : 2);
			}
			return rtn;
		}

		/// <summary>
		/// Always writes the short format, so NumBytes above 255 is truncated in the length byte
		/// and the extended flag is never set.
		/// </summary>
		public override byte[] ToBytes()
		{
			var rtn = new byte[2 + NumBytes];
			rtn[0] = (byte)Mode;
			rtn[1] = (byte)NumBytes;
			Array.Copy(Data, 0, rtn, 2, NumBytes);
			return rtn;
		}
	}
}
