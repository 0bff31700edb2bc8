namespace RtuAdmin.App.Framework.Security.Policy
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using Utilities;
    using global::Zalnemex.Utilities.Logging;

    /// <summary>
    /// One &lt;policy&gt; element: its id, schema, creation time, the next role id to hand out,
    /// and its &lt;users&gt; and &lt;roles&gt; sections. Missing sections are added, so a bare
    /// policy element becomes a complete, empty policy.
    /// </summary>
    public class PolicyXml : PolicyXmlElementBase
    {
        public const string CurrentSchemaId = "1";
        private readonly IClock _clock;
        private readonly ILogger _logger;

        public PolicyXml(XElement policyElement, IClock clock, ILogger logger)
            : base(policyElement)
        {
            _clock = clock;
            _logger = logger;

            if (policyElement.Attribute("created") == null)
            {
                SetUtc("created", _clock.UtcNow);
            }
            if (policyElement.Attribute("schema") == null)
            {
                SchemaId = CurrentSchemaId;
            }

            Users = new PolicyUsersXml(GetSection("users"), _clock, _logger);
            Roles = new PolicyRolesXml(GetSection("roles"), _clock, _logger);
        }

        public PolicyId Id
        {
            get { return new PolicyId(GetString("id")); }
            set { SetString("id", (string)value); }
        }

        public string SchemaId
        {
            get { return GetString("schema"); }
            set { SetString("schema", value); }
        }

        public DateTime CreatedUtc
        {
            get { return GetUtc("created"); }
        }

        /// <summary>
        /// Without a stored value the next id follows the highest role id.
        /// </summary>
        public int NextRoleId
        {
            get
            {
                var roleIds = Roles.Items.Select(x => x.Id).ToArray();
                return GetInt("nextRoleId", roleIds.Length == 0 ? 1 : roleIds.Max() + 1);
            }
            set { SetInt("nextRoleId", value); }
        }

        public PolicyUsersXml Users { get; private set; }

        public PolicyRolesXml Roles { get; private set; }

        private XElement GetSection(string name)
        {
            var section = Element.Element(name);
            if (section == null)
            {
                section = new XElement(name);
                Element.Add(section);
            }
            return section;
        }
    }

    /// <summary>
    /// The users of a policy.
    /// </summary>
    public class PolicyUsersXml : MergableItemsListBase<PolicyUserXml>
    {
        public PolicyUsersXml(XElement usersElement, IClock clock, ILogger logger)
            : base(usersElement, x => new PolicyUserXml(x, logger), clock, "user")
        {
        }
    }

    /// <summary>
    /// The roles of a policy.
    /// </summary>
    public class PolicyRolesXml : MergableItemsListBase<PolicyRoleXml>
    {
        public PolicyRolesXml(XElement rolesElement, IClock clock, ILogger logger)
            : base(rolesElement, x => new PolicyRoleXml(x, logger), clock, "role")
        {
        }
    }
}
