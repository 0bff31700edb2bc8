/*
 * Decodes an event log reply. Byte 0 is the function, byte 1 the RTU, and the rest depends on the
 * function. HasEnoughBytes must pass before FromBytes, which reads the payload without bounds
 * checks.
 */
using System;
using System.Collections.Generic;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KF2SendEventLogArgs : KFResponseEventArgs
	{
		/// <summary>
		/// Indexed by LogFunction, so reply codes 11 to 14 and codes 5 and 6 get readable names.
		/// </summary>
		public string[] FuncNames = new[] {"", "SOLD", "SLAT", "SNEX", "SNUM", "Number of Logs", "Reset Logs", "7", "8", "9", "10", "Oldest Log", "Latest Log", "Previous Log", "Next Log"};

		public LinkedList<KFLogEvent> LogEvents = null;
		public byte LogFunction = 0;

		public string LogFunctionName
		{
			get
			{
				string rtn;
				if (!(LogFunction <= 0 || LogFunction >= FuncNames.Length))
				{
					rtn = FuncNames[LogFunction];
				}
				else
				{
					rtn = "Illegal Value";
				}
				return rtn;
			}
		}

		public ushort MessageIndex = 0;
		public ushort NumberOfLogs = 0;

		public byte Rtu = 0;

		public override void FromBytes(byte[] b)
		{
			LogFunction = b[0];
			Rtu = b[1];
			switch (LogFunction)
			{
				case SEND_OLDESTLOG:
				case SEND_LATESTLOG:
				case SEND_PREVIOUSLOG:
				case SEND_NEXTLOG:
				{
					NumberOfLogs = b[2];
					// Big-endian: bytes 0x01, 0xF4 give 500.
					this.MessageIndex = (ushort)(b[4] + 256 * b[3]);
					// Counts whole 12-byte records, capped by the announced count; a 29-byte
					// payload gives (29 - 3) / 12 = 2.
					var numEvents = (b.Length - 3) / 12;
					numEvents = Math.Min(NumberOfLogs, numEvents);
					LogEvents = new LinkedList<KFLogEvent>();
					for (var n = 0; n < numEvents; n++)
					{
						var ev = new KFLogEvent();
						var r = 5 + n * 12;
						// A negative index wraps by 1000: MessageIndex 2 with 5 logs gives -3 for
						// the first event, which is stored as 997.
						ev.Index = (this.MessageIndex - this.NumberOfLogs + n);
						if (ev.Index < 0)
						{
							ev.Index += 1000;
						}
						ev.Secs = b[r + 0];
						ev.Secs = ev.Secs * 256 + b[r + 1];
						ev.Secs = ev.Secs * 256 + b[r + 2];
						ev.Secs = ev.Secs * 256 + b[r + 3];
						ev.Millisecs = b[r + 4];
						ev.Millisecs = (ushort)(ev.Millisecs * 256 + b[r + 5]);
						// Time is the Unix epoch plus the big-endian seconds and milliseconds read
						// above.
						ev.Time = new DateTime(1970, 1, 1, 0, 0, 0);
						ev.Time = ev.Time.AddSeconds(ev.Secs);
						ev.Time = ev.Time.AddMilliseconds(ev.Millisecs);
						ev.Value = b[r + 6];
						ev.Value = ev.Value * 256 + b[r + 7];
						// The top two bits of byte 8 are DataType and the low six are the high
						// part of Ref. Bytes 0x41 then 0x02 give DataType 1 and Ref 258.
						ev.DataType = (byte)(((b[r + 8]) & 0xC0) >> 6);
						ev.Ref = (b[r + 8]) & ~0xC0;
						ev.Ref = ev.Ref * 256 + b[r + 9];
						ev.Rtu = b[r + 10];
						// The low five bits are UserType and the top three are Priority.
						ev.UserType = (byte)(b[r + 11] & 0x1F);
						ev.Priority = (byte)(((b[r + 11]) & 0xE0) >> 5);
						LogEvents.AddLast(ev);
					}
					break;
				}
				case SEND_NUMLOGS:
				{
					// Here the count is 16-bit big-endian, not a single byte as in the event
					// replies.
					NumberOfLogs = (ushort)((b[2] << 8) + b[3]);
					break;
				}
				case ACK_RESET_LOGS:
				{
					break;
				}
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			var rtn = false;
			if (!(b == null || b.Length < 2))
			{
				// Unknown function codes leave rtn false.
				switch (b[0])
				{
					case SEND_OLDESTLOG:
					case SEND_LATESTLOG:
					case SEND_PREVIOUSLOG:
					case SEND_NEXTLOG:
					{
						// Byte 2 holds the log count, so at least three bytes are needed to read it.
						if (b.Length < 3)
						{
							break;
						}
						var numLogs = b[2];
						// Three logs need 5 + 36 = 41 bytes.
						var numBytesRequired = 5 + (12 * numLogs);
						rtn = b.Length >= numBytesRequired;
						break;
					}
					case SEND_NUMLOGS:
					{
						rtn = b.Length >= 4;
						break;
					}
					case ACK_RESET_LOGS:
					{
						rtn = b.Length >= 2;
						break;
					}
				}
			}
			return rtn;
		}

		public override byte[] ToBytes()
		{
			return base.ToBytes();
		}

		public override string ToString()
		{
			var rtn = LogFunctionName + "(" + LogFunction + ") RTU:" + Rtu + " Num Logs:" + NumberOfLogs + "\r\n";
			if (LogEvents != null)
			{
				foreach (var ev in LogEvents)
				{
					rtn += ev + "\r\n";
				}
			}
			return rtn;
		}

		#region "Contained within Log Server Version8"
		public const byte SEND_OLDESTLOG = 11;
		public const byte SEND_LATESTLOG = 12;
		public const byte SEND_PREVIOUSLOG = 13;
		public const byte SEND_NEXTLOG = 14;
		public const byte SEND_NUMLOGS = 5;
		public const byte ACK_RESET_LOGS = 6;
		#endregion

	}
}
