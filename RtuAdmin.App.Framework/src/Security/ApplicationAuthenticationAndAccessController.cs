/*
 * Answers access, authentication and policy queries for a project that runs without security.
 * Every caller is treated as one CanDoAnythingUserModel created in the constructor,
 * ProjectIsSecured is false and the policy model is a NullSecurityPolicyModel. Account and
 * password operations throw NotSupportedException instead of acting. GetPolicyDocument is the one
 * member that builds real data: a fresh policy XML document tagged with the unsecured-project
 * policy id.
 */
using System;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Framework.ModelLayer.Models;
using System.Xml.Linq;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Factories;

namespace RtuAdmin.App.Framework.Security
{
    public class ApplicationAuthenticationAndAccessController : IAccessControl, IAuthenticationService, IPolicyProvider
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;

        public ApplicationAuthenticationAndAccessController(IClock clock, ILogger logger)
        {
            _clock = clock;
            _logger = logger;
            // The user is fixed at construction and has a private setter, so HasPermission gives
            // the same answers for the lifetime of this controller.
            CurrentUser = new CanDoAnythingUserModel();
            Broadcaster = new StateBroadcaster<IAccessControl>(new ChangeBroadcaster<IAccessControl>());
        }

        public bool ProjectIsSecured
        {
            get { return false; }
        }

        public IStateBroadcaster<IAccessControl> Broadcaster { get; private set; }

        public ISecurityPolicyModel Policy
        {
            // A new NullSecurityPolicyModel is created on each read, so two reads never return the
            // same instance.
            get { return new NullSecurityPolicyModel(); }
        }

        public IUserModel CurrentUser { get; private set; }

        public PolicyId PolicyId
        {
            get { return PolicyId.DefaultUserId; }
        }

        public IUserModel AddUser(string userName, string password)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null for every user name and password pair, meaning no credentials are accepted
        /// here.
        /// </summary>
        public IUserModel IsValid(string userName, string password)
        {
            return null;
        }

        public bool IsValid(IUserModel user, string password)
        {
            throw new NotSupportedException();
        }

        public void ChangePassword(IUserModel user, string password)
        {
            throw new NotSupportedException();
        }

        public bool Login(string userName, string password)
        {
            throw new NotSupportedException();
        }

        public bool Login(IUserModel user, string password)
        {
            throw new NotSupportedException();
        }

        public string GetRandomPassword()
        {
            throw new NotSupportedException();
        }

        public void Descure()
        {
        }

        public void MakeSecure()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Grants every permission request without checking the current user and without notifying
        /// anyone.
        /// </summary>
        public bool NotifyIfUserMayPerformOperation(params PermissionID[] soughtPermissions)
        {
            return true;
        }

        public bool HasPermission(PermissionID permissionId)
        {
            return CurrentUser.HasPermission(permissionId);
        }

        /// <summary>
        /// Returns false regardless of the current user's permissions.
        /// </summary>
        public bool HasPermissionToSaveProject()
        {
            return false;
        }

        /// <summary>
        /// The factory gets null, and SetPolicyId is called on the PoliciesXml wrapper before the
        /// document that wrapper was given is returned. The id written is UnsecuredProjectId, not
        /// the DefaultUserId that the PolicyId property reports.
        /// </summary>
        public XDocument GetPolicyDocument()
        {
            var policyDocument = new PolicyXDocumentFactory().Create(null);
            var policies = new PoliciesXml(policyDocument, _clock, _logger);
            policies.SetPolicyId((string)PolicyId.UnsecuredProjectId);
            return policyDocument;
        }

        public bool IsValid(string userName, string password, PermissionID requiredPermission)
        {
            throw new NotSupportedException();
        }
    }
}
