using System;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    /// <summary>
    /// Identity of an entity that stays the same across restore points and serialised images,
    /// so tokens compare by value.
    /// </summary>
    [Serializable]
    public sealed class EntityToken : IEquatable<EntityToken>
    {
        public static readonly EntityToken Null = new EntityToken(Guid.Empty);

        private readonly Guid _id;

        public EntityToken()
            : this(Guid.NewGuid())
        {
        }

        private EntityToken(Guid id)
        {
            _id = id;
        }

        public bool Equals(EntityToken other)
        {
            return !ReferenceEquals(other, null) && _id == other._id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntityToken);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public override string ToString()
        {
            return _id.ToString();
        }

        public static bool operator ==(EntityToken left, EntityToken right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(EntityToken left, EntityToken right)
        {
            return !(left == right);
        }
    }
}
