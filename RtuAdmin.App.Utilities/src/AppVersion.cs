using System;
using System.Text.RegularExpressions;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Wraps System.Version, but swaps two names. AppVersion.Revision is the third number and
    /// AppVersion.Build the fourth, which is the reverse of System.Version.
    /// </summary>
    public class AppVersion
    {
        private readonly Version _inner;

        public AppVersion(string versionText)
        {
            var regex = new Regex(@"^(?<maj>\d+)\.(?<min>\d+)\.(?<rev>\d+)((\.|(.?build.?))(?<build>\d+))?$", RegexOptions.IgnoreCase);
            Match match = regex.Match(versionText);
            _inner = new Version(GetMember(match, "maj"), GetMember(match, "min"), GetMember(match, "rev"), GetMember(match, "build"));
        }

        public AppVersion(int major, int minor, int revision)
            : this(major, minor, revision, 0)
        {
        }

        public AppVersion(int major, int minor, int revision, int build)
        {
            _inner = new Version(major, minor, revision, build);
        }

        public int Build
        {
            // The fourth field is stored in System.Version.Revision.
            get { return _inner.Revision; }
        }

        public int Major
        {
            get { return _inner.Major; }
        }

        public int Minor
        {
            get { return _inner.Minor; }
        }

        public int Revision
        {
            get { return _inner.Build; }
        }

        public override bool Equals(object obj)
        {
            if (obj is AppVersion)
            {
                return Equals((AppVersion)obj);
            }

            // Falls back to reference equality for non-AppVersion objects.
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes all four fields while Equals ignores the fourth. Two equal versions with
        /// different build numbers can therefore hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return _inner != null ? _inner.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return _inner.ToString();
        }

        public string ToString(int fieldCount)
        {
            return _inner.ToString(fieldCount);
        }

        protected bool Equals(AppVersion other)
        {
            return other.Major == Major && other.Minor == Minor && other.Revision == Revision;
        }

        static int GetMember(Match match, string name)
        {
            var member = match.Groups[name].Value;

            if (!string.IsNullOrEmpty(member))
            {
                // Can overflow for digit runs larger than int.MaxValue.
                return int.Parse(member);
            }

            return 0;
        }

        public static bool operator >(AppVersion lhs, AppVersion rhs)
        {
            return lhs._inner > rhs._inner;
        }

        public static bool operator >=(AppVersion lhs, AppVersion rhs)
        {
            return lhs._inner >= rhs._inner;
        }

        public static bool operator <(AppVersion lhs, AppVersion rhs)
        {
            return lhs._inner < rhs._inner;
        }

        public static bool operator <=(AppVersion lhs, AppVersion rhs)
        {
            return lhs._inner <= rhs._inner;
        }

    }
}
