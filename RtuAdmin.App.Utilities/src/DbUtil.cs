using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Helpers over the Access (Jet OLE DB) databases of projects and ISaGRAF libraries: queries,
    /// commands and the schema changes the migrators make.
    /// </summary>
    public static class DbUtil
    {
        private const string ConnectionStringFormat = "Provider=Microsoft.Jet.OLEDB.4.0; OLE DB Services=-4; Data Source={0}";

        private static readonly ILogger Logger = ZenmezoLogger.GetRootLogger("RtuAdmin.Static.DbUtil");

        public static IDatabaseSession GetConnection(string dbPath)
        {
            return new DatabaseSession(new OleDbConnection(string.Format(ConnectionStringFormat, dbPath)), Logger);
        }

        public static DataRowCollection GetRows(string sql, string dbPath)
        {
            using (var session = GetConnection(dbPath))
            {
                return session.GetRows(sql);
            }
        }

        public static DataRowCollection GetRows(string sql, OleDbConnection conn)
        {
            var table = new DataTable();
            using (var cmd = new OleDbCommand(sql, conn))
            using (var adapter = new OleDbDataAdapter(cmd))
            {
                adapter.Fill(table);
            }

            return table.Rows;
        }

        /// <summary>
        /// Returns the number of rows the command touched.
        /// </summary>
        public static int DoCommand(string sql, OleDbConnection conn)
        {
            using (var cmd = new OleDbCommand(sql, conn))
            {
                return Execute(cmd);
            }
        }

        public static bool TableExists(OleDbConnection conn, string tableName)
        {
            return Schema(conn, "Tables", new[] {null, null, tableName, null}).Rows.Count > 0;
        }

        /// <summary>
        /// Runs the CREATE statement only when the table is not there yet.
        /// </summary>
        public static void CreateTable(string tableName, string createSql, OleDbConnection conn)
        {
            if (!TableExists(conn, tableName))
            {
                DoCommand(createSql, conn);
            }
        }

        public static void AppendIntegerColumn(OleDbConnection conn, string tableName, string columnName)
        {
            AppendColumn(conn, tableName, columnName, "INTEGER");
        }

        public static void AppendBooleanColumn(OleDbConnection conn, string tableName, string columnName)
        {
            AppendColumn(conn, tableName, columnName, "YESNO");
        }

        public static void ResizeCharColumn(OleDbConnection conn, string tableName, string columnName, int newWidth)
        {
            DoCommand(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] CHAR({2})", tableName, columnName, newWidth), conn);
        }

        /// <summary>
        /// Brings the table up to date with the same table of the default database: rows matched
        /// on the key column get the default's values, rows the table lacks are added.
        /// </summary>
        public static void UpdateTable(string defaultDbPath, OleDbConnection conn, string tableName, string keyName)
        {
            var defaultRows = GetRows(string.Format("SELECT * FROM [{0}]", tableName), defaultDbPath);
            if (defaultRows.Count == 0)
            {
                return;
            }

            var columns = defaultRows[0].Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();
            var others = columns.Where(x => x != keyName).ToArray();
            var existing = new HashSet<string>(GetRows(string.Format("SELECT [{0}] FROM [{1}]", keyName, tableName), conn)
                                                   .Cast<DataRow>().Select(x => x[0].ToString()));

            foreach (DataRow row in defaultRows)
            {
                string sql;
                IEnumerable<string> parameters;
                if (existing.Contains(row[keyName].ToString()))
                {
                    sql = string.Format("UPDATE [{0}] SET {1} WHERE [{2}] = ?", tableName,
                                        string.Join(", ", others.Select(x => "[" + x + "] = ?")), keyName);
                    parameters = others.Concat(new[] {keyName});
                }
                else
                {
                    sql = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", tableName,
                                        string.Join(", ", columns.Select(x => "[" + x + "]")),
                                        string.Join(", ", columns.Select(x => "?")));
                    parameters = columns;
                }

                using (var cmd = new OleDbCommand(sql, conn))
                {
                    foreach (var column in parameters)
                    {
                        cmd.Parameters.AddWithValue("@" + column, row[column]);
                    }
                    Execute(cmd);
                }
            }
        }

        public static void UpdateTable(string defaultDbPath, string dbPath, string tableName, string keyName)
        {
            using (var conn = new OleDbConnection(string.Format(ConnectionStringFormat, dbPath)))
            {
                conn.Open();
                UpdateTable(defaultDbPath, conn, tableName, keyName);
            }
        }

        /// <summary>
        /// Puts every command of the adapter on the connection and lets a command builder supply
        /// the missing insert, update and delete commands, with names quoted in brackets.
        /// </summary>
        public static void PrepareAdapterForSaving(OleDbDataAdapter adapter, OleDbConnection conn)
        {
            foreach (var cmd in new[] {adapter.SelectCommand, adapter.UpdateCommand, adapter.DeleteCommand, adapter.InsertCommand})
            {
                if (cmd != null)
                {
                    cmd.Connection = conn;
                }
            }

            var cmdBldr = new OleDbCommandBuilder(adapter);
            cmdBldr.QuotePrefix = "[";
            cmdBldr.QuoteSuffix = "]";
        }

        private static void AppendColumn(OleDbConnection conn, string tableName, string columnName, string type)
        {
            if (Schema(conn, "Columns", new[] {null, null, tableName, columnName}).Rows.Count == 0)
            {
                DoCommand(string.Format("ALTER TABLE [{0}] ADD COLUMN [{1}] {2}", tableName, columnName, type), conn);
            }
        }

        /// <summary>
        /// Opens a closed connection for the call and closes it again afterwards.
        /// </summary>
        private static int Execute(OleDbCommand cmd)
        {
            var wasClosed = cmd.Connection.State == ConnectionState.Closed;
            if (wasClosed)
            {
                cmd.Connection.Open();
            }
            try
            {
                return cmd.ExecuteNonQuery();
            }
            finally
            {
                if (wasClosed)
                {
                    cmd.Connection.Close();
                }
            }
        }

        private static DataTable Schema(OleDbConnection conn, string collection, string[] restrictions)
        {
            var wasClosed = conn.State == ConnectionState.Closed;
            if (wasClosed)
            {
                conn.Open();
            }
            try
            {
                return conn.GetSchema(collection, restrictions);
            }
            finally
            {
                if (wasClosed)
                {
                    conn.Close();
                }
            }
        }
    }
}
