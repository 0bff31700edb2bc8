namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// File ID for target file
	/// 4 bytes
	/// 
	/// Sequence Number of next segment, incremented for each send
	/// 2 bytes
	/// 
	/// Time in secs since epoch that the file was last modified
	/// 4 bytes
	/// NOT CURRENTLY IMPLEMENTED
	/// </summary>
	public class AckSendDataToFileArgs : KFResponseEventArgs
	{
		public uint FileId = 0;
		public ushort SequenceNumber = 0;

		public override void FromBytes(byte[] b)
		{
			// Needs four bytes, which HasEnoughBytes requires.
			FileId = ToLittleEndUInt32(b, 0);
			// The sequence number is read only when all six bytes are present; otherwise it keeps
			// its previous value.
			if (b.Length >= 2 + 4)
			{
				SequenceNumber = ToLittleEndUInt16(b, 4);
			}
		}

		public override bool HasEnoughBytes(byte[] b)
		{
			return b.Length > 3;
		}

		public override byte[] ToBytes()
		{			
			return base.ToBytes();
		}
	}
}
