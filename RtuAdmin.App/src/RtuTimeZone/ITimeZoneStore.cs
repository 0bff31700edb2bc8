/*
 * Read-write store of a time zone id string and an integer count of minutes the zone is after UTC.
 */
using System.Diagnostics.CodeAnalysis;
using RtuAdmin.App.Properties;
using RtuAdmin.App.IsaGrafCs;

namespace RtuAdmin.App.RtuTimeZone
{
    public interface ITimeZoneStore
    {
        string TimeZoneId { get; set; }

        int MinutesTimeZoneIsAfterUtc { get; set; }
    }
}
