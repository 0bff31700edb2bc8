/*
 * Reads the same 7-byte header as KFSendFileEventArgs but no data, so FileBytes stays null.
 */
namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KFReqFileEventArgs : KFSendFileEventArgs
	{
		public override void FromBytes(byte[] b)
		{
			Segment = (b[0] << 8) + b[1];
			Offset = (b[2] << 8) + b[3];
			FileLength = b[4];
			Pin = (b[5] << 8) + b[6];
			FileBytes = null;
		}
		public override bool HasEnoughBytes(byte[] b)
		{
			return b.Length >= 7;
		}
	}
}
