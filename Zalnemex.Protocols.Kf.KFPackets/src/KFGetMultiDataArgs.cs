using System;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// Payload comprises of
	/// Offset    Base Type  Content
	/// 0         U8         Number of data IDs to follow
	/// 1         U16        1st data id
	/// 3         U16        2nd data id
	/// 5         U16        3rd data id..
	/// </summary>
	public class KFGetMultiDataArgs : KFResponseEventArgs
	{
		public byte NumPoints = 0;
		public Int16[] IDs = null;

		/// <summary>
		/// Assumes HasEnoughBytes has passed; IDs are big-endian pairs starting at offset 1.
		/// </summary>
		public override void FromBytes(byte[] b)
		{
			NumPoints = b[0];
			IDs = new Int16[NumPoints];
			for (int n = 0; n < NumPoints; n++)
			{
				IDs[n] = ToLittleEndInt16(b, 1 + n*2);
			}
		}

		/// <summary>
		/// Determines whether there are enough bytes in the packet payload 
		/// for this protocol to be sure the KF2 command is valid.
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public override bool HasEnoughBytes(byte[] b)
		{
			// Requires 1 + 2 per ID, e.g. a count of 3 needs 7 bytes; a zero count still needs two
			// bytes.
			return b.Length > 1 && !(b.Length < ((((int)b[0]) * 2) + 1));
		}

		/// <summary>
		/// The count is stored in one byte, so more than 255 IDs wrap the count while all IDs are
		/// still written.
		/// </summary>
		public static byte[] MakeBytes(Int16[] ids)
		{
			int num = ids.Length;
			byte[] b = new byte[num * 2 + 1];
			b[0] = (byte)num;
			for (int n = 0; n < num; n++)
			{
				byte[] nb = System.BitConverter.GetBytes(ids[n]);
				b[1 + n * 2] = nb[1];
				b[2 + n * 2] = nb[0];
			}
			return b;
		}

		public override byte[] ToBytes()
		{
			return MakeBytes(IDs); 
		}
	}
}
