using System;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// Static forms of the readers that KFResponseEventArgs holds as instance members, for payload
	/// classes that read fields outside an instance. They read the same byte order: the first byte
	/// at offset is the most significant.
	/// </summary>
	public static class KFGenericPacket
	{
		public static short ToLittleEndInt16(byte[] b, int offset)
		{
			var littleEnd = new[] { b[offset + 1], b[offset] };
			return BitConverter.ToInt16(littleEnd, 0);
		}

		public static ushort ToLittleEndUInt16(byte[] b, int offset)
		{
			var littleEnd = new[] { b[offset + 1], b[offset + 0] };
			return BitConverter.ToUInt16(littleEnd, 0);
		}

		public static uint ToLittleEndUInt32(byte[] b, int offset)
		{
			var littleEnd = new[] { b[offset + 3], b[offset + 2], b[offset + 1], b[offset + 0] };
			return BitConverter.ToUInt32(littleEnd, 0);
		}
	}
}
