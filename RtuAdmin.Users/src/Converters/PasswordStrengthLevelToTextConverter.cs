/*
 * Turns a PasswordStrengthLevel into a short English label for WPF data binding, by lookup in a
 * fixed table; only the level-to-text direction is handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

using RtuAdmin.App.Utilities;


namespace RtuAdmin.Users.Converters
{
    public class PasswordStrengthLevelToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The table is rebuilt on every call, and None maps to an empty string so that no
            // label shows.
            Dictionary<PasswordStrengthLevel, string> map = new Dictionary<PasswordStrengthLevel, string>()
            {
                { PasswordStrengthLevel.None, ""                  },
                { PasswordStrengthLevel.TooShort, "Too short"     },
                { PasswordStrengthLevel.Weak, "Weak"              },
                { PasswordStrengthLevel.Low, "Low"                },
                { PasswordStrengthLevel.Good, "Good"              },
                { PasswordStrengthLevel.Strong, "Strong"          }
            };

            // The cast throws if value is null or not a boxed PasswordStrengthLevel, and a level
            // with no table entry makes the indexer throw KeyNotFoundException.
            var level = (PasswordStrengthLevel)value;

            return map[level];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
