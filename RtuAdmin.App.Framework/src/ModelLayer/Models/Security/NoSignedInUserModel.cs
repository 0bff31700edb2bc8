using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    /// <summary>
    /// The current user of a secured project until someone logs in: an empty name, no roles and no
    /// permissions.
    /// </summary>
    public class NoSignedInUserModel : CanDoAnythingUserModel, IUserModel
    {
        bool IUserModel.IsInRole(string roleName)
        {
            return false;
        }

        bool IUserModel.HasPermission(params PermissionID[] permissionId)
        {
            return false;
        }
    }
}
