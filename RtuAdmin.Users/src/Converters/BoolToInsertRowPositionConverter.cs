/*
 * Maps a bound flag to a Telerik grid's new-row position, showing the insert row at the top when
 * true and hiding it when false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace RtuAdmin.Users.Converters
{
    public class BoolToInsertRowPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws on the unboxing cast.
            return (bool)value ? GridViewNewRowPosition.Top : GridViewNewRowPosition.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
