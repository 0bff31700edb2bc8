/*
 * Event data for scrolling the event log; Up gives the direction, true meaning upward.
 */
using System;

namespace RtuAdmin.App.EventLog
{
    public class EventLogScrollEventArgs : EventArgs
    {
        public bool Up;
    }
}
