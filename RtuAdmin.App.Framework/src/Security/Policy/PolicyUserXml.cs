namespace RtuAdmin.App.Framework.Security.Policy
{
    using System;
    using System.Xml.Linq;
    using global::Zalnemex.Utilities.Logging;

    /// <summary>
    /// One user of a policy: a &lt;user&gt; element keyed by its name.
    /// </summary>
    public class PolicyUserXml : PolicyXmlElementBase, IMergableXml<PolicyUserXml>, IEquatable<PolicyUserXml>
    {
        private readonly ILogger _logger;

        public PolicyUserXml(XElement element, ILogger logger)
            : base(element)
        {
            _logger = logger;
        }

        public string UserName
        {
            get { return GetString("name"); }
            set { SetString("name", value); }
        }

        public string PasswordHash
        {
            get { return GetString("passwordHash"); }
            set { SetString("passwordHash", value); }
        }

        public string Email
        {
            get { return GetString("email"); }
            set { SetString("email", value); }
        }

        public string Description
        {
            get { return GetString("description"); }
            set { SetString("description", value); }
        }

        public bool Active
        {
            get { return GetBool("active", true); }
            set { SetBool("active", value); }
        }

        public bool ChangePassword
        {
            get { return GetBool("changePassword", false); }
            set { SetBool("changePassword", value); }
        }

        public bool Deleted
        {
            get { return GetBool("deleted", false); }
            set { SetBool("deleted", value); }
        }

        public DateTime LastEditedUtc
        {
            get { return GetUtc("lastEdited"); }
            set { SetUtc("lastEdited", value); }
        }

        public void SetToDefaults()
        {
            UserName = string.Empty;
            PasswordHash = string.Empty;
            Email = string.Empty;
            Description = string.Empty;
            Active = true;
            ChangePassword = false;
            Deleted = false;
            LastEditedUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// The newer of the two users wins.
        /// </summary>
        public bool Merge(PolicyUserXml userToMerge)
        {
            if (userToMerge.LastEditedUtc <= LastEditedUtc)
            {
                return false;
            }

            _logger.Debug("Merging newer user '{0}'.", UserName);
            CopyFrom(userToMerge);
            return true;
        }

        public bool Equals(PolicyUserXml other)
        {
            return other != null && string.Equals(UserName, other.UserName, StringComparison.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PolicyUserXml);
        }

        public override int GetHashCode()
        {
            return UserName.GetHashCode();
        }
    }
}
