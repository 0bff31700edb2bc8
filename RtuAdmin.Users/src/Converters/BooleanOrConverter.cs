/*
 * Combines several bound flags into their logical OR.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RtuAdmin.Users.Converters
{
    public class BooleanOrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns at the first true without casting later values, so [false, true, x] gives
            // true. An empty array gives false, and a non-bool value reached before any true
            // throws.
            foreach (var value in values)
            {
                var assert = (bool) value;
                if (assert)
                {
                    return true;
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
