/*
 * Turns a bound flag into one of two application images, the tick image for true and the cross
 * image for false, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace RtuAdmin.Users.Converters
{
    public class BoolToTickImageConverter : IValueConverter
    {
        /// <summary>
        /// These fields are static, so each image is loaded once from the RtuAdmin assembly
        /// resources and shared by every converter instance.
        /// </summary>
        private static readonly BitmapImage SelectedImage = new BitmapImage(new Uri(@"pack://application:,,,/RtuAdmin;component/Images/Tick_green_2_16x16.png", UriKind.Absolute));
        private static readonly BitmapImage NotSelectedImage = new BitmapImage(new Uri(@"pack://application:,,,/RtuAdmin;component/Images/Cross-icon_10x11.gif", UriKind.Absolute));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? SelectedImage : NotSelectedImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
