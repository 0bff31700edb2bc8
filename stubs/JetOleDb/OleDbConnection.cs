// Stand-in for the Jet OLE DB engine (Microsoft.Jet.OLEDB.4.0), compiled into RtuAdmin only off
// Windows (Mono's System.Data.OleDb has no provider): the Access database named by the connection
// string's Data Source is an SQLite file under that name, run through Mono.Data.Sqlite; an Excel 8.0
// workbook is opened through JetExcel.
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : DbConnection, ICloneable
    {
        private string _connectionString;
        private SqliteConnection _sqlite;
        private JetExcel _excel;
        private ConnectionState _state = ConnectionState.Closed;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            _connectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _connectionString ?? string.Empty; }
            set
            {
                if (_state != ConnectionState.Closed)
                {
                    throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                }
                _connectionString = value;
            }
        }

        public override string Database => string.Empty;

        public override string DataSource
        {
            get
            {
                string dataSource;
                return JetSql.ParseConnectionString(ConnectionString).TryGetValue("data source", out dataSource) ? dataSource : string.Empty;
            }
        }

        public string Provider
        {
            get
            {
                string provider;
                return JetSql.ParseConnectionString(ConnectionString).TryGetValue("provider", out provider) ? provider : string.Empty;
            }
        }

        public override string ServerVersion => "04.00.0000";

        public override ConnectionState State => _state;

        /// <summary>
        /// The open SQLite connection that commands run on.
        /// </summary>
        internal SqliteConnection Sqlite
        {
            get
            {
                if (_sqlite == null)
                {
                    throw new InvalidOperationException("The connection's current state is closed.");
                }
                return _sqlite;
            }
        }

        /// <summary>
        /// Nothing is pooled here: a closed connection has already let go of its file.
        /// </summary>
        public static void ReleaseObjectPool()
        {
        }

        public override void Open()
        {
            if (_state != ConnectionState.Closed)
            {
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            }
            var properties = JetSql.ParseConnectionString(ConnectionString);
            string extended;
            bool excel = properties.TryGetValue("extended properties", out extended) && extended.Trim().Length > 0;
            if (excel && !extended.Trim().StartsWith("Excel 8.0", StringComparison.OrdinalIgnoreCase))
            {
                // Text and other ISAM files are not databases this stand-in can open.
                throw new OleDbException("Could not find installable ISAM.");
            }
            string dataSource = DataSource;
            string path = JetSql.ResolvePath(dataSource);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new OleDbException(string.Format("Could not find file '{0}'.", dataSource));
            }

            var sqlite = new SqliteConnection("Data Source=" + (excel ? ":memory:" : path) + ";Version=3");
            try
            {
                sqlite.Open();
                if (excel)
                {
                    _excel = new JetExcel(path, sqlite);
                }
                using (var check = sqlite.CreateCommand())
                {
                    check.CommandText = "SELECT count(*) FROM sqlite_master";
                    check.ExecuteScalar();
                }
            }
            catch (Exception e) when (e is SqliteException || e is OleDbException)
            {
                sqlite.Dispose();
                throw e as OleDbException ?? new OleDbException(string.Format("Unrecognized database format '{0}'.", dataSource), e);
            }
            _sqlite = sqlite;
            _state = ConnectionState.Open;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (_excel != null)
            {
                _excel.Save();
                _excel = null;
            }
            if (_sqlite != null)
            {
                _sqlite.Dispose();
                _sqlite = null;
            }
            if (_state != ConnectionState.Closed)
            {
                _state = ConnectionState.Closed;
                OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
            }
        }

        public override void ChangeDatabase(string value)
        {
            throw new NotSupportedException("A Jet database holds one database only.");
        }

        public new OleDbCommand CreateCommand()
        {
            return new OleDbCommand(null, this);
        }

        public object Clone()
        {
            return new OleDbConnection(_connectionString);
        }

        /// <summary>
        /// The "Tables" and "Columns" collections, restricted by catalog, schema, table name and
        /// table type or column name, as Jet's.
        /// </summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (string.Equals(collectionName, "Tables", StringComparison.OrdinalIgnoreCase))
            {
                return Tables(Restriction(restrictionValues, 2), Restriction(restrictionValues, 3));
            }
            if (string.Equals(collectionName, "Columns", StringComparison.OrdinalIgnoreCase))
            {
                return Columns(Restriction(restrictionValues, 2), Restriction(restrictionValues, 3));
            }
            throw new ArgumentException(string.Format("The requested collection ({0}) is not defined.", collectionName));
        }

        public override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            string[] values = restrictions?.Select(x => x?.ToString()).ToArray();
            if (schema == OleDbSchemaGuid.Columns)
            {
                return GetSchema("Columns", values);
            }
            throw new ArgumentException("The schema rowset is not supported.");
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException("Transactions are not used by the project.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        private static string Restriction(string[] values, int index)
        {
            return values != null && values.Length > index ? values[index] : null;
        }

        private DataTable Tables(string tableName, string tableType)
        {
            var result = new DataTable("Tables");
            result.Columns.Add("TABLE_CATALOG", typeof(string));
            result.Columns.Add("TABLE_SCHEMA", typeof(string));
            result.Columns.Add("TABLE_NAME", typeof(string));
            result.Columns.Add("TABLE_TYPE", typeof(string));
            foreach (var table in SchemaObjects())
            {
                if ((tableName == null || string.Equals(tableName, table.Item1, StringComparison.OrdinalIgnoreCase)) &&
                    (tableType == null || string.Equals(tableType, table.Item2, StringComparison.OrdinalIgnoreCase)))
                {
                    result.Rows.Add(null, null, table.Item1, table.Item2);
                }
            }
            return result;
        }

        private DataTable Columns(string tableName, string columnName)
        {
            var result = new DataTable("Columns");
            result.Columns.Add("TABLE_CATALOG", typeof(string));
            result.Columns.Add("TABLE_SCHEMA", typeof(string));
            result.Columns.Add("TABLE_NAME", typeof(string));
            result.Columns.Add("COLUMN_NAME", typeof(string));
            result.Columns.Add("ORDINAL_POSITION", typeof(long));
            result.Columns.Add("IS_NULLABLE", typeof(bool));
            result.Columns.Add("DATA_TYPE", typeof(string));
            foreach (var table in SchemaObjects())
            {
                if (tableName != null && !string.Equals(tableName, table.Item1, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                using (var cmd = Sqlite.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA table_info([" + table.Item1.Replace("]", "]]") + "])";
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string name = reader.GetString(1);
                            if (columnName == null || string.Equals(columnName, name, StringComparison.OrdinalIgnoreCase))
                            {
                                result.Rows.Add(null, null, table.Item1, name, System.Convert.ToInt64(reader.GetValue(0)) + 1,
                                                System.Convert.ToInt64(reader.GetValue(3)) == 0, reader.GetValue(2).ToString());
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each user table ("TABLE") and view ("VIEW") of the file, without SQLite's own tables.
        /// </summary>
        private Tuple<string, string>[] SchemaObjects()
        {
            using (var cmd = Sqlite.CreateCommand())
            {
                cmd.CommandText = "SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'";
                using (var reader = cmd.ExecuteReader())
                {
                    var result = new System.Collections.Generic.List<Tuple<string, string>>();
                    while (reader.Read())
                    {
                        result.Add(Tuple.Create(reader.GetString(0), reader.GetString(1) == "view" ? "VIEW" : "TABLE"));
                    }
                    return result.ToArray();
                }
            }
        }
    }
}
