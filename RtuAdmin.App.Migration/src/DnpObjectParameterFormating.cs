/*
 * Decides whether DNP object parameter values use a channel-offset layout, judged by the width of
 * their colon-separated parts. The collection overload returns true at the first matching value in
 * any array, and false when nothing matches or the input is empty.
 */
using System.Collections.Generic;

namespace RtuAdmin.App.Migration
{
    public class DnpObjectParameterFormating
    {
        public static bool IsChannelOffsetFormat(IEnumerable<string[]> allValues)
        {
            foreach (var values in allValues)
            {
                foreach (var value in values)
                {
                    if (IsChannelOffsetFormat(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsChannelOffsetFormat(string value)
        {
            var fields = value.Split(':');
            // A second part longer than two characters is enough: "1:100" matches, "1:10" does
            // not.
            if (fields.Length >= 2)
            {
                if (fields[1].Length > 2)
                {
                    // channel - offset
                    return true;
                }
            }
            if (fields.Length == 3)
            {
                // offset:column:row
                if (fields[2].Length > 2)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
