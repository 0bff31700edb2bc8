/*
 * Keeps the array dimensions of symbols as rows of the Dimension table, one row per dimension
 * keyed by RefSymbols and a 1-based Order, each holding Start and End bounds. GetArrayString
 * renders these rows as text such as [0..7,1..3]. SetArrayString parses such text back, adding or
 * updating rows in order and then deleting the rows beyond the new count. Row lookups skip rows
 * already marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafDimension : DbTable
    {
        /// <summary>
        /// The outer separators split the text into one piece per dimension. The dot split then
        /// leaves the two bounds, because the empty part between the two dots is dropped.
        /// </summary>
        private static readonly char[] _bigSeparators = "[, ]".ToCharArray();
        private static readonly char[] _smallSeparators = ".".ToCharArray();

        #region public

        public IsaGrafDimension(IsaGrafDataSet dataSet, ILogger logger) : base(dataSet, dataSet.TblDimension, logger)
        {
            Init();
        }

        #endregion public

        #region private

        /// <summary>
        /// Upserts the row for one dimension: finds it by symbol and order, creates it when absent,
        /// then writes both bounds. Any exception is swallowed, so SetArrayString is never told
        /// that a write failed.
        /// </summary>
        private void AddRow(int refSymbol, int start, int end, int order)
        {
            try
            {
                DataRow whRow = GetRow(refSymbol, order);
                // Add row if non-existent
                if (whRow == null)
                {
                    whRow = Table.NewRow();
                    whRow["RefSymbols"] = refSymbol;
                    whRow["Order"] = order;
                    Table.Rows.Add(whRow);
                }

                // Set Start and End
                whRow["Start"] = start;
                whRow["End"] = end;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks the matching row deleted. Returns false when no current row has that order, which
        /// is what ends the removal loop in SetArrayString.
        /// </summary>
        private bool DeleteRow(int refSymbol, int order)
        {
            try
            {
                var row = GetRow(refSymbol, order);
                if (row == null)
                {
                    return false;
                }

                row.Delete();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rows come sorted by Order, so dimensions appear in order; rows (0,7) and (1,3) give
        /// [0..7,1..3]. A symbol with no rows gives an empty string rather than [].
        /// </summary>
        public string GetArrayString(int refSymbol)
        {
            var txt = "";

            var rows = GetRows(refSymbol);
            if (rows.Length > 0)
            {
                txt = "[";

                for (var i = 0; i < rows.Length; i++)
                {
                    var row = rows[i];
                    var start = (int)row["Start"];
                    var end = (int)row["End"];
                    var ss = start + ".." + end;
                    txt += ss;

                    if (i < rows.Length - 1)
                    {
                        txt += ",";
                    }
                }

                txt += "]";
            }

            return txt;
        }

        /// <summary>
        /// Every piece is parsed before the table is touched, so malformed text returns false with
        /// no rows changed. For example, [0..7, 1..3] splits into 0..7 and 1..3, giving pairs (0,7)
        /// and (1,3), which are written as orders 1 and 2. An empty or bracket-only string yields
        /// no pairs and removes the rows from order 1 upward.
        /// </summary>
        public bool SetArrayString(int refSymbol, string str)
        {
            var dims = new List<Pair<int, int>>();

            // Convert string to pairs.
            var ss = str.Split(_bigSeparators, StringSplitOptions.RemoveEmptyEntries);
            var ok = true;
            for (var k = 0; (k < ss.Length) && (ok != false); k++)
            {
                var sx = ss[k].Split(_smallSeparators, StringSplitOptions.RemoveEmptyEntries);

                // A piece without exactly two parts, such as 5 or 1..2..3, rejects the whole
                // string.
                if (sx.Length != 2)
                {
                    return false;
                }

                int n1 = 0, n2 = 0;
                ok = int.TryParse(sx[0], out n1);
                if (ok)
                {
                    ok = int.TryParse(sx[1], out n2);
                }

                if (ok)
                {
                    dims.Add(new Pair<int, int>(n1, n2));
                }
            }

            if (ok)
            {
                // Add new rows and update existing rows
                for (var i = 0; i < dims.Count; i++)
                {
                    var p = dims[i];
                    AddRow(refSymbol, p.Src, p.Dest, i + 1);
                }

                // Now remove superfluous rows
                var ok2 = false;
                // Deletes orders count+1, count+2 and so on, stopping at the first order that has
                // no current row.
                var j = dims.Count + 1;
                do
                {
                    ok2 = DeleteRow(refSymbol, j);
                    j++;
                } while (ok2);
            }
            else
            {
                return false;
            }

            return true;
        }

        private void Init()
        {
        }

        private DataRow GetRow(int refSymbol, int order)
        {
            // CurrentRows leaves out rows already marked deleted, so an order deleted earlier is
            // recreated as a new row by AddRow.
            var rowList = Table.Select("RefSymbols=" + refSymbol, "Order", DataViewRowState.CurrentRows);
            foreach (var row in rowList)
            {
                var whOrder = (int)row["Order"];
                if (whOrder == order)
                {
                    return row;
                }
            }

            return null;
        }

        private DataRow[] GetRows(int refSymbol)
        {
            var rowList = Table.Select("RefSymbols=" + refSymbol, "Order", DataViewRowState.CurrentRows);
            return rowList;
        }

        #endregion private
    }
}
