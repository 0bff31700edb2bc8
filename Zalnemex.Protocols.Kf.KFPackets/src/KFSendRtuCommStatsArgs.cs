/*
 * Adds CommStatsRtuAddress to the inherited receive and transmit counters.
 */
namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KFSendRtuCommStatsArgs : KFReqRTUStatisticsEventArgs
	{
		public ushort CommStatsRtuAddress = 0;
	}
}
