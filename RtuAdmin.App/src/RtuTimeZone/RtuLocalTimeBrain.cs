/*
 * Turns RTU event timestamps, given as seconds plus milliseconds counted from 1970, into RTU local
 * times and builds the matching column heading. SetTimeZone takes the zone flag and the minute
 * offset from an RTU status event. Until it is called, times are not shifted and the heading has
 * no zone tag.
 */
using System;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.RtuTimeZone
{
    public class RtuLocalTimeBrain
    {
        private bool _timeZoneEnabled;
        private short _minutesTimeZoneIsAfterUtc;

        public string GetTimestampColumnHeading()
        {
            if (_timeZoneEnabled)
            {
                return "RTU Time " + TimeZoneIdioms.TimeZoneTag(TimeSpan.FromMinutes(_minutesTimeZoneIsAfterUtc));
            }
            return "RTU Time";
        }

        public DateTime GetTimestamp(RTUEvent rtuEvent)
        {
            // Example: Timestamp 90 with TimestampMsec 250 gives 1 minute 30.25 seconds after the
            // start of 1970.
            var timestamp = new DateTime(1970, 1, 1).AddSeconds(rtuEvent.Timestamp).AddMilliseconds(rtuEvent.TimestampMsec);

            if (_timeZoneEnabled)
            {
                // Example: an offset of 600 minutes moves the time forward 10 hours.
                timestamp = timestamp.AddMinutes(_minutesTimeZoneIsAfterUtc);
            }
            return timestamp;
        }


        public void SetTimeZone(KFStatusEventArgs kfStatusEventArgs)
        {
            _timeZoneEnabled = kfStatusEventArgs.TimeZoneEnabled;
            _minutesTimeZoneIsAfterUtc = kfStatusEventArgs.TimeZone;

            // Passed by ref, so the helper can switch the zone off and leave later times
            // unshifted.
            TimeZoneIdioms.DisableTimeZoneWhenMoreThan14HoursFromUtc(_minutesTimeZoneIsAfterUtc, ref _timeZoneEnabled);
        }
    }
}
