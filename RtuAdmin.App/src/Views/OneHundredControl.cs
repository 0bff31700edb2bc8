using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Scales layout measured at 100% (96 dpi) to the screen's current scaling.
    /// </summary>
    public static class OneHundredControl
    {
        private const float DesignDpi = 96f;

        public static Rectangle ResizeRect(Rectangle rect)
        {
            float scaleX, scaleY;
            using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
            {
                scaleX = g.DpiX / DesignDpi;
                scaleY = g.DpiY / DesignDpi;
            }
            return new Rectangle((int) (rect.X * scaleX), (int) (rect.Y * scaleY), (int) (rect.Width * scaleX), (int) (rect.Height * scaleY));
        }
    }
}
