/*
 * Extends authentication with role-based operations on the current security policy. These cover
 * adding users, changing and generating passwords, switching security with Descure and MakeSecure,
 * and checking permissions.
 */
using System.Data.OleDb;
using RtuAdmin.App.Framework.DataLayer.XmlDb;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Security.Policy.Store;

namespace RtuAdmin.App.Framework.Security.RBAC
{
    /// <summary>
    /// Performs role based operation validation.
    /// </summary>
    public interface IAccessControl : IAuthenticationService
    {
        /// <summary>
        /// The broadcaster is typed on this interface itself, so subscribers receive the access
        /// control as its state.
        /// </summary>
        IStateBroadcaster<IAccessControl> Broadcaster { get; }
        ISecurityPolicyModel Policy { get; }
        
        IUserModel AddUser(string userName, string password);
        void ChangePassword(IUserModel user, string password);
        string GetRandomPassword();
        void Descure();
        void MakeSecure();
        /// <summary>
        /// Takes several permissions through params and returns a bool, whereas HasPermission
        /// checks a single one.
        /// </summary>
        bool NotifyIfUserMayPerformOperation(params PermissionID[] soughtPermissions);
        bool HasPermission(PermissionID permissionId);
        /// <summary>
        /// Saving a project has its own check rather than one taking a PermissionID.
        /// </summary>
        bool HasPermissionToSaveProject();
    }
}
