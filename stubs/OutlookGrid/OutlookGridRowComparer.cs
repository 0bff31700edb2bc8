// Stand-in: a small working replacement for the OutlookGrid companion files (the third-party
// CodeProject OutlookGrid), written from its callers. Compiled into the OutlookStyleControls library.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace OutlookStyleControls
{
    /// <summary>
    /// Orders the source rows (DataRows, see DataSourceManager) on one column: values of the same
    /// comparable type by value, others by text.
    /// </summary>
    public class OutlookGridRowComparer : IComparer
    {
        private readonly int columnIndex;
        private readonly ListSortDirection direction;

        public OutlookGridRowComparer(int columnIndex, ListSortDirection direction)
        {
            this.columnIndex = columnIndex;
            this.direction = direction;
        }

        public int Compare(object x, object y)
        {
            object valueX = ((DataRow) x)[columnIndex];
            object valueY = ((DataRow) y)[columnIndex];
            int result;
            if (valueX.GetType() == valueY.GetType() && valueX is IComparable)
                result = ((IComparable) valueX).CompareTo(valueY);
            else
                result = string.Compare(valueX.ToString(), valueY.ToString());
            return direction == ListSortDirection.Ascending ? result : -result;
        }
    }
}
