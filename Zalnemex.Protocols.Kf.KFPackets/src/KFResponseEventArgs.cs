using System;
using System.Net;
using System.Text;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// Base for every payload type; subclasses override HasEnoughBytes before FromBytes so parsing
	/// can index the buffer without bounds checks.
	/// </summary>
	public class KFResponseEventArgs : EventArgs
	{
		/// <summary>
		/// Port Address 
		/// </summary>
		public IPAddress Address = null;

		/// <summary>
		/// Bits per second
		/// </summary>
		public int Bps = 0;

		/// <summary>
		/// COM port, only used if port is from RTU.ProtocolSettings.Comms.ComPort
		/// </summary>
		public string Com = null;

		public RxResult CommResult = RxResult.RX_OK;

		/// <summary>
		/// Result of server exchange
		/// </summary>
		public KFResult KFProtocolResult = KFResult.KF_UNKNOWN;

		/// <summary>
		/// RTU Address of Zalnemex that initiated the communication
		/// </summary>
		public int InitiatingRTU = 0;

		public virtual void FromBytes(byte[] b)
		{

		}		

		/// <summary>
		/// Determines whether there are enough bytes in the packet payload 
		/// for this protocol to be sure the KF"" command is valid.
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public virtual bool HasEnoughBytes(byte[] b)
		{
			// The base accepts any non-null buffer, including an empty one; subclasses tighten
			// this to their own minimum length.
			bool rtn = true;
			if (b == null)
			{
				rtn = false;
			}

			return rtn;
		}

		public virtual byte[] ToBytes()
		{
			throw new Exception("ToBytes() not implemented");
		}

		/// <summary>
		/// Despite the name these read big-endian: the high byte comes first, so bytes 0x01,0x02 at
		/// offset give 0x0102 = 258 on a little-endian host.
		/// </summary>
		public short ToLittleEndInt16(byte[] b, int offset)
		{
			var littleEnd = new[]{b[offset+1],b[offset]};
			return BitConverter.ToInt16(littleEnd,0);
		}

		public int ToLittleEndInt32(byte[] b, int offset)
		{
			var littleEnd = new[] { b[offset + 3], b[offset + 2], b[offset + 1], b[offset + 0] };
			return BitConverter.ToInt32(littleEnd, 0);
		}

		public ushort ToLittleEndUInt16(byte[] b, int offset)
		{
			var littleEnd = new[] { b[offset + 1], b[offset + 0] };
			return BitConverter.ToUInt16(littleEnd, 0);
		}

		public uint ToLittleEndUInt32(byte[] b, int offset)
		{
			var littleEnd = new[] {b[offset + 3], b[offset + 2], b[offset + 1], b[offset + 0]};
			return BitConverter.ToUInt32(littleEnd, 0);
		}

		/// <summary>
		/// Writes most significant byte first, the inverse of ToLittleEndUInt16, so 0x1234 becomes
		/// 0x12,0x34 at offset.
		/// </summary>
		public void UInt16ToBytes(ushort n, byte[] b, int offset)
		{
			var tmp = BitConverter.GetBytes(n);
			for (var i = 0; i < tmp.Length; i++)
			{
				b[offset + tmp.Length - i - 1] = tmp[i];
			}
		}
		public void UInt32ToBytes(uint n, byte[] b, int offset)
		{
			var tmp = BitConverter.GetBytes(n);
			for (var i = 0; i < tmp.Length; i++)
			{
				b[offset + tmp.Length - i - 1] = tmp[i];
			}
		}
	}
}
