/*
 * Wraps the project's phone-list table: Add inserts a row, GetRows returns the rows not deleted,
 * and FindRow and GetConfigText read those rows through PhoneItem to match an address or to emit
 * configuration lines. The table is fetched from the project on every access, so nothing is cached
 * here.
 */
namespace RtuAdmin.App
{
    using System.Data;

    public class PhoneList
    {
        private readonly ToolboxProject Project;
        private Rtu _rtu;

        public PhoneList(ToolboxProject project, Rtu rtu)
        {
            Project = project;
            _rtu = rtu;
        }

        public DataTable Table => Project.Database.TblPhoneList;

        /// <summary>
        /// Any failure, such as a duplicate key or a type mismatch, is swallowed; null is
        /// returned when the row could not be added.
        /// </summary>
        public DataRow Add(int rtuAddress, string primary, string secondary)
        {
            DataRow newRow = null;
            try
            {
                newRow = Table.NewRow();
                newRow["RTUAddress"] = rtuAddress;
                newRow["PrimaryPhone"] = primary;
                newRow["SecondaryPhone"] = secondary;
                Table.Rows.Add(newRow);
            }
            catch
            {
                newRow = null;
            }

            return newRow;
        }

        public DataRow FindRow(int targetRtu)
        {
            DataRow row = null;
            try
            {
                var rows = GetRows();
                // Linear scan that keeps the first row whose address matches; the result is null
                // when none does or reading fails. A row with a null address reads as 0, so a
                // target of 0 matches it.
                foreach (var _row in rows)
                {
                    var item = new PhoneItem(_row);
                    if (item.Rtu == targetRtu)
                    {
                        row = _row;
                        break;
                    }
                }
            }
            catch
            {
            }

            return row;
        }

        public string GetConfigText()
        {
            var text = "";
            var rows = GetRows();
            foreach (var row in rows)
            {
                var item = new PhoneItem(row);
                // For address 5 with numbers "111" and "222", this gives "phone[5].number1 =
                // 111\n" then "phone[5].number2 = 222\n"; a null number leaves nothing after "= ".
                var text1 = "phone[" + item.Rtu + "].number1 = " + item.Primary;
                var text2 = "phone[" + item.Rtu + "].number2 = " + item.Secondary;
                text += text1 + "\n";
                text += text2 + "\n";
            }

            return text;
        }

        public DataRow[] GetRows()
        {
            // An empty filter and sort take every row in table order; CurrentRows leaves out
            // deleted rows.
            var rows = Table.Select("", "", DataViewRowState.CurrentRows);
            return rows;
        }
    }
}
