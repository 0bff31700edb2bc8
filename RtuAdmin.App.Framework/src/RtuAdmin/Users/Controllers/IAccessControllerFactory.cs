using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.Users.Controllers
{
    /// <summary>
    ///     Creates an RTU project's access control from its security policy
    /// </summary>
    public interface IAccessControllerFactory
    {
        /// <summary>
        /// Builds the access control for one project from its security policy document; the caller
        /// provides that document.
        /// </summary>
        IAccessControl Create(IXDocument policySource);
    }
}
