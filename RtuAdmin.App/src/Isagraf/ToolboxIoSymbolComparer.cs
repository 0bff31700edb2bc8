/*
 * Orders toolbox IO symbols by slot, then by component number, then by offset, and the first
 * nonzero difference decides. For example, slots 2 and 5 give -3, so the first symbol sorts
 * earlier.
 */
using System.Collections.Generic;

namespace RtuAdmin.App.Isagraf
{
    public class ToolboxIoSymbolComparer : IComparer<ToolboxIoSymbol>
    {
        public int Compare(ToolboxIoSymbol x, ToolboxIoSymbol y)
        {
            int d = x.Slot - y.Slot;
            if (d != 0) return d;
            d = x.ComponentNum - y.ComponentNum;
            if (d != 0) return d;
            d = x.Offset - y.Offset;
            return d;
        }
    }
}
