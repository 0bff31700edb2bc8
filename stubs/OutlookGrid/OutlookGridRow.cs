// Stand-in: a small working replacement for the OutlookGrid companion files (the third-party
// CodeProject OutlookGrid), written from its callers. Compiled into the OutlookStyleControls library.
using System.Drawing;
using System.Windows.Forms;

namespace OutlookStyleControls
{
    /// <summary>
    /// A row of an OutlookGrid: either a group header row (IsGroupRow), drawn as the group's
    /// text with the grid's expand or collapse icon, or a data row of a group. A data row whose
    /// group is collapsed reports itself as not visible.
    /// </summary>
    public class OutlookGridRow : DataGridViewRow
    {
        private bool isBold;

        public bool IsGroupRow { get; set; }

        public IOutlookGridGroup Group { get; set; }

        public bool IsBold
        {
            get { return isBold; }
            set
            {
                isBold = value;
                Font font = DataGridView != null ? DataGridView.Font : Control.DefaultFont;
                DefaultCellStyle.Font = value ? new Font(font, FontStyle.Bold) : null;
            }
        }

        private bool HiddenByGroup
        {
            get { return !IsGroupRow && Group != null && Group.Collapsed; }
        }

        public override bool Visible
        {
            get { return base.Visible && !HiddenByGroup; }
            set { base.Visible = value; }
        }

        public override DataGridViewElementStates GetState(int rowIndex)
        {
            DataGridViewElementStates state = base.GetState(rowIndex);
            return HiddenByGroup ? state & ~(DataGridViewElementStates.Visible | DataGridViewElementStates.Displayed) : state;
        }

        public override object Clone()
        {
            var row = (OutlookGridRow) base.Clone();
            row.IsGroupRow = IsGroupRow;
            row.Group = Group;
            row.isBold = isBold;
            return row;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle rowBounds, int rowIndex,
                                      DataGridViewElementStates rowState, bool isFirstDisplayedRow, bool isLastVisibleRow)
        {
            if (!IsGroupRow || Group == null || DataGridView == null)
            {
                base.Paint(graphics, clipBounds, rowBounds, rowIndex, rowState, isFirstDisplayedRow, isLastVisibleRow);
                return;
            }
            var grid = DataGridView;
            bool selected = (rowState & DataGridViewElementStates.Selected) != 0;
            using (var back = new SolidBrush(selected ? grid.DefaultCellStyle.SelectionBackColor : grid.BackgroundColor))
                graphics.FillRectangle(back, rowBounds);
            using (var line = new Pen(SystemColors.Highlight, 2))
                graphics.DrawLine(line, rowBounds.Left, rowBounds.Bottom - 2, rowBounds.Right, rowBounds.Bottom - 2);

            var outlookGrid = grid as OutlookGrid;
            Image icon = outlookGrid == null ? null : (Group.Collapsed ? outlookGrid.ExpandIcon : outlookGrid.CollapseIcon);
            int x = rowBounds.Left + 4;
            if (icon != null)
            {
                graphics.DrawImage(icon, x, rowBounds.Bottom - 4 - icon.Height - 2, icon.Width, icon.Height);
                x += icon.Width + 4;
            }
            using (var font = new Font(grid.Font, FontStyle.Bold))
            using (var text = new SolidBrush(selected ? grid.DefaultCellStyle.SelectionForeColor : grid.DefaultCellStyle.ForeColor))
                graphics.DrawString(Group.Text, font, text, x, rowBounds.Bottom - 6 - font.Height);
        }
    }
}
