/*
 * Converts between TimeSpan values and text for WPF data binding. Display text is in milliseconds,
 * or, with the parameter "dynamic", in the largest of milliseconds, seconds or minutes that stays
 * below the next unit. Parsing accepts a bare millisecond count, standard TimeSpan text, or a
 * number with a unit word. Anything it cannot read becomes DependencyProperty.UnsetValue, which
 * binding treats as no value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

namespace RtuAdmin.App.Framework.Converters
{
	[Serializable]
	public class CannotConvertException : Exception
	{
		public CannotConvertException()
		{
		}

		public CannotConvertException(string message) : base(message)
		{
		}
	}

	public class TimeSpanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return "";
			}
			return Convert(value, targetType, parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// ConvertBack uses the same dispatch as Convert; the direction is chosen by targetType
			// and the runtime type of value.
			if (value == null)
			{
				return TimeSpan.Zero;
			}
			return Convert(value, targetType, parameter, culture);
		}

		private object Convert(object value, Type targetType, object parameter)
		{
			if (targetType == typeof (string) && value is TimeSpan)
			{
				return ConvertToText((TimeSpan) value, parameter);
			}
			if (targetType == typeof (TimeSpan) && value is string)
			{
				return ConvertToTimespan(value);
			}
			return DependencyProperty.UnsetValue;
		}

		private static string ConvertToText(TimeSpan value, object parameter)
		{
			// Example with dynamic: 1,500 ms is under a minute, so TotalSeconds 1.5 is formatted
			// with no decimals as "2 seconds"; two hours falls through to TimeSpan's own format.
			var dynamic = parameter != null && "dynamic".Equals(parameter);
			if (dynamic)
			{
				if (value < TimeSpan.FromSeconds(1))
				{
					return string.Format("{0:#,##0} milliseconds", value.TotalMilliseconds);
				}
				if (value < TimeSpan.FromMinutes(1))
				{
					return string.Format("{0:#,##0} seconds", value.TotalSeconds);
				}
				if (value < TimeSpan.FromHours(1))
				{
					return string.Format("{0:#,##0} minutes", value.TotalMinutes);
				}
				return value.ToString();
			}
			return string.Format("{0:#,##0} milliseconds", value.TotalMilliseconds);
		}

		private object ConvertToTimespan(object value)
		{
			var text = (string) value;

			double milliseconds;
			// A bare number is read as milliseconds and is bounded by TimeSpan's range, so
			// FromMilliseconds is never asked for an out-of-range value.
			if (double.TryParse(text, out milliseconds))
			{
				if (milliseconds < TimeSpan.MinValue.TotalMilliseconds)
				{
					return DependencyProperty.UnsetValue;
				}
				if (milliseconds > TimeSpan.MaxValue.TotalMilliseconds)
				{
					return DependencyProperty.UnsetValue;
				}
				return TimeSpan.FromMilliseconds(milliseconds);
			}

			TimeSpan timespan;
			if (TimeSpan.TryParse(text, out timespan))
			{
				return timespan;
			}

			// Lowering matters: the regex ignores case but the units dictionary does not, so an
			// upper-case unit would otherwise fail the lookup.
			text = text.Trim().ToLower();

			var valueText = text;
			var unitsText = "";
			var units = new Dictionary<string, string>
			{
				{"ms", "ms"},
				{"msec", "ms"},
				{"milliseconds", "ms"},
				{"s", "s"},
				{"sec", "s"},
				{"secs", "s"},
				{"seconds", "s"},
				{"m", "m"},
				{"min", "m"},
				{"mins", "m"},
				{"minutes", "m"},
				{"h", "h"},
				{"hr", "h"},
				{"hrs", "h"},
				{"hour", "h"},
				{"hours", "h"},
				{"d", "d"},
				{"day", "d"},
				{"days", "d"}
			};

			var parseText = new Regex("^(?<value>[0-9\\.\\:,]+) *((?<units>(ms)|(msec)|(milliseconds)|(s)|(sec)|(secs)|(seconds)|(m)|(min)|(mins)|(minutes)|(h)|(hr)|(hrs)|(hour)|(hours)|(d)|(day)|(days)))?$", RegexOptions.IgnoreCase);
			var matches = parseText.Matches(text);
			// Example: "5 min" yields value "5" and unit "m", giving five minutes; "250ms" maps to
			// "ms", which none of the checks below catch, so it ends as milliseconds. Without a
			// match, valueText stays the whole trimmed text.
			if (matches.Count == 1)
			{
				var match = matches[0];

				if (match.Groups["value"] != null)
				{
					valueText = match.Groups["value"].Value;
				}
				if (match.Groups["units"].Success)
				{
					unitsText = units[match.Groups["units"].Value];
				}
			}
			// Blank or whitespace-only input reaches here and gives TimeSpan.Zero.
			if (string.IsNullOrWhiteSpace(valueText))
			{
				return TimeSpan.Zero;
			}

			double val;
			if (double.TryParse(valueText, out val))
			{
				if (unitsText.StartsWith("s"))
				{
					return TimeSpan.FromSeconds(val);
				}
				if (unitsText.Equals("m", StringComparison.InvariantCultureIgnoreCase))
				{
					return TimeSpan.FromMinutes(val);
				}
				if (unitsText.Equals("h", StringComparison.InvariantCultureIgnoreCase))
				{
					return TimeSpan.FromHours(val);
				}
				if (unitsText.Equals("d", StringComparison.InvariantCultureIgnoreCase))
				{
					return TimeSpan.FromDays(val);
				}
				return TimeSpan.FromMilliseconds(val);
			}

			if (TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out timespan))
			{
				return timespan;
			}
			return DependencyProperty.UnsetValue;
		}
	}
}
