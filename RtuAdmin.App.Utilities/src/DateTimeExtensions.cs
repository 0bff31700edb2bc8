using System;
using System.Xml;

namespace RtuAdmin.App.Utilities
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time as UTC in XML round-trip form, e.g. "2024-01-31T09:15:00.0000000Z".
        /// </summary>
        public static string ToXmlDateTimeUtc(this DateTime time)
        {
            return XmlConvert.ToString(time, XmlDateTimeSerializationMode.Utc);
        }
    }
}
