// Stand-in for the Jet OLE DB engine (Microsoft.Jet.OLEDB.4.0), compiled into RtuAdmin only off
// Windows: a command's Access SQL is turned into SQLite's (JetSql) and run on the connection's
// SQLite file; parameters are taken by position, as Jet takes them.
using System.ComponentModel;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : DbCommand, ICloneable
    {
        private readonly OleDbParameterCollection _parameters = new OleDbParameterCollection();
        private string _commandText;
        private OleDbConnection _connection;
        private UpdateRowSource _updatedRowSource = UpdateRowSource.Both;

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText)
        {
            _commandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            _commandText = cmdText;
            _connection = connection;
        }

        public override string CommandText
        {
            get { return _commandText ?? string.Empty; }
            set { _commandText = value; }
        }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public new OleDbConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }

        [Browsable(false)]
        public override bool DesignTimeVisible { get; set; } = true;

        public new OleDbParameterCollection Parameters => _parameters;

        public new DbTransaction Transaction { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _updatedRowSource; }
            set { _updatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (OleDbConnection) value; }
        }

        protected override DbParameterCollection DbParameterCollection => _parameters;

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = value; }
        }

        public override void Cancel()
        {
        }

        public object Clone()
        {
            var clone = new OleDbCommand(_commandText, _connection)
            {
                CommandTimeout = CommandTimeout,
                CommandType = CommandType,
                UpdatedRowSource = UpdatedRowSource
            };
            foreach (OleDbParameter parameter in _parameters)
            {
                clone.Parameters.Add((OleDbParameter) ((ICloneable) parameter).Clone());
            }
            return clone;
        }

        public new OleDbParameter CreateParameter()
        {
            return new OleDbParameter();
        }

        public override int ExecuteNonQuery()
        {
            string sql = JetSql.Translate(CommandText);
            if (sql == null)
            {
                return 0;
            }
            using (var cmd = Prepare(sql))
            {
                return Run(cmd.ExecuteNonQuery);
            }
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        public new OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            string sql = JetSql.Translate(CommandText) ?? string.Empty;
            var cmd = Prepare(sql);
            var reader = Run(() => cmd.ExecuteReader(behavior & ~CommandBehavior.CloseConnection));
            return new OleDbDataReader(reader, cmd, (behavior & CommandBehavior.CloseConnection) != 0 ? _connection : null);
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// SQLite errors reach the code as the OleDbException Jet would raise; Jet takes a column
        /// name it does not know for a parameter given no value.
        /// </summary>
        internal static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message.Contains("no such column") ? "No value given for one or more required parameters." : e.Message, e);
            }
        }

        private SqliteCommand Prepare(string sql)
        {
            if (_connection == null)
            {
                throw new InvalidOperationException("ExecuteNonQuery: Connection property has not been initialized.");
            }
            if (_connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("ExecuteNonQuery requires an open and available Connection. The connection's current state is closed.");
            }
            var cmd = _connection.Sqlite.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandTimeout = CommandTimeout;
            foreach (OleDbParameter parameter in _parameters)
            {
                if (parameter.Direction != ParameterDirection.Input && parameter.Direction != ParameterDirection.InputOutput)
                {
                    continue;
                }
                // No name: SQLite binds unnamed parameters to the ? markers in order.
                cmd.Parameters.Add(new SqliteParameter {Value = parameter.Value ?? DBNull.Value});
            }
            return cmd;
        }
    }
}
