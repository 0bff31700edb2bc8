// Stand-in: a small working replacement for the OutlookGrid companion files (the third-party
// CodeProject OutlookGrid), written from its callers. Compiled into the OutlookStyleControls library.
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace OutlookStyleControls
{
    /// <summary>
    /// The rows and column names an OutlookGrid shows, read once from its source: a DataSet (the
    /// table named by dataMember, else the first), a DataTable, a DataView (in view order) or, for
    /// an unbound grid, the grid's own columns and data rows. Every row stands on a DataRow, so
    /// the grid's comparers (which compare DataRows) can sort them.
    /// </summary>
    public class DataSourceManager
    {
        private readonly object dataSource;
        private readonly ArrayList rows = new ArrayList();
        private readonly ArrayList columns = new ArrayList();

        public DataSourceManager(object dataSource, string dataMember)
        {
            this.dataSource = dataSource;
            var grid = dataSource as DataGridView;
            if (grid != null)
            {
                var gridTable = FromGrid(grid);
                Load(gridTable.Rows, gridTable);
                return;
            }
            var view = dataSource as DataView;
            if (view != null)
            {
                var viewRows = new ArrayList();
                foreach (DataRowView rowView in view)
                    viewRows.Add(rowView.Row);
                Load(viewRows, view.Table);
                return;
            }
            var table = dataSource as DataTable;
            var dataSet = dataSource as DataSet;
            if (dataSet != null)
                table = string.IsNullOrEmpty(dataMember) ? (dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null) : dataSet.Tables[dataMember];
            if (table != null)
                Load(table.Rows, table);
        }

        public object DataSource
        {
            get { return dataSource; }
        }

        /// <summary>DataSourceRow items, in the current sort order.</summary>
        public ArrayList Rows
        {
            get { return rows; }
        }

        /// <summary>The column names, as strings.</summary>
        public ArrayList Columns
        {
            get { return columns; }
        }

        public void Sort(IComparer comparer)
        {
            rows.Sort(new DataRowOrder(comparer));
        }

        private void Load(IEnumerable dataRows, DataTable table)
        {
            if (table == null)
                return;
            foreach (DataColumn column in table.Columns)
                columns.Add(column.ColumnName);
            foreach (DataRow row in dataRows)
            {
                if (row.RowState != DataRowState.Deleted)
                    rows.Add(new DataSourceRow(row));
            }
        }

        private static DataTable FromGrid(DataGridView grid)
        {
            var table = new DataTable();
            foreach (DataGridViewColumn column in grid.Columns)
                table.Columns.Add(column.Name, typeof (object));
            foreach (DataGridViewRow gridRow in grid.Rows)
            {
                var outlookRow = gridRow as OutlookGridRow;
                if (gridRow.IsNewRow || (outlookRow != null && outlookRow.IsGroupRow))
                    continue;
                var values = new object[table.Columns.Count];
                for (int i = 0; i < values.Length && i < gridRow.Cells.Count; i++)
                    values[i] = gridRow.Cells[i].Value;
                table.Rows.Add(values);
            }
            return table;
        }

        private class DataRowOrder : IComparer
        {
            private readonly IComparer comparer;

            public DataRowOrder(IComparer comparer)
            {
                this.comparer = comparer;
            }

            public int Compare(object x, object y)
            {
                return comparer.Compare(((DataSourceRow) x).DataRow, ((DataSourceRow) y).DataRow);
            }
        }
    }
}
