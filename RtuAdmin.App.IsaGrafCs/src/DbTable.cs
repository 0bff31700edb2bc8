/*
 * Wraps a System.Data DataTable with lookup, maximum and renumbering helpers for the ISaGRAF
 * dataset tables. Most helpers come in pairs: an instance method forwards to a static overload
 * that takes any DataTable, so code can also query tables that have no wrapper. String lookups
 * build DataTable.Select filter expressions with their quotes escaped. The integer lookup scans
 * rows directly, starting at a position remembered from the previous hit. The Select-based
 * lookups, the integer lookup and Max catch every exception and return null or -1, so a failed
 * query looks the same as no match.
 */
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Data;

namespace RtuAdmin.App.IsaGrafCs
{
    public class DbTable
    {
        /// <summary>
        /// Because it is static, this search hint is shared by every DbTable and every table passed
        /// to the static Find(table, column, int), so a hit in one table moves the starting point
        /// for the next search in another. It only decides where the scan begins; with duplicate
        /// values it also decides which duplicate is found first.
        /// </summary>
        private static int StartFindIndex;

        private readonly IsaGrafDataSet _isaDataSet;

        /// <summary>
        /// Protected so subclasses can reach the wrapped table directly; Table exposes the same
        /// instance.
        /// </summary>
        protected DataTable _table;

        private readonly ILogger _logger;

        public DbTable(IsaGrafDataSet dataSet, DataTable table, ILogger logger)
        {
            _isaDataSet = dataSet;
            _table = table;
            _logger = logger;
        }

        public IsaGrafDataSet IsaDataSet => _isaDataSet;

        public DataTable Table => _table;

        protected void Add(DataRow row)
        {
            _table.Rows.Add(row);
        }

        public DataRow Find(string column1, string strValue, string column2, int intValue)
        {
            return Find(_table, column1, strValue, column2, intValue);
        }

        public static DataRow Find(DataTable table, string column1, string strValue, string column2, int intValue)
        {
            try
            {
                // Example: column1 "Name", strValue "a'b", column2 "RefGroup", intValue 5 gives
                // the filter RefGroup = 5 AND Name = 'a''b'. Column names are inserted unescaped,
                // so they must be valid in a filter expression.
                string selectStr = column2 + " = " + intValue.ToString() + " AND " + column1 + " = '" + EscapeLiteral(strValue) + "'";

                // Only current rows are searched, so deleted rows are ignored; with several
                // matches the first one returned by Select is used.
                DataRow[] rows = table.Select(selectStr, "", DataViewRowState.CurrentRows);
                if (rows.Length > 0)
                {
                    return rows[0];
                }
            }
            catch (Exception e)
            {
                // Any filter or evaluation error is swallowed, and the method returns null just as
                // it does for no match.
                string msg = e.Message;
            }

            return null;
        }

        public DataRow Find(string column, string strValue)
        {
            return Find(_table, column, strValue);
        }

        public static DataRow Find(DataTable table, string column, string strValue)
        {
            // FindAll returns null rather than an empty array when nothing matches, hence the null
            // check.
            DataRow[] rows = FindAll(table, column, strValue);
            if (rows != null && rows.Length > 0)
            {
                return rows[0];
            }

            return null;
        }

        public virtual DataRow Find(string column, int value)
        {
            return Find(_table, column, value);
        }

