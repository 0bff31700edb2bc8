using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Draws rich text into a rectangle of a Graphics, on the given background colour.
    /// </summary>
    public static class RtfDrawer
    {
        public static void DrawRtfText(Graphics g, string rtf, Rectangle rect, Color backColor)
        {
            using (var box = new RichTextBox())
            using (var bitmap = new Bitmap(rect.Width, rect.Height))
            {
                box.BorderStyle = BorderStyle.None;
                box.ScrollBars = RichTextBoxScrollBars.None;
                box.BackColor = backColor;
                box.Size = rect.Size;
                box.Rtf = rtf;
                box.DrawToBitmap(bitmap, new Rectangle(Point.Empty, rect.Size));
                g.DrawImage(bitmap, rect.Location);
            }
        }
    }
}
