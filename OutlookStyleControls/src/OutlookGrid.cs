/*
 * Extends DataGridView to show data rows grouped under clickable, collapsible group header rows.
 * BindData wraps a source in a DataSourceManager and builds one column per source column, each
 * with an image header cell for a sort arrow. Sort then picks a row comparer, sorts the manager's
 * rows and has FillGrid rebuild every grid row, inserting a group row wherever the grouping value
 * changes. A click on a column header flips or resets SortDirection, moves the arrow and sorts
 * again, while a click on a group row flips its collapsed flag and records it in CollapseState
 * under the group value's string. GroupColumn, SortInGroupColumn and SortDirection must be set
 * before Sort, and rows appear only after a sort, since BindData does not fill them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace OutlookStyleControls
{
    public class OutlookGrid : DataGridView
    {
        /// <summary>
        /// Slots returned by GetImage for EXTERNAL1 to EXTERNAL4, in that order; an empty slot
        /// gives the image cell a null value.
        /// </summary>
        private static readonly Bitmap[] ExternalBitmaps = new Bitmap[4];
        /// <summary>
        /// Each icon is converted once, at type initialization, to a 16x16 bitmap shared by every
        /// grid instance; GetImage hands out these same objects.
        /// </summary>
        private static readonly Bitmap CP30Bitmap = new Icon(Resources.cp30, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap CP301Bitmap = new Icon(Resources.cp30_1, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap CP302Bitmap = new Icon(Resources.cp30_2, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap CP30MBitmap = new Icon(Resources.cp30_m, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap DictionaryBitmap = new Icon(Resources.dictionaryIcon, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap EventLogBitmap = new Icon(Resources.Eventlog, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap G30Bitmap = new Icon(Resources.g30, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap InputModuleBitmap = new Icon(Resources.InputModule, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap IOModuleBitmap = new Icon(Resources.MultiIO, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap KingfisherBitmap = new Icon(Resources.Kingfisher, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap MCModuleBitmap = new Icon(Resources.MC30, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap OutputModuleBitmap = new Icon(Resources.OutputModule, new Size(16, 16)).ToBitmap();
        private static readonly Bitmap PsModuleBitmap = new Icon(Resources.PS11, new Size(16, 16)).ToBitmap(); 
        /// <summary>
        /// Keyed by the group value's ToString, true meaning collapsed; OnGroupRowClicked and
        /// SetGroupCollapse write it, and GetCollapseState treats a missing key as collapsed.
        /// </summary>
        protected readonly Dictionary<string, bool> CollapseState;
        /// <summary>
        /// Shown by OnMouseDown on a right click below the last visible row; null shows no menu.
        /// </summary>
        public ContextMenuStrip ClearAreaContextMenu;
        /// <summary>
        /// Null until BindData or a Sort call; both Sort overrides create a manager over the grid
        /// itself when none exists.
        /// </summary>
        protected DataSourceManager dataSource;
        /// <summary>
        /// Column index used as the first sort key; FillGrid groups by the group template's column
        /// instead, so the two must name the same column for equal values to end up adjacent.
        /// </summary>
        public int GroupColumn;
        protected IOutlookGridGroup groupTemplate;
        /// <summary>
        /// Second sort key, and also the column whose header carries the sort arrow; header clicks
        /// replace it.
        /// </summary>
        public int SortInGroupColumn;
        /// <summary>
        /// Third sort key for DataRowComparerEx; the constructor sets -1, which makes the comparer
        /// stop after the second key.
        /// </summary>
        public int SortInGroupColumn2;
        public ListSortDirection SortDirection;
        private IContainer components;
        public ImageList imageList1;
       
        public OutlookGrid()
        {
            // Must run first, since it creates imageList1, which OnCellMouseDown reads for the
            // arrow images.
            InitializeComponent();
            SortInGroupColumn2 = -1;
            ClearAreaContextMenu = null;
            CollapseIcon = Resources.outlookGrid1_CollapseIcon;
            ExpandIcon = Resources.outlookGrid1_ExpandIcon;
            CollapseState = new Dictionary<string, bool>();
            // The casts to OutlookGridRow in FillGrid, BoldAll, BoldRow and the click handlers
            // depend on this template, because each new grid row is cloned from it.
            base.RowTemplate = new OutlookGridRow();
            groupTemplate = new OutlookgGridDefaultGroup();
            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;
        }
        [Category("Appearance")]
        public Image CollapseIcon { get; set; }

        /// <summary>
        /// Returns the bound object, or null when nothing is bound or when the manager wraps the
        /// grid itself, as Sort creates it.
        /// </summary>
        public object DataSource
        {
            get
            {
                if (dataSource == null) return null;
                if (dataSource.DataSource.Equals(this)) return null;
                return dataSource.DataSource;
            }
        }
        [Category("Appearance")]
        public Image ExpandIcon { get; set; }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IOutlookGridGroup GroupTemplate
        {
            get { return groupTemplate; }
            set { groupTemplate = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        new public DataGridViewRow RowTemplate
        {
            get { return base.RowTemplate; }
        }
        /// <summary>
        /// A null source drops the manager and clears all columns; any other source gets a fresh
        /// manager and rebuilt columns, but the grid stays without rows until a Sort calls
        /// FillGrid.
        /// </summary>
        public virtual void BindData(object dataSource, string dataMember)
        {
            DataMember = DataMember;
            if (dataSource == null)
            {
                this.dataSource = null;
                Columns.Clear();
                return;
            }
            this.dataSource = new DataSourceManager(dataSource, dataMember);
            SetupColumns();
        }
        /// <summary>
        /// Clears the collapsed flag on every group and sets it to false in CollapseState.
        /// </summary>
        public void ExpandAll()
        {
            SetGroupCollapse(false);
        }
        /// <summary>
        /// Returns true for a key never recorded, so groups default to collapsed here until a click
        /// or SetGroupCollapse stores a value.
        /// </summary>
        public bool GetCollapseState(object key)
        {
            string columnTitle = key.ToString();
            return !CollapseState.ContainsKey(columnTitle) || CollapseState[columnTitle];
        }
        /// <summary>
        /// The alphabetic comparer is chosen only when the template's exact type is
        /// OutlookGridAlphabeticGroup, so a subclass falls through to DataRowComparerEx; the
        /// alphabetic path ignores SortInGroupColumn2.
        /// </summary>
        public virtual void Sort()
        {
            if ((GroupTemplate != null) && (GroupTemplate.GetType() == typeof (OutlookGridAlphabeticGroup)))
                Sort(new AlphabeticalDataRowComparerEx(GroupColumn, SortDirection, SortInGroupColumn));
            else
                Sort(new DataRowComparerEx(GroupColumn, SortDirection, SortInGroupColumn, SortInGroupColumn2));
        }
        /// <summary>
        /// Replaces the base sort: the manager's rows are sorted and FillGrid rebuilds every grid
        /// row, so existing rows and their state are discarded.
        /// </summary>
        public override void Sort(IComparer comparer)
        {
            if (dataSource == null)
                dataSource = new DataSourceManager(this, null);
            dataSource.Sort(comparer);
            FillGrid(groupTemplate);
        }
        /// <summary>
        /// Handles the base class's column sort request with a single-column comparer, then
        /// rebuilds the rows the same way.
        /// </summary>
        public override void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
        {
            if (dataSource == null)
                dataSource = new DataSourceManager(this, null);
            dataSource.Sort(new OutlookGridRowComparer(dataGridViewColumn.Index, direction));
            FillGrid(groupTemplate);
        }
        /// <summary>
        /// Only the alternating-row selection colours are dimmed when focus leaves;
        /// DefaultCellStyle keeps its own selection colours.
        /// </summary>
        private void OnLostFocus(object sender, EventArgs e)
        {
            AlternatingRowsDefaultCellStyle.SelectionBackColor = SystemColors.ControlLight;
            AlternatingRowsDefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
        }
        private void OnGotFocus(object sender, EventArgs e)
        {
            AlternatingRowsDefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            AlternatingRowsDefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
        }
        /// <summary>
        /// Casts each row to OutlookGridRow and sets its bold flag, group rows included.
        /// </summary>
        public void BoldAll(bool bold) {
            foreach (DataGridViewRow row in Rows) {
                var outlookRow = (OutlookGridRow) row;
                outlookRow.IsBold = bold;
            }
        }
        public void BoldRow(int index, bool bold) {
            var row = (OutlookGridRow) Rows[index];
            row.IsBold = bold;
        }
        /// <summary>
        /// Applies fixed Tahoma 8.25pt styling, horizontal-only borders, full-row selection and
        /// programmatic-only editing, and sets the row height through the template, so it takes
        /// effect on rows cloned by the next FillGrid.
        /// </summary>
        public virtual void SkinOutlook()
        {
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            var dataGridCellStyle1 = new DataGridViewCellStyle
            {
                BackColor = SystemColors.Window,
                Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0))),
                ForeColor = SystemColors.ControlText,
                SelectionBackColor = SystemColors.Highlight,
                SelectionForeColor = SystemColors.HighlightText,
                WrapMode = DataGridViewTriState.True
            };
            DefaultCellStyle = dataGridCellStyle1;
            AlternatingRowsDefaultCellStyle = dataGridCellStyle1;
            var dataGridViewCellStyle2 = new DataGridViewCellStyle
            {
                BackColor = SystemColors.Desktop,
                Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0))),
                ForeColor = SystemColors.WindowText,
                SelectionBackColor = SystemColors.Highlight,
                SelectionForeColor = SystemColors.HighlightText
            };
            RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            GridColor = SystemColors.Control;
            RowTemplate.Height = 19;
            BackgroundColor = SystemColors.Window;
            CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            RowHeadersVisible = false;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            EditMode = DataGridViewEditMode.EditProgrammatically;
            Font = new Font("Tahoma",8.25F,FontStyle.Regular,GraphicsUnit.Point, ((Byte) (0)));
            DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
        }

        /// <summary>
        /// Gives access to DataGridView's own mouse-down handling, passing over the override below
        /// that treats header clicks as sort requests.
        /// </summary>
        protected void BaseOnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
        }
        /// <summary>
        /// Group rows hold cells built from the group value, so edits on them are cancelled before
        /// the base class starts one.
        /// </summary>
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            var row = (OutlookGridRow) Rows[e.RowIndex];
            if (row.IsGroupRow)
            {
                e.Cancel = true;
                return;
            }
            base.OnCellBeginEdit(e);
        }
        /// <summary>
        /// Non-negative row indexes are clicks on group or data rows; a negative index is a header
        /// click, which sorts unless a column resize is underway.
        /// </summary>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                OnRowClicked(e);
                return;
            }

            Cursor cur = Cursor.Current;
            string cursorName = cur.ToString();

            // During a column border drag the current cursor's name contains "Size", and the click
            // goes to the base handler so resizing still works.
            if (cursorName.Contains("Size"))
            {
                BaseOnCellMouseDown(e);
                return;
            }

            // Clicking the current column again flips the direction; another column starts
            // ascending. Example: column 2 ascending, click 2 gives descending, then click 3 gives
            // ascending on 3.
            if (SortInGroupColumn == e.ColumnIndex)
            {
                if (SortDirection == ListSortDirection.Ascending)
                {
                    SortDirection = ListSortDirection.Descending;
                }
                else
                {
                    SortDirection = ListSortDirection.Ascending;
                }
            }
            else
            {
                SortDirection = ListSortDirection.Ascending;
            }

            ((DataGridViewImageColumnHeaderCell)Columns[SortInGroupColumn].HeaderCell).Image = null;

            // Image list slot 1 holds the ascending arrow and slot 0 the descending one, as keyed
            // in InitializeComponent.
            if (SortDirection == ListSortDirection.Ascending)
            {
                ((DataGridViewImageColumnHeaderCell)Columns[e.ColumnIndex].HeaderCell).Image = imageList1.Images[1];
            }
            else
            {
                ((DataGridViewImageColumnHeaderCell)Columns[e.ColumnIndex].HeaderCell).Image = imageList1.Images[0];
            }

            // Stored before Sort so the new column becomes the second key of the comparer.
            SortInGroupColumn = e.ColumnIndex;

            Sort();
        }

        private void OnRowClicked(DataGridViewCellMouseEventArgs e)
        {
            var selectedRow = (OutlookGridRow) Rows[e.RowIndex];
            bool isGroupRow = selectedRow.IsGroupRow;
            if (isGroupRow)
                OnGroupRowClicked(selectedRow);
            else
                base.OnCellMouseDown(e);
        }

        /// <summary>
        /// Flips the group's flag and records it under the group value's string, then toggles
        /// Visible off and on so the grid redraws with the new state.
        /// </summary>
        private void OnGroupRowClicked(OutlookGridRow row)
        {
            row.Group.Collapsed = !row.Group.Collapsed;
            CollapseState[row.Group.Value.ToString()] = row.Group.Collapsed;
            row.Visible = false;
            row.Visible = true;
        }
        /// <summary>
        /// A right click below the bottom edge of the last visible row opens ClearAreaContextMenu.
        /// With no visible rows, or when that row is scrolled out of view and its display rectangle
        /// is empty, the edge is 0 and any right click qualifies; the base handler runs in every
        /// case.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs args) {
            if (args.Button == MouseButtons.Right) {
                var row = Rows.GetLastRow(DataGridViewElementStates.Visible);
                int rowHeight = 0;
                if (row >= 0) {
                    var rect = GetRowDisplayRectangle(row, true);
                    rowHeight = rect.Y + rect.Height;
                }
                if (args.Y >= rowHeight) {
                    if (ClearAreaContextMenu != null) {
                        ClearAreaContextMenu.Show(this, args.Location);
                    }
                }
            }
            base.OnMouseDown(args);
        }

        /// <summary>
        /// Clears all rows, then rebuilds them from the manager's rows in their current order; a
        /// missing manager leaves the grid empty, and no rows only forces a repaint.
        /// </summary>
        protected virtual void FillGrid(IOutlookGridGroup groupingStyle) {
            Rows.Clear();
            if (dataSource == null)
                return;
            var rows = dataSource.Rows;
            if (rows.Count <= 0) {
                Refresh();
                return;
            }
            OutlookGridRow row;
            // With no grouping style each data row becomes one grid row of text cells, with no
            // group row and no Group assigned.
            if (groupingStyle == null) {
                foreach (DataSourceRow dataRow in rows) {
                    row = (OutlookGridRow) RowTemplate.Clone();

                    foreach (var rowItem in dataRow) {
                        var cell = new DataGridViewTextBoxCell();
                        if (rowItem.GetType() == typeof (DateTime))
                        {
                            var dt = (DateTime) rowItem;
                            // Builds the text by hand regardless of culture: day, month and year
                            // unpadded, hours, minutes and seconds padded to two digits,
                            // milliseconds to three.
                            cell.Value = dt.Day + "/" + dt.Month + "/" + dt.Year + " " + dt.Hour.ToString().PadLeft(2, '0') + ":" +
                                     dt.Minute.ToString().PadLeft(2, '0') + ":" + dt.Second.ToString().PadLeft(2, '0') + "." + dt.Millisecond.ToString().PadLeft(3, '0');
                        }
                        else
                        {
                            string s = rowItem.ToString();
                            // A value starting with "[b]" loses those three characters and makes
                            // the whole grid row bold.
                            if (s.StartsWith("[b]")) {
                                s = s.Substring(3);
                                row.IsBold = true;
                            }
                            cell.Value = s;
                        }
                        row.Cells.Add(cell);
                    }
                    Rows.Add(row);
                }
            }
            else {
                // Grouping relies on the rows already being sorted so that equal values are
                // adjacent; a value seen again after another one starts a second group.
                IOutlookGridGroup group = null;
                object groupValue = null;
                int itemCount = 0;
                foreach (DataSourceRow dataRow in rows) {
                    row = (OutlookGridRow) RowTemplate.Clone();

                    groupValue = dataRow[groupingStyle.Column.Index];

                    // A CompareTo result of 0 against the current group means this row joins it.
                    if ((group != null) && (group.CompareTo(groupValue) == 0)) {
                        row.Group = group;
                        itemCount++;
                    }
                        //Add new row for groups
                    else {
                        // Closes out the previous group's count before a new group starts.
                        if (group != null)
                            group.ItemCount = itemCount;

                        //Initialize group and set properties
                        group = (IOutlookGridGroup) groupingStyle.Clone();
                        group.Value = groupValue;
                        row.Group = group;

                        //Setup group-row properties
                        row.IsGroupRow = true;
                        row.Height = group.Height;
                        // The group row's cells are built from the group value rather than from
                        // the data row's items.
                        row.CreateCells(this, group.Value);
                        Rows.Add(row);

                        //Setup new row properties
                        row = (OutlookGridRow) RowTemplate.Clone();
                        row.Group = group;
                        itemCount = 1;
                    }

                    //Add the rest of the columns
                    foreach (var rowItem in dataRow) {
                        // Only in the grouped path, items whose text contains "GridViewImage"
                        // become image cells; the ungrouped path turns every item into text.
                        if (!rowItem.ToString().Contains("GridViewImage")) {
                            var cell = new DataGridViewTextBoxCell();
                            if (rowItem.GetType() == typeof (DateTime))
                            {
                                var dt = (DateTime) rowItem;

                                cell.Value = dt.Day + "/" + dt.Month + "/" + dt.Year + " " +  dt.Hour.ToString().PadLeft(2, '0') + ":" +
                                             dt.Minute.ToString().PadLeft(2, '0') + ":" + dt.Second.ToString().PadLeft(2, '0') + "." + dt.Millisecond.ToString().PadLeft(3,'0');
                            }
                            else
                            {
                                var s = rowItem.ToString();
                                if (s.StartsWith("[b]"))
                                {
                                    s = s.Substring(3);
                                    row.IsBold = true;
                                }
                                cell.Value = s;
                            }
                            row.Cells.Add(cell);
                        }
                        else {
                            // The number after the first '.' selects the image; "GridViewImage.7"
                            // gives pos 13, text "7" and GetImage(7). Text that fails to parse is
                            // swallowed and no cell is added, leaving that row one cell short.
                            try {
                                string imgName = rowItem.ToString();
                                int pos = imgName.IndexOf('.');
                                int index = Convert.ToInt32(imgName.Substring(pos + 1));
                                Bitmap img = GetImage(index);
                                var cell = new DataGridViewImageCell();
                                cell.Style.Alignment = DataGridViewContentAlignment.BottomRight;
                                cell.Value = img;
                                row.Cells.Add(cell);
                            }
                            catch (Exception) { }
                        }
                    }
                    Rows.Add(row);
                    // Updated after every row so the last group has the right count when the loop
                    // ends.
                    group.ItemCount = itemCount;
                }
            }
        }

        /// <summary>
        /// Collects the data rows whose Group is that very object, leaving out the group header
        /// row, by scanning all rows in display order.
        /// </summary>
        public ICollection GetGroupRows(object group) {
            var groupRows = new LinkedList<OutlookGridRow>();
            foreach (OutlookGridRow row in Rows) {
                if (row.IsGroupRow == false && ReferenceEquals(row.Group, group))
                    groupRows.AddLast(row);
            }
            return groupRows;
        }

        /// <summary>
        /// Casts the index to OutlookGridImages; a value with no case returns null. The Rack case
        /// creates a new bitmap on every call, while the other cases return shared instances.
        /// </summary>
        protected Bitmap GetImage(int index) {
            switch ((OutlookGridImages)index) {
                case OutlookGridImages.SORT_DESC:
                    return Resources.outlook_2003_descending;
                case OutlookGridImages.SORT_ASC:
                    return Resources.outlook_2003_ascending;
                case OutlookGridImages.CP30:
                    return CP30Bitmap;
                case OutlookGridImages.CP30_1:
                    return CP301Bitmap;
                case OutlookGridImages.CP30_2:
                    return CP302Bitmap;
                case OutlookGridImages.CP30_m:
                    return CP30MBitmap;
                case OutlookGridImages.G30:
                    return G30Bitmap;
                case OutlookGridImages.InputModule:
                    return InputModuleBitmap;
                case OutlookGridImages.OutputModule:
                    return OutputModuleBitmap;
                case OutlookGridImages.IOModule:
                    return IOModuleBitmap;
                case OutlookGridImages.PSModule:
                    return PsModuleBitmap;
                case OutlookGridImages.MC30Module:
                    return MCModuleBitmap;
                case OutlookGridImages.EVENT_LOG_ENTRY:
                    return EventLogBitmap;
                case OutlookGridImages.DICTIONARY:
                    return DictionaryBitmap;
                case OutlookGridImages.Kingfisher:
                    return KingfisherBitmap;
                case OutlookGridImages.Rack:
                    return new Icon(Resources.rack, new Size(16, 16)).ToBitmap();
                case OutlookGridImages.EXTERNAL1:
                    return ExternalBitmaps[0];
                case OutlookGridImages.EXTERNAL2:
                    return ExternalBitmaps[1];
                case OutlookGridImages.EXTERNAL3:
                    return ExternalBitmaps[2];
                case OutlookGridImages.EXTERNAL4:
                    return ExternalBitmaps[3];
            }
            return null;
        }

        /// <summary>
        /// Does nothing on an empty grid or with no template; otherwise it sets the template's
        /// flag, records the state for each row's group and sets it on every group row, so each row
        /// needs a Group, as the grouped FillGrid path assigns.
        /// </summary>
        private void SetGroupCollapse(bool collapsed)
        {
            if (Rows.Count == 0) return;
            if (groupTemplate == null) return;
            groupTemplate.Collapsed = collapsed;
            foreach (OutlookGridRow row in Rows) {
                CollapseState[row.Group.Value.ToString()] = collapsed;
                if (row.IsGroupRow)
                    row.Group.Collapsed = collapsed;
            }
            // Toggling the first row's visibility twice leaves it unchanged but makes the grid
            // redraw every group.
            Rows[0].Visible = !Rows[0].Visible;
            Rows[0].Visible = !Rows[0].Visible;
        }

        /// <summary>
        /// Rebuilds the columns from the manager's column titles, adding nothing when there are no
        /// rows.
        /// </summary>
        protected void SetupColumns() {
            Columns.Clear();
            if (dataSource == null || dataSource.Rows == null)
                return;
            ArrayList rows = dataSource.Rows;
            if (rows.Count <= 0)
                return;
            foreach (string columnTitle in dataSource.Columns) {
                int columnIndex;
                // Columns were cleared above, so a match here can only be a column added earlier
                // in this loop; duplicate titles therefore share one column.
                DataGridViewColumn column = Columns[columnTitle];
                if (column == null) {
                    var newColumn = new DataGridViewTextBoxColumn();
                    newColumn.Name = columnTitle;
                    newColumn.HeaderText = columnTitle;

                    columnIndex = Columns.Add(newColumn);
                }
                else {
                    columnIndex = column.Index;
                }

                // Each column gets an image header cell with the arrow after the text and 10
                // pixels of right padding, and Programmatic sort mode so header clicks do not
                // start the base class's automatic sort.
                var headerCell = new DataGridViewImageColumnHeaderCell();
                Columns[columnIndex].DefaultHeaderCellType = headerCell.GetType();
                Columns[columnIndex].HeaderCell = headerCell;
                headerCell.ImageBeforeValue = false;
                headerCell.ImagePadding = new Padding(0, 0, 10, 0);
                Columns[columnIndex].SortMode = DataGridViewColumnSortMode.Programmatic;
            }
        }

        /// <summary>
        /// Disposing components also disposes imageList1, which was created with that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads the arrow image list from the resources; slot 0 is keyed descending and slot 1
        /// ascending.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutlookGrid));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "outlook-2003_descending.png");
            this.imageList1.Images.SetKeyName(1, "outlook-2003_ascending.png");
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Orders DataRow items by up to three columns, moving on to the next key only on a tie.
        /// </summary>
        public class DataRowComparerEx : IComparer
        {
            private readonly int columnIndex1;
            private readonly int columnIndex2;
            private readonly int columnIndex3;

            private readonly ListSortDirection direction;

            public DataRowComparerEx(int columnIndex1, ListSortDirection direction, int columnIndex2, int columnIndex3)
            {
                this.columnIndex1 = columnIndex1;
                this.direction = direction;
                this.columnIndex2 = columnIndex2;
                this.columnIndex3 = columnIndex3;
            }

            public int Compare(object x, object y)
            {
                var rowX = (DataRow) x;
                var rowY = (DataRow) y;
                var itemX = rowX[columnIndex1];
                var itemY = rowY[columnIndex1];
                // The type check uses only x's value; int, uint and DateTime compare natively, and
                // all other values as text.
                Type cellType = itemX.GetType();
                int directionMultiplicator = direction == ListSortDirection.Ascending ? 1 : -1;
                int result = 0;
                if (cellType == typeof(int) ||
                    cellType == typeof(uint) ||
                    cellType == typeof(DateTime)) {
                    result = ((IComparable) itemX).CompareTo(itemY)*directionMultiplicator;
                }
                else {
                    // On the first key the text comparison ignores the direction, so with string
                    // values the groups stay in the same order whichever way the sort goes.
                    string strX = rowX[columnIndex1].ToString();
                    string strY = rowY[columnIndex1].ToString();
                    // For a column named "Date" the date indexes are compared with y's first,
                    // which reverses the order of the two.
                    if (rowX.Table.Columns[columnIndex1].ColumnName == "Date") {
                        result = OutlookDate.GetDateIndex(strY).CompareTo(OutlookDate.GetDateIndex(strX));
                    }
                    else {
                        result = string.Compare(strX, strY);
                    }
                }
                if (result != 0)
                    return result;
                itemX = rowX[columnIndex2];
                itemY = rowY[columnIndex2];
                cellType = itemX.GetType();
                if (cellType == typeof(int) ||
                    cellType == typeof(uint) ||
                    cellType == typeof(DateTime)) {
                    result = ((IComparable)itemX).CompareTo(itemY) * directionMultiplicator;
                }
                else {
                    // The second and third keys use natural ordering for text and both apply the
                    // sort direction.
                    result = CompareNumStrings(itemX.ToString(), itemY.ToString())*directionMultiplicator;
                }
                // A negative third index, as the grid's default of -1 gives, ends the comparison
                // after the second key.
                if ((result != 0) || (columnIndex3 < 0))
                    return result;
                itemX = rowX[columnIndex3];
                itemY = rowY[columnIndex3];
                cellType = itemX.GetType();
                if (cellType == typeof(int) ||
                    cellType == typeof(uint) ||
                    cellType == typeof(DateTime)) {
                    result = ((IComparable)itemX).CompareTo(itemY) * directionMultiplicator;
                }
                else {
                    result = CompareNumStrings(itemX.ToString(), itemY.ToString())*directionMultiplicator;
                }
                return result;
            }

            /// <summary>
            /// An empty chunk accepts any character; otherwise a character joins only if its
            /// digit-ness matches the chunk's first character.
            /// </summary>
            private static bool InChunk(char ch, StringBuilder s)
            {
                if (s.Length == 0) return true;
                bool isDig1 = char.IsNumber(s[0]);
                bool isDig2 = char.IsNumber(ch);
                return (isDig1 == isDig2);
            }

            /// <summary>
            /// Natural comparison: both strings are cut into alternating digit and non-digit runs,
            /// compared pairwise. Example: "item9" against "item10" gives "item" equal, then 9 &lt;
            /// 10, so -1, where a plain string compare would put "item10" first.
            /// </summary>
            public int CompareNumStrings(string s1, string s2)
            {
                int ix1 = 0, ix2 = 0;
                long n1 = 0, n2 = 0;
                int len1 = s1.Length, len2 = s2.Length;
                var s1Chunk = new StringBuilder();
                var s2Chunk = new StringBuilder();

                while ((ix1 < len1) && (ix2 < len2))
                {
                    char ch1 = s1[ix1];
                    char ch2 = s2[ix2];

                    // Each round starts new chunks from the current positions in both strings.
                    s1Chunk.Length = 0;
                    s2Chunk.Length = 0;

                    while ((ix1 < len1) && (InChunk(ch1, s1Chunk)))
                    {
                        s1Chunk.Append(ch1);
                        ix1++;
                        if (ix1 < len1) ch1 = s1[ix1];
                    }
                    while ((ix2 < len2) && (InChunk(ch2, s2Chunk)))
                    {
                        s2Chunk.Append(ch2);
                        ix2++;
                        if (ix2 < len2) ch2 = s2[ix2];
                    }
                    // Both chunks hold at least one character, since the outer loop ran only while
                    // both strings had one left and InChunk accepts any character into an empty
                    // chunk.
                    bool digits1 = char.IsNumber(s1Chunk[0]);
                    bool digits2 = char.IsNumber(s2Chunk[0]);
                    int tResult = 0;
                    bool bothValid = false;
                    if (digits1 && digits2)
                    {
                        // Digit runs too long for a long, or numeric characters that long.TryParse
                        // rejects, fall back to the string comparison below.
                        bothValid = long.TryParse(s1Chunk.ToString(), out n1) && long.TryParse(s2Chunk.ToString(), out n2);
                    }
                    if (bothValid)
                    {
                        if (n1 < n2) tResult = -1;
                        else if (n1 > n2) tResult = 1;
                    }
                    else
                    {
                        tResult = s1Chunk.ToString().CompareTo(s2Chunk.ToString());
                    }

                    // Equal runs such as "12" and "012" compare as 0 and the scan continues.
                    if (tResult != 0)
                    {
                        return tResult;
                    }
                }
                // When all compared runs tie, the string with characters left over sorts after the
                // other.
                if (ix1 < len1) return 1;
                if (ix2 < len2) return -1;
                return 0;
            }

        }

        /// <summary>
        /// Orders DataRow items first by the integer value or by the upper-cased first letter of
        /// the group column, then by a second column in the chosen direction.
        /// </summary>
        private class AlphabeticalDataRowComparerEx : IComparer
        {
            private readonly int _columnIndex;
            private readonly int _columnIndexEx;
            private readonly ListSortDirection _direction;

            public AlphabeticalDataRowComparerEx(int columnIndex, ListSortDirection direction, int columnIndexEx)
            {
                _columnIndex = columnIndex;
                _direction = direction;
                _columnIndexEx = columnIndexEx;
            }

            public int Compare(object x, object y)
            {
                var rowX = (DataRow) x;
                var rowY = (DataRow) y;
                int result;
                // The type check uses only x's value; when it is an Int32, y's value goes through
                // Convert.ToInt32 as well.
                if (rowX[_columnIndex].GetType().Name == "Int32") {
                    int tmp = Convert.ToInt32(rowX[_columnIndex]);
                    result = tmp.CompareTo(Convert.ToInt32(rowY[_columnIndex]));
                }
                else {
                    result = string.Compare(FirstLetter(rowX[_columnIndex].ToString()),
                                            FirstLetter(rowY[_columnIndex].ToString()));
                }
                // The first-letter or integer key ignores the direction, so letter groups keep
                // ascending order.
                if (result != 0)
                    return result;
                if (rowX[_columnIndexEx].GetType().Name == "Int32") {
                    result = Convert.ToInt32(rowX[_columnIndexEx]).CompareTo(Convert.ToInt32(rowY[_columnIndexEx]))* (_direction == ListSortDirection.Ascending ? 1 : -1);
                } else {
                    result = string.Compare(rowX[_columnIndexEx].ToString(), rowY[_columnIndexEx].ToString())*(_direction == ListSortDirection.Ascending ? 1 : -1);
                }
                return result;
            }

            /// <summary>
            /// Returns the first character upper-cased, or an empty string for empty input, which
            /// sorts before any letter.
            /// </summary>
            private static string FirstLetter(string s)
            {
                return s.Length == 0 ? string.Empty : s.Substring(0, 1).ToUpper();
            }
        }
    }
}
