/*
 * Colours a password strength indicator, running from red for the weakest level through orange-red
 * shades and steel blue to green for the strongest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.Converters
{
    public class PasswordStrengthLevelToColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The dictionary is rebuilt on every call; for example, Medium yields SteelBlue and
            // VeryString yields Green.
            var lookup = new Dictionary<PasswordStrengthLevel, Brush>
            {
                {PasswordStrengthLevel.VeryWeak, System.Windows.Media.Brushes.Red},
                {PasswordStrengthLevel.Weak, System.Windows.Media.Brushes.OrangeRed},
                {PasswordStrengthLevel.Better, System.Windows.Media.Brushes.Tomato},
                {PasswordStrengthLevel.Medium, System.Windows.Media.Brushes.SteelBlue},
                {PasswordStrengthLevel.Strong, System.Windows.Media.Brushes.YellowGreen},
                {PasswordStrengthLevel.VeryString, System.Windows.Media.Brushes.Green}
            };

            var enumValue = (PasswordStrengthLevel) value;

            // A value outside the six keys throws KeyNotFoundException, and a null or non-enum
            // value fails on the cast above.
            return lookup[enumValue];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
