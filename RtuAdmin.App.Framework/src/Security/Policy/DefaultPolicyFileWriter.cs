namespace RtuAdmin.App.Framework.Security.Policy
{
    using System.IO;
    using System.Xml.Linq;
    using Persistence;
    using Utilities;
    using global::Zalnemex.Utilities.Logging;

    /// <summary>
    /// Writes the policy file of an unsecured project: the permanent Admin user, with the given
    /// password hash, in the permanent Administrator role.
    /// </summary>
    public class DefaultPolicyFileWriter
    {
        public const string AdministratorUserName = "Admin";
        public const string AdministratorRoleName = "Administrator";
        private const string SchemaResourceName = "RtuAdmin.App.Framework.Security.SecurityPolicySchema.xsd";
        private readonly string _adminPasswordHash;

        public DefaultPolicyFileWriter(string adminPasswordHash)
        {
            _adminPasswordHash = adminPasswordHash;
        }

        public void Write(string path)
        {
            var logger = CseLogger.GetRootLogger("DefaultPolicy");
            var clock = new Clock();

            var document = new XDocument(new XElement("policies"));
            var policies = new PoliciesXml(document, clock, logger);
            policies.SetPolicyId((string)PolicyId.UnsecuredProjectId);
            var policy = policies.Policies[0];

            var userElement = new XElement("user");
            policy.Users.Add(CreateAdministrator(userElement, logger));

            var roleElement = new XElement("role");
            var role = new PolicyRoleXml(roleElement, logger);
            role.SetToDefaults(clock);
            role.Id = 1;
            role.Name = AdministratorRoleName;
            role.Permanent = true;
            role.Users = new[] {AdministratorUserName};
            policy.Roles.Add(role);
            policy.NextRoleId = 2;

            new EncryptedXmlFilePersistenceService(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileName(path),
                SchemaResourceName, new AesEncryption(), logger).Write(document);
        }

        private PolicyUserXml CreateAdministrator(XElement element, ILogger logger)
        {
            var user = new PolicyUserXml(element, logger);
            user.SetToDefaults();
            user.UserName = AdministratorUserName;
            user.PasswordHash = _adminPasswordHash;
            return user;
        }
    }
}
