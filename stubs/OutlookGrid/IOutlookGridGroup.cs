// Stand-in: a small working replacement for the OutlookGrid companion files (the third-party
// CodeProject OutlookGrid), written from the calls in OutlookStyleControls.OutlookGrid and the
// application. Compiled into the OutlookStyleControls library.
using System;
using System.Windows.Forms;

namespace OutlookStyleControls
{
    /// <summary>
    /// A group of rows in an OutlookGrid. The grid clones the template group for each new group
    /// value and compares the group against the raw value of the next row.
    /// </summary>
    public interface IOutlookGridGroup : IComparable, ICloneable
    {
        DataGridViewColumn Column { get; set; }
        object Value { get; set; }
        string Text { get; set; }
        bool Collapsed { get; set; }
        int ItemCount { get; set; }
        int Height { get; set; }
    }
}
