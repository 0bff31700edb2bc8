using System;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// Small helpers for the forms.
    /// </summary>
    public static class UiUtils
    {
        /// <summary>
        /// Sets the control's value, held within its Minimum and Maximum.
        /// </summary>
        public static void SetValue(NumericUpDown control, decimal value)
        {
            control.Value = Math.Max(control.Minimum, Math.Min(control.Maximum, value));
        }

        /// <summary>
        /// Draws the icon at width by height and the bitmap over it from (x, y) to the bottom right
        /// corner.
        /// </summary>
        public static Bitmap MergeIconAndBitmap(Icon icon, Image overlay, int width, int height, int x, int y)
        {
            var bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.DrawIcon(icon, new Rectangle(0, 0, width, height));
                g.DrawImage(overlay, new Rectangle(x, y, width - x, height - y));
            }
            return bitmap;
        }
    }
}
