using System;

namespace RtuAdmin.App.Migration
{
    /// <summary>
    /// Wraps System.Version so schema versions can be compared. The constructors do not check for
    /// null, so an instance can hold a null value.
    /// </summary>
    public class SchemaVersion : IEquatable<SchemaVersion>
    {
        private readonly Version _inner;

        public SchemaVersion(Version inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// Build is always set, so comparisons use three fields.
        /// </summary>
        public SchemaVersion(int majour, int minor, int revision)
        {
            _inner = new Version(majour, minor, revision);
        }

        public int Build { get { return _inner.Build; } }
        public int Major { get { return _inner.Major; } }
        public short MajorRevision { get { return _inner.MajorRevision; } }
        public int Minor { get { return _inner.Minor; } }
        public short MinorRevision { get { return _inner.MinorRevision; } }
        public int Revision { get { return _inner.Revision; } }

        /// <summary>
        /// Throws if the argument is null, because it is dereferenced without a check.
        /// </summary>
        public bool Equals(SchemaVersion obj)
        {
            return _inner.Equals(obj._inner);
        }

        public object Clone()
        {
            return _inner.Clone();
        }

        /// <summary>
        /// Passes the argument to Version.CompareTo. A SchemaVersion argument is compared through
        /// its wrapped Version.
        /// </summary>
        public int CompareTo(object version)
        {
            var other = version as SchemaVersion;
            return _inner.CompareTo(other != null ? other._inner : version);
        }

        public int CompareTo(Version value)
        {
            return _inner.CompareTo(value);
        }

        public bool Equals(Version obj)
        {
            return _inner.Equals(obj);
        }

        /// <summary>
        /// Three fields, for example 1.2.3, or two when the build is not set. The fourth field is
        /// never set by the three-part constructor.
        /// </summary>
        public override string ToString()
        {
            return _inner.Build < 0 ? ToString(2) : ToString(3);
        }

        public string ToString(int fieldCount)
        {
            return _inner.ToString(fieldCount);
        }

        /// <summary>
        /// Operators compare the wrapped versions and throw on a null operand. For example, 1.2.3
        /// is greater than 1.2.0.
        /// </summary>
        public static bool operator >(SchemaVersion lhs, SchemaVersion rhs)
        {
            // ReSharper disable once RedundantTernaryExpression
            return lhs._inner > rhs._inner ? true : false;
        }
        public static bool operator >=(SchemaVersion lhs, SchemaVersion rhs)
        {
            // ReSharper disable once RedundantTernaryExpression
            return lhs._inner >= rhs._inner ? true : false;
        }
        public static bool operator <(SchemaVersion lhs, SchemaVersion rhs)
        {
            // ReSharper disable once RedundantTernaryExpression
            return lhs._inner < rhs._inner ? true : false;
        }
        public static bool operator <=(SchemaVersion lhs, SchemaVersion rhs)
        {
            // ReSharper disable once RedundantTernaryExpression
            return lhs._inner <= rhs._inner ? true : false;
        }
    }
}
