using System;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// A G3 Function which requests a selected log event from a remote port 
	/// within the network.
	/// Functions include 
	/// REQ_OLDESTLOG - Request the oldest log event the buffer holds.
	/// REQ_LATESTLOG - Request the newest event available. This sets the 
	/// requester index pointer in the remote log server to one greater 
	/// than the newest event,so the first request is for the newest event 
	/// NOT the newest -1 event.
	/// REQ_PREVIOUSLOG - Request the previous log file (subtract one from the 
	/// current index pointer)
	/// REQ_NEXTLOG - Request the next log file.
	/// REQ_NUMLOGS - Request the number of log recorded in the log buffer.
	/// </summary>
	public class KF2ReqEventLogArgs : KFResponseEventArgs
	{
		public byte LogFunction = 0;

		public string[] FuncNames = new[] {"", "Oldest Log", "Latest Log", "Previous Log", "Next Log", "Number of Logs","Reset Logs"};

		public string LogFunctionName
		{
			get
			{
				string rtn;
				// Zero and anything past "Reset Logs" report "Illegal Value".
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

		public byte Rtu;

		public int MessageIndex;

		public byte NumberOfLogs;

		/// <summary>
		/// Only next and previous requests carry a two-byte big-endian index at offsets 3 and 4.
		/// </summary>
		public override void FromBytes(byte[] b)
		{
			// A reset request may be one byte long by HasEnoughBytes, yet bytes 1 and 2 are read
			// unconditionally here.
			LogFunction = b[0];
			Rtu = b[1];
			NumberOfLogs = b[2];
			if (LogFunction == GET_NEXTLOG || LogFunction == GET_PREVIOUSLOG)
			{
				this.MessageIndex = b[3]*256 + b[4];
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			if (!(b == null || b.Length < 3))
			{
				var fc = b[0];
				var numBytesRequired = 0;
				switch (fc)
				{
					case GET_PREVIOUSLOG:
					case GET_NEXTLOG:
					{
						numBytesRequired = 5;
						break;
					}
					case RESET_LOGS:
					{
						numBytesRequired = 1;
						break;
					}
					default:
					{
						numBytesRequired = 3;
						break;
					}
				}
				return b.Length >= numBytesRequired;
			}
			return false;
		}

		public override byte[] ToBytes()
		{
			return base.ToBytes();
		}
		public override string ToString()
		{
			var rtn = LogFunctionName + "(" + LogFunction + ") RTU:" + Rtu + " Num Logs:" + NumberOfLogs;
			if (LogFunction == GET_NEXTLOG || LogFunction == GET_PREVIOUSLOG)
			{
				rtn += " Index:" + this.MessageIndex;
			}
			rtn += "\r\n";
			return rtn;
		}

		#region "Contained within Log Server Version8"
		public const byte GET_OLDESTLOG = 1;
		public const byte GET_LATESTLOG = 2;
		public const byte GET_PREVIOUSLOG = 3;
		public const byte GET_NEXTLOG = 4;
		public const byte GET_NUMLOGS = 5;
		public const byte RESET_LOGS = 6;

		#endregion

	}
}
