/*
 * Holds a policy id as a string but compares, hashes and formats it as a GUID, so differences in
 * letter case or formatting do not matter. Two well-known ids are exposed as static instances,
 * each with a property that tests for it. Implicit conversions let the type be used wherever a
 * string is expected.
 */
using System;

namespace RtuAdmin.App.Framework.Security.Policy
{
    public class PolicyId : IEquatable<PolicyId>, IEquatable<string>
    {
        const string DefaultProjectPolicyId = "0dc3bdc2-c5d3-4B93-9832-40dc841be83b";
        const string DefaultUserPolicyId = "2B86A008-554C-4735-B9BF-CF545C9F36C7";
        readonly string _id;

        public PolicyId(string id)
        {
            _id = id;
        }

        public static implicit operator string(PolicyId id)
        {
            // A null PolicyId converts to an empty string rather than null.
            return id == null ? string.Empty : id._id;
        }

        public static implicit operator PolicyId(string id)
        {
            return new PolicyId(id);
        }

        public bool IsUnsecuredProject
        {
            // new Guid throws on a null or malformed id, so this check and IsDefaultUser require a
            // valid GUID string.
            get { return new Guid(DefaultProjectPolicyId).Equals(new Guid(_id)); }
        }

        public bool IsDefaultUser
        {
            get { return new Guid(DefaultUserPolicyId).Equals(new Guid(_id)); }
        }

        public static PolicyId UnsecuredProjectId
        {
            get { return new PolicyId(DefaultProjectPolicyId); }
        }

        public static PolicyId DefaultUserId
        {
            get { return new PolicyId(DefaultUserPolicyId); }
        }

        public bool Equals(PolicyId other)
        {
            // Both sides are parsed, so an upper-case and a lower-case spelling of the same GUID
            // compare equal.
            return other != null && new Guid(_id).Equals(new Guid((string) other));
        }

        public bool Equals(string other)
        {
            return new Guid(_id).Equals(new Guid(other));
        }

        public override bool Equals(object obj)
        {
            // Any other object, including a plain string, falls back to reference equality;
            // comparing with a string needs Equals(string).
            return obj is PolicyId ? Equals((PolicyId)obj) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            Guid guid;
            // A null id hashes to 0 and a malformed one to its string hash, so no input makes this
            // throw.
            return _id == null ? 0 : Guid.TryParse(_id, out guid) ? guid.GetHashCode() : _id.GetHashCode();
        }

        public override string ToString()
        {
            // Normalises output to lower-case hyphenated form, e.g. DefaultUserPolicyId prints as
            // 2b86a008-554c-4735-b9bf-cf545c9f36c7.
            return new Guid(_id).ToString();
        }
    }
}
