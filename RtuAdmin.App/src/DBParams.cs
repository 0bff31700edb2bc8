using System;
using System.Data;
using System.Globalization;

namespace RtuAdmin.App
{
    /// <summary>
    /// Reads and writes the named settings of a parameter table (columns ID, Name, Val). A row is
    /// found by its owner ID and its Name; a missing row gives the default.
    /// </summary>
    public static class DBParams
    {
        public static string Get(DataTable table, string name, int id)
        {
            DataRow row = FindRow(table, name, id);
            if (row == null || row["Val"] == DBNull.Value)
            {
                return null;
            }
            return row["Val"].ToString();
        }

        public static string Get(DataTable table, string name, int id, string defaultVal)
        {
            return Get(table, name, id) ?? defaultVal;
        }

        public static int GetInt(DataTable table, string name, int id, int defaultVal)
        {
            int val;
            string s = Get(table, name, id);
            return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : defaultVal;
        }

        public static uint GetUint(DataTable table, string name, int id, uint defaultVal)
        {
            uint val;
            string s = Get(table, name, id);
            return s != null && uint.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : defaultVal;
        }

        public static double GetReal(DataTable table, string name, int id, double defaultVal)
        {
            double val;
            string s = Get(table, name, id);
            return s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : defaultVal;
        }

        /// <summary>
        /// Booleans are written both as "True"/"False" and as "1"/"0"; both forms are read.
        /// </summary>
        public static bool GetBool(DataTable table, string name, int id, bool defaultVal)
        {
            string s = Get(table, name, id);
            if (s == null)
            {
                return defaultVal;
            }
            s = s.Trim();
            bool val;
            if (bool.TryParse(s, out val))
            {
                return val;
            }
            int num;
            return int.TryParse(s, out num) ? num != 0 : defaultVal;
        }

        /// <summary>
        /// Updates the row when it exists and adds it otherwise. An unchanged value is not written,
        /// so the row does not become modified.
        /// </summary>
        public static void Set(DataTable table, string name, int id, string value)
        {
            DataRow row = FindRow(table, name, id);
            if (row == null)
            {
                row = table.NewRow();
                row["ID"] = id;
                row["Name"] = name;
                row["Val"] = (object) value ?? DBNull.Value;
                table.Rows.Add(row);
            }
            else if (!Equals(row["Val"] == DBNull.Value ? null : row["Val"].ToString(), value))
            {
                row["Val"] = (object) value ?? DBNull.Value;
            }
        }

        private static DataRow FindRow(DataTable table, string name, int id)
        {
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                {
                    continue;
                }
                if (Convert.ToInt32(row["ID"]) == id && string.Equals(row["Name"].ToString(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return row;
                }
            }
            return null;
        }
    }
}
