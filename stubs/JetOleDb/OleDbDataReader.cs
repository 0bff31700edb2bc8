// Stand-in for the Jet OLE DB engine (Microsoft.Jet.OLEDB.4.0), compiled into RtuAdmin only off
// Windows: reads rows of the SQLite file and hands each value back as the .NET type Jet gives
// the column's Access type (JetSql.FieldType), so filled tables get Jet's column types.
using System.Collections;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;
        private readonly SqliteCommand _command;
        private readonly OleDbConnection _closeConnection;
        private Type[] _fieldTypes;

        internal OleDbDataReader(SqliteDataReader inner, SqliteCommand command, OleDbConnection closeConnection)
        {
            _inner = inner;
            _command = command;
            _closeConnection = closeConnection;
        }

        public override int Depth => 0;

        public override int FieldCount => _inner.FieldCount;

        public override bool HasRows => _inner.HasRows;

        public override bool IsClosed => _inner.IsClosed;

        public override int RecordsAffected => _inner.RecordsAffected;

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override void Close()
        {
            if (!_inner.IsClosed)
            {
                _inner.Close();
                _command.Dispose();
                _closeConnection?.Close();
            }
        }

        public override bool Read()
        {
            return OleDbCommand.Run(_inner.Read);
        }

        public override bool NextResult()
        {
            _fieldTypes = null;
            return OleDbCommand.Run(_inner.NextResult);
        }

        public override string GetName(int ordinal)
        {
            return _inner.GetName(ordinal);
        }

        public override int GetOrdinal(string name)
        {
            return _inner.GetOrdinal(name);
        }

        public override string GetDataTypeName(int ordinal)
        {
            return GetFieldType(ordinal).Name;
        }

        public override Type GetFieldType(int ordinal)
        {
            return FieldTypes()[ordinal];
        }

        public override object GetValue(int ordinal)
        {
            object value = _inner.IsDBNull(ordinal) ? DBNull.Value : OleDbCommand.Run(() => _inner.GetValue(ordinal));
            return JetSql.Convert(value, DeclaredType(ordinal));
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public override bool IsDBNull(int ordinal)
        {
            return GetValue(ordinal) is DBNull;
        }

        public override bool GetBoolean(int ordinal) => (bool) GetValue(ordinal);

        public override byte GetByte(int ordinal) => (byte) GetValue(ordinal);

        public override char GetChar(int ordinal) => GetString(ordinal)[0];

        public override DateTime GetDateTime(int ordinal) => (DateTime) GetValue(ordinal);

        public override decimal GetDecimal(int ordinal) => (decimal) GetValue(ordinal);

        public override double GetDouble(int ordinal) => (double) GetValue(ordinal);

        public override float GetFloat(int ordinal) => (float) GetValue(ordinal);

        public override Guid GetGuid(int ordinal) => (Guid) GetValue(ordinal);

        public override short GetInt16(int ordinal) => (short) GetValue(ordinal);

        public override int GetInt32(int ordinal) => (int) GetValue(ordinal);

        public override long GetInt64(int ordinal) => System.Convert.ToInt64(GetValue(ordinal));

        public override string GetString(int ordinal) => (string) GetValue(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var bytes = (byte[]) GetValue(ordinal);
            if (buffer == null)
            {
                return bytes.Length;
            }
            int count = (int) Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
            Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var chars = GetString(ordinal).ToCharArray();
            if (buffer == null)
            {
                return chars.Length;
            }
            int count = (int) Math.Max(0, Math.Min(length, chars.Length - dataOffset));
            Array.Copy(chars, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        /// <summary>
        /// SQLite's schema of the result (base table, base column, key and AutoNumber flags, which
        /// a command builder writes its commands from), with Jet's column types.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            DataTable schema = OleDbCommand.Run(_inner.GetSchemaTable);
            if (schema != null && schema.Columns.Contains("DataType") && schema.Columns.Contains("ColumnOrdinal"))
            {
                schema.Columns["DataType"].ReadOnly = false;
                foreach (DataRow row in schema.Rows)
                {
                    int ordinal = System.Convert.ToInt32(row["ColumnOrdinal"]);
                    if (ordinal < FieldCount)
                    {
                        row["DataType"] = GetFieldType(ordinal);
                    }
                }
            }
            return schema;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        private Type DeclaredType(int ordinal)
        {
            return JetSql.FieldType(_inner.GetDataTypeName(ordinal));
        }

        private Type[] FieldTypes()
        {
            if (_fieldTypes == null)
            {
                _fieldTypes = new Type[FieldCount];
                for (int i = 0; i < _fieldTypes.Length; i++)
                {
                    Type type = DeclaredType(i) ?? _inner.GetFieldType(i);
                    _fieldTypes[i] = type == typeof(long) ? typeof(int) : type;
                }
            }
            return _fieldTypes;
        }
    }
}
