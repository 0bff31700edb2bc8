namespace RtuAdmin.App.Framework.Security.Policy
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Utilities;
    using global::Zalnemex.Utilities.Logging;

    /// <summary>
    /// One role of a policy: a &lt;role&gt; element keyed by its id, holding the ids of its
    /// privileges and the names of its users.
    /// </summary>
    public class PolicyRoleXml : PolicyXmlElementBase, IMergableXml<PolicyRoleXml>, IEquatable<PolicyRoleXml>
    {
        private const string PrivilegeElementName = "privilege";
        private const string MemberElementName = "member";
        private readonly ILogger _logger;

        public PolicyRoleXml(XElement element, ILogger logger)
            : base(element)
        {
            _logger = logger;
        }

        public int Id
        {
            get { return GetInt("id", 0); }
            set { SetInt("id", value); }
        }

        public string Name
        {
            get { return GetString("name"); }
            set { SetString("name", value); }
        }

        public string Description
        {
            get { return GetString("description"); }
            set { SetString("description", value); }
        }

        public bool Permanent
        {
            get { return GetBool("permanent", false); }
            set { SetBool("permanent", value); }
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

        public int[] Privileges
        {
            get
            {
                return Element.Elements(PrivilegeElementName)
                    .Select(x => int.Parse(x.Attribute("id").Value, CultureInfo.InvariantCulture))
                    .ToArray();
            }
            set
            {
                Element.Elements(PrivilegeElementName).Remove();
                Element.Add(value.Select(x => new XElement(PrivilegeElementName,
                    new XAttribute("id", x.ToString(CultureInfo.InvariantCulture)))));
            }
        }

        public string[] Users
        {
            get { return Element.Elements(MemberElementName).Select(x => x.Attribute("name").Value).ToArray(); }
            set
            {
                Element.Elements(MemberElementName).Remove();
                Element.Add(value.Select(x => new XElement(MemberElementName, new XAttribute("name", x))));
            }
        }

        /// <summary>
        /// The id is left unset: a role gets its id when it is added to the policy.
        /// </summary>
        public void SetToDefaults(IClock clock)
        {
            Name = string.Empty;
            Description = string.Empty;
            Permanent = false;
            Deleted = false;
            Privileges = new int[0];
            Users = new string[0];
            LastEditedUtc = clock.UtcNow;
        }

        /// <summary>
        /// The newer of the two roles wins.
        /// </summary>
        public bool Merge(PolicyRoleXml roleToMerge)
        {
            if (roleToMerge.LastEditedUtc <= LastEditedUtc)
            {
                return false;
            }

            _logger.Debug("Merging newer role {0} '{1}'.", Id, Name);
            CopyFrom(roleToMerge);
            return true;
        }

        public bool Equals(PolicyRoleXml other)
        {
            return other != null && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PolicyRoleXml);
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}
