// Stand-in for the Jet OLE DB engine (Microsoft.Jet.OLEDB.4.0), compiled into RtuAdmin only off
// Windows: command parameters, bound by position to the ? markers of the command's SQL.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
    /// <summary>
    /// The OLE DB types the code names (their DBTYPE values).
    /// </summary>
    public enum OleDbType
    {
        Integer = 3,
        Boolean = 11,
        VarChar = 200
    }

    public sealed class OleDbParameter : DbParameter, ICloneable
    {
        private string _parameterName = string.Empty;
        private string _sourceColumn = string.Empty;
        private OleDbType? _oleDbType;

        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }

        public OleDbParameter(string name, OleDbType dataType, int size)
            : this(name, dataType)
        {
            Size = size;
        }

        public OleDbParameter(string name, OleDbType dataType, int size, string srcColumn)
            : this(name, dataType, size)
        {
            SourceColumn = srcColumn;
        }

        public override DbType DbType
        {
            get
            {
                switch (OleDbType)
                {
                    case OleDbType.Integer:
                        return DbType.Int32;
                    case OleDbType.Boolean:
                        return DbType.Boolean;
                    default:
                        return DbType.AnsiString;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Int32:
                        _oleDbType = OleDbType.Integer;
                        break;
                    case DbType.Boolean:
                        _oleDbType = OleDbType.Boolean;
                        break;
                    default:
                        _oleDbType = OleDbType.VarChar;
                        break;
                }
            }
        }

        public OleDbType OleDbType
        {
            get
            {
                if (_oleDbType.HasValue)
                {
                    return _oleDbType.Value;
                }
                if (Value is int)
                {
                    return OleDbType.Integer;
                }
                return Value is bool ? OleDbType.Boolean : OleDbType.VarChar;
            }
            set { _oleDbType = value; }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value ?? string.Empty; }
        }

        public override int Size { get; set; }

        public override string SourceColumn
        {
            get { return _sourceColumn; }
            set { _sourceColumn = value ?? string.Empty; }
        }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            _oleDbType = null;
        }

        object ICloneable.Clone()
        {
            return new OleDbParameter(ParameterName, Value)
            {
                _oleDbType = _oleDbType,
                Direction = Direction,
                IsNullable = IsNullable,
                Size = Size,
                SourceColumn = SourceColumn,
                SourceColumnNullMapping = SourceColumnNullMapping,
                SourceVersion = SourceVersion
            };
        }

        public override string ToString()
        {
            return ParameterName;
        }
    }

    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private readonly List<OleDbParameter> _items = new List<OleDbParameter>();

        public override int Count => _items.Count;

        public override object SyncRoot => ((ICollection) _items).SyncRoot;

        public new OleDbParameter this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public new OleDbParameter this[string parameterName]
        {
            get { return _items[RequiredIndexOf(parameterName)]; }
            set { _items[RequiredIndexOf(parameterName)] = value; }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            _items.Add(value);
            return value;
        }

        public override int Add(object value)
        {
            _items.Add((OleDbParameter) value);
            return _items.Count - 1;
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType)
        {
            return Add(new OleDbParameter(parameterName, oleDbType));
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size)
        {
            return Add(new OleDbParameter(parameterName, oleDbType, size));
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size, string sourceColumn)
        {
            return Add(new OleDbParameter(parameterName, oleDbType, size, sourceColumn));
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            return Add(new OleDbParameter(parameterName, value));
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                Add(value);
            }
        }

        public override void Clear()
        {
            _items.Clear();
        }

        public override bool Contains(object value)
        {
            return _items.Contains(value as OleDbParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection) _items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return _items.IndexOf(value as OleDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            return _items.FindIndex(x => string.Equals(x.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            _items.Insert(index, (OleDbParameter) value);
        }

        public override void Remove(object value)
        {
            _items.Remove(value as OleDbParameter);
        }

        public override void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            _items.RemoveAt(RequiredIndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return _items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return _items[RequiredIndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            _items[index] = (OleDbParameter) value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            _items[RequiredIndexOf(parameterName)] = (OleDbParameter) value;
        }

        private int RequiredIndexOf(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index < 0)
            {
                throw new IndexOutOfRangeException(string.Format("An OleDbParameter with ParameterName '{0}' is not contained by this OleDbParameterCollection.", parameterName));
            }
            return index;
        }
    }
}
