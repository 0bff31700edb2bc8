using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OutlookStyleControls;
using Xunit;

namespace RtuAdmin.Tests
{
    public class OutlookGridTests
    {
        // A grid whose rows can be clicked as a user clicks them.
        private class ClickableGrid : OutlookGrid
        {
            public void ClickRow(int rowIndex)
            {
                OnCellMouseDown(new DataGridViewCellMouseEventArgs(1, rowIndex, 0, 0,
                    new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            }
        }

        // The event log's table, cut down: image, date group, id, RTU.
        private static DataSet EventLog(params object[][] rows)
        {
            var ds = new DataSet();
            var table = ds.Tables.Add("EventLogData");
            table.Columns.Add("Image", typeof (string));
            table.Columns.Add("Date", typeof (string));
            table.Columns.Add("Id", typeof (int));
            table.Columns.Add("RTU", typeof (string));
            foreach (var row in rows)
                table.Rows.Add(row);
            return ds;
        }

        // Binds and groups as the event log does: group column, sort column inside the group, direction.
        private static ClickableGrid Grouped(DataSet ds, string groupColumn, ListSortDirection direction)
        {
            var grid = new ClickableGrid();
            grid.SkinOutlook();
            grid.BindData(ds, "EventLogData");
            grid.GroupTemplate.Column = grid.Columns[groupColumn];
            grid.GroupColumn = grid.Columns[groupColumn].Index;
            grid.SortInGroupColumn = grid.Columns["Id"].Index;
            grid.SortDirection = direction;
            grid.Sort();
            grid.ExpandAll();
            return grid;
        }

        private static string Describe(OutlookGridRow row)
        {
            return row.IsGroupRow ? "[" + row.Group.Value + ":" + row.Group.ItemCount + "]" : row.Cells[2].Value.ToString();
        }

        [Fact]
        public void BoundTableGroupedOnAColumnGivesOneGroupRowPerValueWithItsItemsInSortOrder()
        {
            var ds = EventLog(
                new object[] {"GridViewImage.9", "Today", 3, "7"},
                new object[] {"GridViewImage.9", "Today", 8, "5"},
                new object[] {"GridViewImage.9", "Today", 1, "7"},
                new object[] {"GridViewImage.9", "Today", 5, "5"},
                new object[] {"GridViewImage.9", "Today", 2, "7"});

            var grid = Grouped(ds, "RTU", ListSortDirection.Descending);

            var rows = grid.Rows.Cast<OutlookGridRow>().ToList();
            Assert.Equal(new[] {"[5:2]", "8", "5", "[7:3]", "3", "2", "1"}, rows.Select(Describe));
            Assert.All(rows.Where(r => !r.IsGroupRow), r => Assert.IsType<Bitmap>(r.Cells[0].Value));
            Assert.Equal(2, grid.GetGroupRows(rows[0].Group).Count);
        }

        [Fact]
        public void ClickingAGroupRowHidesAndShowsOnlyThatGroupsRows()
        {
            var ds = EventLog(
                new object[] {"x", "Today", 1, "5"},
                new object[] {"x", "Today", 2, "7"},
                new object[] {"x", "Today", 3, "7"});
            var grid = Grouped(ds, "RTU", ListSortDirection.Ascending);
            var rows = grid.Rows.Cast<OutlookGridRow>().ToList();

            grid.ClickRow(2);

            Assert.Equal(new[] {true, true, true, false, false}, rows.Select(r => r.Visible));
            grid.ClickRow(2);
            Assert.All(rows, r => Assert.True(r.Visible));
        }

        [Fact]
        public void TextThatStartsAnotherTextSortsBeforeItInTheGroup()
        {
            var ds = EventLog(
                new object[] {"x", "Today", 1, "7A"},
                new object[] {"x", "Today", 2, "7"});
            var grid = Grouped(ds, "Date", ListSortDirection.Ascending);

            grid.SortInGroupColumn = grid.Columns["RTU"].Index;
            grid.Sort();

            Assert.Equal(new[] {"[Today:2]", "2", "1"}, grid.Rows.Cast<OutlookGridRow>().Select(Describe));
        }

        [Fact]
        public void DateGroupsOfTheEventLogRunFromOldestToToday()
        {
            var ds = EventLog(
                new object[] {"x", "Today", 9, "5"},
                new object[] {"x", "Older", 1, "5"},
                new object[] {"x", "Monday", 6, "5"},
                new object[] {"x", "Last Week", 4, "5"});

            var grid = Grouped(ds, "Date", ListSortDirection.Ascending);

            var groups = grid.Rows.Cast<OutlookGridRow>().Where(r => r.IsGroupRow).Select(r => r.Group.Value);
            Assert.Equal(new object[] {"Older", "Last Week", "Monday", "Today"}, groups);
        }
    }
}
