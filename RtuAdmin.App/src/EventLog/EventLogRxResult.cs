/*
 * Internal int-backed codes numbered explicitly from 1 to 6, so no member has the default value 0.
 */
namespace RtuAdmin.App.EventLog
{
    enum EventLogRxResult : int
    {
        RX_START     = 1,
        RX_MORE      = 2,
        RX_CLEAR     = 3,
        RX_NUM       = 4,
        RX_NEWEVENTS = 5,
        RX_INDEX     = 6
    }
}
