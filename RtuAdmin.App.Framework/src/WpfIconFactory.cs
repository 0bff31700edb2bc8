/*
 * Turns the icon associated with the running executable into a WPF ImageSource. Int32Rect.Empty
 * converts the whole icon. The Icon is disposed once the BitmapSource has been made from its
 * handle.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Icon = System.Drawing.Icon;

namespace RtuAdmin.App.Framework
{
    public static class WpfIconFactory
    {
        public static ImageSource Create()
        {
         using (Icon icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath))
         {
             return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(  
                 icon.Handle, 
                 System.Windows.Int32Rect.Empty, 
                 BitmapSizeOptions.FromEmptyOptions());
         }
        }
    }
}