        public static DataRow Find(DataTable table, string column, int value)
        {
            DataRow result = null;

            try
            {
                int len = table.Rows.Count;

                // We assume that consecutively read register/coil numbers are also positioned close to
                // each other in the table.  So, we start the search at the position of the last find.
                if (StartFindIndex >= len)
                {
                    StartFindIndex = 0;
                }

                // First search from the StartFindIndex to the end of the table for the target value
                int i;
                for (i = StartFindIndex; i < len; i++)
                {
                    DataRow row = table.Rows[i];
                    // Reading a deleted row's current values throws, so deleted rows are skipped.
                    if (row.RowState != DataRowState.Deleted)
                    {
                        // The column must hold int. A DBNull or another type throws
                        // InvalidCastException, which the catch below turns into a null result for
                        // the whole search.
                        int rowValue = (int)row[column];
                        if (rowValue == value)
                        {
                            StartFindIndex = i;
                            result = row;
                            break;
                        }
                    }
                }

                // If not found then search from the beginning of the table to the StartFindIndex
                if (result == null)
                {
                    for (i = 0; i < StartFindIndex; i++)
                    {
                        DataRow row = table.Rows[i];
                        if (row.RowState != DataRowState.Deleted)
                        {
                            int rowValue = (int)row[column];
                            if (rowValue == value)
                            {
                                StartFindIndex = i;
                                result = row;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Unlike the other overloads, this one searches the given array instead of the table and
        /// compares with ordinal, case-insensitive rules. It does not catch exceptions.
        /// </summary>
        public DataRow Find(DataRow[] rows, string column, string value)
        {
            foreach (DataRow row in rows)
            {
                string rowValue = (string)row[column];
                if (rowValue.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    return row;
                }
            }

            return null;
        }

        public DataRow[] FindAll(string column, string strValue)
        {
            return FindAll(_table, column, strValue);
        }

        public static DataRow[] FindAll(DataTable table, string column, string strValue)
        {
            try
            {
                // Example: column "SingleTextLine" and strValue "IEC Variables" gives
                // SingleTextLine = 'IEC Variables'.
                string selectStr = column + " = '" + EscapeLiteral(strValue) + "'";

                DataRow[] rows = table.Select(selectStr, "", DataViewRowState.CurrentRows);
                // Null, not an empty array, signals either no match or a failed filter.
                if (rows.Length > 0)
                {
                    return rows;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }

            return null;
        }

        private static string EscapeLiteral(string value)
        {
            // Single quotes are doubled, the escape that DataTable filter literals use: a'b
            // becomes a''b.
            return value == null ? null : value.Replace("'", "''");
        }

        public int Max(string column)
        {
            return Max(_table, column);
        }

        public static int Max(DataTable table, string column)
        {
            // -1 is returned when no value is found or the computation fails, so callers must
            // treat negative results as none.
            int max = -1;

            try
            {
                // A DBNull result from Compute falls back to the manual scan below, which also
                // yields -1 for an empty table.
                object result = table.Compute("Max(" + column + ")", column + " IS NOT NULL");
                if (result.GetType().Equals(typeof(DBNull)))
                {
                    // It seems that the Compute method of a table returns dbnull if none of the rows' column is not null
                    // even if one of the rows does have a non-null column.
                    // So, just compute max over all of the rows.
                    foreach (DataRow row in table.Rows)
                    {
                        if (row.RowState != DataRowState.Deleted)
                        {
                            // This cast throws on a DBNull cell, and the catch then returns the
                            // largest value found so far.
                            int value = (int)row[column];
                            if (value > max)
                            {
                                max = value;
                            }
                        }
                    }
                }
                else
                {
                    max = (int)result;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }

            return max;
        }

        public int MaxOrder()
        {
            return MaxOrder(_table);
        }

        public static int MaxOrder(DataTable table)
        {
            int max = Max(table, "Order");
            // Clamps the none result of -1 to 0, so an empty table reports order 0.
            if (max < 0)
            {
                max = 0;
            }

            return max;
        }

        public virtual DataRow NewRow()
        {
            return _table.NewRow();
        }

        public void Renumber(string fieldName, LinkedList<Pair> changes)
        {
            Renumber(fieldName, changes, "");
        }

        public void Renumber(string fieldName, LinkedList<Pair> changes, string filter)
        {
            // Put the changes in an array for faster access
            var srcArray = new object[changes.Count];
            var destArray = new object[changes.Count];
            int i = 0;
            // The two arrays stay index-aligned: a value equal to srcArray[k] is rewritten to
            // destArray[k].
            foreach (Pair pair in changes)
            {
                srcArray[i] = pair.Src;
                destArray[i] = pair.Dest;
                ++i;
            }

            // A null filter is treated as empty, which selects all current rows.
            if (filter == null)
            {
                filter = "";
            }
            DataRow[] rows = _table.Select(filter, "", DataViewRowState.CurrentRows);
            foreach (DataRow row in rows)
            {
                object value = row[fieldName];
                // Each row is matched once against the original values, so changes do not chain:
                // with pairs 5→7 and 7→9, a row holding 5 becomes 7 and a row holding 7 becomes 9.
                // Array.IndexOf compares boxed values with Equals, so a source matches only when
                // its type equals the column's. For duplicate sources the first pair wins.
                int index = Array.IndexOf(srcArray, value);
                if (index >= 0)
                {
                    row[fieldName] = destArray[index];
                }
            }
        }
    }
}
