using System;
using System.Linq;
using System.Security.Cryptography;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using Zalnemex.Security;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Security
{
    /// <summary>
    /// Access control by a project's security policy. In an unsecured project the administrator is
    /// the current user and every operation is allowed; in a secured one the logged-in user's roles
    /// decide (before a login, a user with no permissions).
    /// </summary>
    public class PolicyAuthenticationAndAccessController : IAccessControl, IAuthenticationService, IPolicyProvider
    {
        private const string RandomPasswordCharacters = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const int RandomPasswordLength = 8;
        private readonly IUserPasswordKeyAlgorithm _keyAlgorithm;
        private readonly ILogger _logger;
        private readonly IOwningWindow _parent;
        private readonly Func<IUserModel, IAccessControl, string, bool> _promptUserToAuthenticate;

        public PolicyAuthenticationAndAccessController(ISecurityPolicyModel policy, IUserPasswordKeyAlgorithm keyAlgorithm,
                                                       IStateBroadcaster<IAccessControl> broadcaster, ILogger logger,
                                                       Func<IUserModel, IAccessControl, string, bool> promptUserToAuthenticate,
                                                       IOwningWindow parent)
        {
            Policy = policy;
            _keyAlgorithm = keyAlgorithm;
            Broadcaster = broadcaster;
            _logger = logger.GetChild("Access");
            _promptUserToAuthenticate = promptUserToAuthenticate;
            _parent = parent;

            // Until a login, a secured project's current user has no name and no permissions.
            CurrentUser = ProjectIsSecured ? new NoSignedInUserModel() : GetAdministrator();
        }

        public IStateBroadcaster<IAccessControl> Broadcaster { get; private set; }

        public ISecurityPolicyModel Policy { get; private set; }

        public bool ProjectIsSecured
        {
            get { return !Policy.PolicyId.IsUnsecuredProject; }
        }

        public IUserModel CurrentUser { get; private set; }

        public System.Xml.Linq.XDocument GetPolicyDocument()
        {
            return ((IPolicyProvider)Policy).GetPolicyDocument();
        }

        public PolicyId PolicyId
        {
            get { return Policy.PolicyId; }
        }

        /// <summary>
        /// Returns the active user with the name and password, or null.
        /// </summary>
        public IUserModel IsValid(string userName, string password)
        {
            var user = FindUser(userName);
            return user != null && IsValid(user, password) ? user : null;
        }

        /// <summary>
        /// A user without a password is valid with an empty one.
        /// </summary>
        public bool IsValid(IUserModel user, string password)
        {
            if (user == null || user.Deleted || !user.Active)
            {
                return false;
            }
            if (_keyAlgorithm.IsNull(user.PasswordHash))
            {
                return string.IsNullOrEmpty(password);
            }
            return !string.IsNullOrEmpty(password) && _keyAlgorithm.IsAMatch(password, user.PasswordHash);
        }

        public bool Login(string userName, string password)
        {
            var user = FindUser(userName);
            if (user == null)
            {
                _logger.Info("Login refused: no user '{0}'.", userName);
                return false;
            }
            return Login(user, password);
        }

        /// <summary>
        /// A user who must change the password is asked for a new one before the login completes.
        /// </summary>
        public bool Login(IUserModel user, string password)
        {
            if (!IsValid(user, password))
            {
                _logger.Info("Login refused for user '{0}'.", user == null ? string.Empty : user.UserName);
                return false;
            }

            if (user.ChangePassword && !_promptUserToAuthenticate(user, this, "Change Password"))
            {
                return false;
            }

            _logger.Info("User '{0}' logged in.", user.UserName);
            CurrentUser = user;
            Broadcaster.OnChange(this);
            return true;
        }

        public void SetCurrentUser(string userName)
        {
            var user = FindUser(userName);
            if (user == null)
            {
                return;
            }
            CurrentUser = user;
            Broadcaster.OnChange(this);
        }

        public IUserModel AddUser(string userName, string password)
        {
            var user = Policy.Users.InsertNew();
            user.UserName = userName;
            user.PasswordHash = _keyAlgorithm.GetKey(password);
            return user;
        }

        public void ChangePassword(IUserModel user, string password)
        {
            user.PasswordHash = _keyAlgorithm.GetKey(password);
            user.ChangePassword = false;
        }

        public string GetRandomPassword()
        {
            var bytes = new byte[RandomPasswordLength];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(bytes);
            }
            return new string(bytes.Select(x => RandomPasswordCharacters[x % RandomPasswordCharacters.Length]).ToArray());
        }

        /// <summary>
        /// Takes the project back to the unsecured policy, with the administrator as current user.
        /// </summary>
        public void Descure()
        {
            Policy.Reset();
            CurrentUser = GetAdministrator();
            Broadcaster.OnChange(this);
        }

        public void MakeSecure()
        {
            Policy.MakeSecure();
            Broadcaster.OnChange(this);
        }

        public bool NotifyIfUserMayPerformOperation(params PermissionID[] soughtPermissions)
        {
            if (soughtPermissions.All(HasPermission))
            {
                return true;
            }
            new OnUserPermissionDeniedAction(_parent).OnPermissionDenied();
            return false;
        }

        public bool HasPermission(PermissionID permissionId)
        {
            if (!ProjectIsSecured)
            {
                return true;
            }
            return CurrentUser != null && CurrentUser.HasPermission(permissionId);
        }

        public bool HasPermissionToSaveProject()
        {
            return HasPermission(PermissionID.SaveProject);
        }

        private IUserModel FindUser(string userName)
        {
            return Policy.Users.GetAll().FirstOrDefault(x => !x.Deleted && x.UserName == userName);
        }

        private IUserModel GetAdministrator()
        {
            return FindUser(DefaultPolicyFileWriter.AdministratorUserName);
        }
    }
}
