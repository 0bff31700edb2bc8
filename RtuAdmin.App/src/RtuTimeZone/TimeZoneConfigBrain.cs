/*
 * Adds a timezone line to RTU.TXT content being built in a StringBuilder, but only when the store
 * holds a time zone id that is neither null nor the unspecified id.
 */
namespace RtuAdmin.App.RtuTimeZone
    {
    /// <summary>
    ///     Contribution to RTU.TXT of the RTU's time zone, written only when a time zone is specified.
    /// </summary>
    public class TimeZoneConfigBrain
        {
        private readonly ITimeZoneStore _timeZoneStore;

        public TimeZoneConfigBrain(ITimeZoneStore timeZoneStore)
            {
            _timeZoneStore = timeZoneStore;
            }

        public void AppendRtuTxtInfoTo(System.Text.StringBuilder stringBuilder)
            {
            if (!HasTimeZoneSpecified())
                return;

            // The store's minutes are negated before formatting: 300 minutes gives a +5 hour
            // offset, and the line is written from -5 hours.
            var standardOffset = System.TimeSpan.FromMinutes(_timeZoneStore.MinutesTimeZoneIsAfterUtc);
            var localToUtc = standardOffset.Negate();

            string offset = TimeZoneIdioms.PlusMinusHhMm(localToUtc);

            stringBuilder
                .Append($"timezone = LST{offset}\n");
            }

        private bool HasTimeZoneSpecified()
            {
            var id = _timeZoneStore.TimeZoneId;
            if (id is null)
                return false;

            if (id == TimeZoneIdioms.UnspecifiedTimeZoneId)
                return false;

            return true;
            }
        }
    }
