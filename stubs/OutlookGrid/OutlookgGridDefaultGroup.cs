// Stand-in: a small working replacement for the OutlookGrid companion files (the third-party
// CodeProject OutlookGrid), written from its callers. Compiled into the OutlookStyleControls library.
using System;
using System.Windows.Forms;

namespace OutlookStyleControls
{
    /// <summary>
    /// Groups rows whose group-column values are equal. The header text is
    /// "&lt;column header&gt;: &lt;value&gt; (n items)".
    /// </summary>
    public class OutlookgGridDefaultGroup : IOutlookGridGroup
    {
        protected DataGridViewColumn column;
        protected object val;
        protected bool collapsed;
        protected string text;
        protected int height = 34;
        protected int itemCount;

        public DataGridViewColumn Column
        {
            get { return column; }
            set { column = value; }
        }

        public object Value
        {
            get { return val; }
            set { val = value; }
        }

        public virtual string Text
        {
            get
            {
                string items = itemCount == 1 ? "1 item" : itemCount + " items";
                if (column == null)
                    return string.Format("{0} ({1})", val, items);
                string name = string.IsNullOrEmpty(column.HeaderText) ? column.Name : column.HeaderText;
                return string.Format("{0}: {1} ({2})", name, val, items);
            }
            set { text = value; }
        }

        public bool Collapsed
        {
            get { return collapsed; }
            set { collapsed = value; }
        }

        public int ItemCount
        {
            get { return itemCount; }
            set { itemCount = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public virtual object Clone()
        {
            return new OutlookgGridDefaultGroup
            {
                column = column,
                val = val,
                collapsed = collapsed,
                text = text,
                height = height
            };
        }

        /// <summary>
        /// Compares this group's value with another group's value or with a raw cell value; 0
        /// means the row belongs to this group.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            var group = obj as IOutlookGridGroup;
            return CompareValues(val, group != null ? group.Value : obj);
        }

        protected static int CompareValues(object x, object y)
        {
            if (x == DBNull.Value) x = null;
            if (y == DBNull.Value) y = null;
            if (x == null || y == null)
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            if (x.GetType() == y.GetType() && x is IComparable)
                return ((IComparable) x).CompareTo(y);
            return string.Compare(x.ToString(), y.ToString());
        }
    }
}
