using System;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Stands for a version not known yet, for example the firmware of an RTU not yet asked. It
    /// converts to version 0.0, and Equals tells whether a version is that one.
    /// </summary>
    public class UnknownVersion : IEquatable<Version>
    {
        private static readonly Version Unknown = new Version(0, 0);

        public static implicit operator Version(UnknownVersion version)
        {
            return Unknown;
        }

        public bool Equals(Version other)
        {
            return Unknown.Equals(other);
        }

        public override bool Equals(object obj)
        {
            return obj is UnknownVersion || Equals(obj as Version);
        }

        public override int GetHashCode()
        {
            return Unknown.GetHashCode();
        }

        public override string ToString()
        {
            return "Unknown";
        }
    }
}
