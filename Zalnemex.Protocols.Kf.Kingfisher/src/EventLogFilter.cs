/*
 * Holds event-log query criteria: RTU number, time range, priority, type and a maximum count.
 * ToString reports only MaxNumber.
 */
namespace Zalnemex.Protocols.Kf.Kingfisher
{
	public class EventLogFilter
	{
		public uint FinishTime;
    public ushort MaxNumber;
		public int Priority;
		public ushort RtuNumber;
		public uint StartTime;
		public int Type;

    public override string ToString()
    {
      return string.Format("Event log filtering: MaxNumber = {0}", MaxNumber);
    }
	}
}
