/*
 * Holds received and transmitted success and failure counters.
 */
namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KFReqRTUStatisticsEventArgs : KFResponseEventArgs
	{
		public uint RxSucceeded;
		public uint TxSucceeded;
		public uint RxFailed;
		public uint TxFailed;
	}
}
