using System;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.App.Framework.Security
{
    /// <summary>
    /// Access control where no project is open: nothing is secured and every operation is allowed,
    /// but there is no project to save, and account operations are not supported.
    /// </summary>
    public class NullProjectAuthenticationService : IAccessControl, IAuthenticationService
    {
        public NullProjectAuthenticationService()
        {
            CurrentUser = new CanDoAnythingUserModel();
            Policy = new NullSecurityPolicyModel();
            Broadcaster = new StateBroadcaster<IAccessControl>(new ChangeBroadcaster<IAccessControl>());
        }

        public IStateBroadcaster<IAccessControl> Broadcaster { get; private set; }

        public ISecurityPolicyModel Policy { get; private set; }

        public bool ProjectIsSecured
        {
            get { return false; }
        }

        public IUserModel CurrentUser { get; private set; }

        public PolicyId PolicyId
        {
            get { return PolicyId.UnsecuredProjectId; }
        }

        public IUserModel IsValid(string userName, string password)
        {
            return null;
        }

        public bool IsValid(IUserModel user, string password)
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

        public IUserModel AddUser(string userName, string password)
        {
            throw new NotSupportedException();
        }

        public void ChangePassword(IUserModel user, string password)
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

        public bool NotifyIfUserMayPerformOperation(params PermissionID[] soughtPermissions)
        {
            return true;
        }

        public bool HasPermission(PermissionID permissionId)
        {
            return CurrentUser.HasPermission(permissionId);
        }

        public bool HasPermissionToSaveProject()
        {
            return false;
        }
    }
}
