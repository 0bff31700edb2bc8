/*
 * Joins access control and authentication in one service that can switch to another
 * IAccessControl, be reset or be updated.
 */
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.App.Framework.Security
{
    public interface IAuthenticationAndAccessService : IAccessControl, IAuthenticationService
    {
        void SetCurrent(IAccessControl accessController);
        void Reset();
        void Update();
    }
}
