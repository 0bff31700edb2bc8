/*
 * Schema step to 5.0.0 that replaces the Security table with a policy file. It drops the table and
 * reads the project Password parameter. It then writes a default policy file named data.1.1 in the
 * project folder, keyed by a hash of that password, or by a null hash when the password is empty
 * or whitespace. The Password parameter is deleted only when a password existed.
 */
using System.IO;
using Zalnemex.Security;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Security.Policy;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator050000Security : IDatabaseMigrator
    {
        private readonly string _projectPath;
        private readonly IReport _report;
        private readonly ILogger _logger;

        public Migrator050000Security(string projectPath, IReport report, ILogger logger)
        {
            _projectPath = projectPath;
            _report = report;
            _logger = logger.GetChild("050000");
        }

        public string Description
        {
            get { return "Adding role and permission tables."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            // Delete old security table and information.

            conn.ExecuteSql("DROP TABLE [Security]");
            var password = conn.GetParameter("ProjectParam", "Password", 0);
            var hasPassword = !string.IsNullOrWhiteSpace(password);
               
            // Default Roles and Permissions file for migration

            BuildPolicy(conn, hasPassword, password);
        }

        private void BuildPolicy(MigratingProjectConnection conn, bool hasPassword, string password)
        {
            // If the project has a version 5 policy then do not overwrite it with the default policy
            var policyFilePath = Path.Combine(_projectPath, "data.1.1");
            // If data.1.1 already exists, the step throws RtuAdminSecurityException instead of
            // overwriting the file. The exception leaves Migrate with the Security table already
            // dropped.
            if (File.Exists(policyFilePath))
            {
                throw new RtuAdminSecurityException();
            }

            var keyAlgorithm = new UserPasswordKeyAlgorithm(new PasswordKeyAlgorithm());
            var userPasswordKey = hasPassword ? keyAlgorithm.GetKey(password) : keyAlgorithm.GetNullHash();

            var writer = new DefaultPolicyFileWriter(userPasswordKey);
            writer.Write(policyFilePath);

            if (hasPassword)
            {
                // The password is removed only after the policy file is written, so if writing
                // throws, the parameter stays in place.
                conn.DeleteParameter("ProjectParam", "Password", 0);
            }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(5, 0, 0); }
        }
    }
}
