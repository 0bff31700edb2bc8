using System.Drawing;
using System.Windows.Forms;

namespace OutlookStyleControls
{
    /// <summary>
    /// A column header cell that also shows an image (the grid's sort arrow), before or after
    /// the header text, inside ImagePadding.
    /// </summary>
    public class DataGridViewImageColumnHeaderCell : DataGridViewColumnHeaderCell
    {
        private Image image;

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                if (DataGridView != null && ColumnIndex >= 0)
                    DataGridView.InvalidateCell(this);
            }
        }

        public bool ImageBeforeValue { get; set; }

        public Padding ImagePadding { get; set; }

        public override object Clone()
        {
            var cell = (DataGridViewImageColumnHeaderCell) base.Clone();
            cell.image = image;
            cell.ImageBeforeValue = ImageBeforeValue;
            cell.ImagePadding = ImagePadding;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates dataGridViewElementState, object value, object formattedValue,
                                      string errorText, DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue,
                       errorText, cellStyle, advancedBorderStyle, paintParts);
            if (image == null || (paintParts & DataGridViewPaintParts.ContentForeground) == 0)
                return;
            int x = ImageBeforeValue
                        ? cellBounds.Left + ImagePadding.Left
                        : cellBounds.Right - ImagePadding.Right - image.Width;
            int y = cellBounds.Top + (cellBounds.Height - image.Height) / 2 + ImagePadding.Top - ImagePadding.Bottom;
            graphics.DrawImage(image, x, y, image.Width, image.Height);
        }
    }
}
