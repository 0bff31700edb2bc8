/*
 * Holds one decoded event log record. Secs and Millisecs keep the raw timestamp, and Time is
 * derived from them. Index, DataType, Ref and the other fields are filled by
 * KF2SendEventLogArgs.FromBytes.
 */
using System;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// See the documnetation in G3KFLogEvent for how the payload is defined.
	/// </summary>
	public class KFLogEvent
	{
		public uint Secs = 0;
		public byte NumEvents = 0;
		public DateTime Time;
		public ushort Millisecs = 0;
		public int Value = 0;
		public int Ref = 0;
		public int DataType = 0;
		public byte Rtu = 0;
		public byte UserType = 0;
		public byte Priority = 0;
		public int Index = 0;

		/// <summary>
		/// The result ends with a line break of its own.
		/// </summary>
		public override string ToString()
		{
			return "Index:" + Index + " NumEvents:"
				+ NumEvents + " Time:" + Time + " Secs:" + Secs
				+ " Millisecs:" + Millisecs + " Value:" + Value + " Ref:" + Ref
				+ " DataType:" + DataType + " RTU:" + Rtu + " Priority:" + Priority
				+ " UserType:" + UserType + "\r\n";
		}

	}
}
