using System;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Small helpers for form controls and tree images.
    /// </summary>
    public static class UiUtils
    {
        /// <summary>
        /// Sets the value kept within the control's range, so a stored value outside it does not
        /// throw.
        /// </summary>
        public static void SetValue(NumericUpDown numeric, decimal value)
        {
            numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, value));
        }

        /// <summary>
        /// Draws the icon at width by height and the bitmap over it from (x, y) to the corner,
        /// e.g. a status circle in the lower right quarter of a 16x16 icon.
        /// </summary>
        public static Bitmap MergeIconAndBitmap(Icon icon, Bitmap overlay, int width, int height, int x, int y)
        {
            var merged = new Bitmap(width, height);
            using (var g = Graphics.FromImage(merged))
            {
                g.DrawIcon(icon, new Rectangle(0, 0, width, height));
                g.DrawImage(overlay, new Rectangle(x, y, width - x, height - y));
            }

            return merged;
        }
    }
}
