using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// http://www.codeproject.com/Articles/11010/ComboBoxEx-The-standard-ComboBox-with-ImageList-s
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        private ImageList imageList;

        /// <summary>
        /// Owner drawing is required, otherwise OnDrawItem is never called.
        /// </summary>
        public ComboBoxEx()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        public ImageList ImageList
        {
            get
            {
                return imageList;
            }

            set
            {
                imageList = value;
            }
        }

        /// <summary>
        /// Draws the icon at the left edge and shifts the text right by the image width. ImageList
        /// must be set before the list draws, or this throws.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs ea)
        {
            ea.DrawBackground();
            ea.DrawFocusRectangle();

            ComboBoxExItem item;
            Size imgSize = imageList.ImageSize;
            Rectangle bounds = ea.Bounds;

            // Get the associated item
            try
            {
                // The catch below also covers items that are not ComboBoxExItem; those are drawn
                // with ToString().
                item = (ComboBoxExItem)Items[ea.Index];

                // If there is an image for this item, display it followed by the text
                if (item.ImageIndex != -1)
                {
                    imageList.Draw(
                        ea.Graphics,
                        bounds.Left,
                        bounds.Top,
                        item.ImageIndex);

                    ea.Graphics.DrawString(
                        item.Text,
                        ea.Font,
                        new SolidBrush(ea.ForeColor),
                        bounds.Left + imgSize.Width,
                        bounds.Top);
                }
                // Otherwise just draw the text
                else
                {
                    ea.Graphics.DrawString(
                        item.Text,
                        ea.Font,
                        new SolidBrush(ea.ForeColor),
                        bounds.Left,
                        bounds.Top);
                }
            }
            // If there is no associated item, just draw the text
            catch
            {
                if (ea.Index != -1)
                {
                    ea.Graphics.DrawString(
                        Items[ea.Index].ToString(),
                        ea.Font,
                        new SolidBrush(ea.ForeColor),
                        bounds.Left,
                        bounds.Top);
                }
                else
                {
                    // Index -1 is the edit area with no selection, so the control's current Text
                    // is drawn.
                    ea.Graphics.DrawString(
                        Text,
                        ea.Font,
                        new SolidBrush(ea.ForeColor),
                        bounds.Left,
                        bounds.Top);
                }
            }

            base.OnDrawItem(ea);
        }
    }
}
