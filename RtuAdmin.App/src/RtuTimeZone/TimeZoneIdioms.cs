/*
 * Helpers for time zone offsets. One clears an enabled flag when an offset is outside plus or
 * minus 14 hours, and the others format offsets as signed hh:mm text and as a "(UTC…)" label.
 */
using System;

namespace RtuAdmin.App.RtuTimeZone
{
    public static class TimeZoneIdioms
    {
        public const string UnspecifiedTimeZoneId = "unspecified time zone";

        public static void DisableTimeZoneWhenMoreThan14HoursFromUtc(short minutesTimeZoneIsAfterUtc, ref bool timeZoneEnabled)
        {
            // See http://en.wikipedia.org/wiki/List_of_UTC_time_offsets
            if (minutesTimeZoneIsAfterUtc < -14*60 || 14*60 < minutesTimeZoneIsAfterUtc)
            {
                // The flag is only ever cleared, never set; the bounds are inclusive, so exactly
                // plus or minus 840 minutes keeps the caller's value.
                timeZoneEnabled = false;
            }
        }

        public static string PlusMinusHhMm(TimeSpan timeSpan)
        {
            var signString = (timeSpan >= TimeSpan.Zero) ? "+" : "-";
            // The hh format has no sign, so one is prefixed here; a span of minus 5h30m gives
            // "-05:30".
            return signString + timeSpan.ToString(@"hh\:mm");
        }

        public static string TimeZoneTag(TimeSpan minutesTimeZoneIsAfterUtc)
        {
            // A zero offset gives a bare "(UTC)", while plus one hour gives "(UTC+01:00)".
            var offsetHhMm = (minutesTimeZoneIsAfterUtc == TimeSpan.Zero) ? "" : PlusMinusHhMm(minutesTimeZoneIsAfterUtc);
            return "(UTC" + offsetHhMm + ")";
        }
    }
}
