using System;

namespace OutlookStyleControls
{
    /// <summary>
    /// The Outlook-style date group names the event log gives its "Date" column, newest first.
    /// </summary>
    public static class OutlookDate
    {
        private static readonly string[] DateNames =
        {
            "The Future.  Is the clock in the RTU correct?",
            "Today",
            "Saturday",
            "Friday",
            "Thursday",
            "Wednesday",
            "Tuesday",
            "Monday",
            "Last Week",
            "Two Weeks Ago",
            "Three Weeks Ago",
            "Last Month",
            "Older"
        };

        /// <summary>
        /// The age rank of a date group name: 0 for the newest group, growing with age. A name
        /// that is not a date group ("Unknown") ranks after all of them.
        /// </summary>
        public static int GetDateIndex(string dateName)
        {
            int index = Array.IndexOf(DateNames, dateName);
            return index < 0 ? DateNames.Length : index;
        }
    }
}
