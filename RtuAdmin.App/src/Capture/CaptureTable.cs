using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RtuAdmin.App.Capture
{
    /// <summary>
    /// Shows the packets of a capture cache, one row each, with the columns the capture rules
    /// choose. Rows are read from the cache on demand; a timer follows the cache as it grows.
    /// </summary>
    public class CaptureTable : DataGridView
    {
        private static readonly CaptureFileRules.Column[] ColumnOrder =
        {
            CaptureFileRules.Column.LineNo, CaptureFileRules.Column.Date, CaptureFileRules.Column.Time,
            CaptureFileRules.Column.Source, CaptureFileRules.Column.Target, CaptureFileRules.Column.Direction,
            CaptureFileRules.Column.Protocol, CaptureFileRules.Column.Remarks, CaptureFileRules.Column.Message,
            CaptureFileRules.Column.Offset, CaptureFileRules.Column.Hexadecimal, CaptureFileRules.Column.Alphanumeric
        };

        private readonly Timer _refreshTimer = new Timer {Interval = 500};

        public CaptureTable()
        {
            VirtualMode = true;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;

            foreach (var column in ColumnOrder)
            {
                Columns.Add(column.ToString(), column.ToString());
            }

            _refreshTimer.Tick += (sender, e) => RefreshRowCount();
            _refreshTimer.Start();
        }

        public CaptureCache Cache { get; set; }

        public int NumPackets
        {
            get { return RowCount; }
            set { RowCount = value; }
        }

        /// <summary>
        /// Shows the columns the current rules ask for; the widths follow the contents when
        /// adjustWidths is set.
        /// </summary>
        public void ApplyViewSettings(bool adjustWidths)
        {
            var rules = CommsAnalyzerWorkspace.Rules;
            for (var i = 0; i < ColumnOrder.Length; i++)
            {
                Columns[i].Visible = rules == null || (rules.Columns & (int) ColumnOrder[i]) != 0;
            }

            Invalidate();
            if (adjustWidths)
            {
                AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
            }
        }

        public void CopyToClipboard()
        {
            var content = GetClipboardContent();
            if (content != null)
            {
                Clipboard.SetDataObject(content);
            }
        }

        /// <summary>
        /// The selected rows as cache indexes, in ascending order.
        /// </summary>
        public int[] GetSelectedIndexes()
        {
            var indexes = new List<int>();
            foreach (DataGridViewRow row in SelectedRows)
            {
                indexes.Add(row.Index);
            }

            indexes.Sort();
            return indexes.ToArray();
        }

        public void initialise()
        {
            RowCount = 0;
            RefreshRowCount();
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            base.OnCellValueNeeded(e);
            var packet = Cache == null ? null : Cache.Get((ulong) e.RowIndex);
            if (packet == null)
            {
                return;
            }

            var parser = packet.Parser;
            switch (ColumnOrder[e.ColumnIndex])
            {
                case CaptureFileRules.Column.LineNo: e.Value = e.RowIndex + 1; break;
                case CaptureFileRules.Column.Date: e.Value = packet.Date; break;
                case CaptureFileRules.Column.Time: e.Value = packet.Time; break;
                case CaptureFileRules.Column.Source: e.Value = parser != null ? parser.SourceRtu.ToString() : ""; break;
                case CaptureFileRules.Column.Target: e.Value = parser != null ? parser.TargetRtu.ToString() : ""; break;
                case CaptureFileRules.Column.Direction: e.Value = packet.Direction; break;
                case CaptureFileRules.Column.Protocol: e.Value = packet.Protocol; break;
                case CaptureFileRules.Column.Remarks: e.Value = packet.Remarks; break;
                case CaptureFileRules.Column.Message: e.Value = packet.Message; break;
                case CaptureFileRules.Column.Offset: e.Value = packet.Offsets; break;
                case CaptureFileRules.Column.Hexadecimal: e.Value = packet.HexLines; break;
                case CaptureFileRules.Column.Alphanumeric: e.Value = packet.AlphaLines; break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refreshTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void RefreshRowCount()
        {
            if (Cache == null)
            {
                return;
            }

            var count = (int) Cache.ObjectCount;
            if (count != RowCount)
            {
                var follow = RowCount == 0 || (FirstDisplayedScrollingRowIndex + DisplayedRowCount(false) >= RowCount);
                RowCount = count;
                if (follow && count > 0)
                {
                    FirstDisplayedScrollingRowIndex = count - 1;
                }
            }
        }
    }
}
