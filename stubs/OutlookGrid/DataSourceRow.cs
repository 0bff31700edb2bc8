// Stand-in: a small working replacement for the OutlookGrid companion files (the third-party
// CodeProject OutlookGrid), written from its callers. Compiled into the OutlookStyleControls library.
using System.Collections;
using System.Data;

namespace OutlookStyleControls
{
    /// <summary>
    /// One source row: its values by column index, enumerated in column order.
    /// </summary>
    public class DataSourceRow : IEnumerable
    {
        private readonly DataRow dataRow;

        public DataSourceRow(DataRow dataRow)
        {
            this.dataRow = dataRow;
        }

        public DataRow DataRow
        {
            get { return dataRow; }
        }

        public object this[int index]
        {
            get { return dataRow[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return dataRow.ItemArray.GetEnumerator();
        }
    }
}
