/*
 * Contract for checking credentials and logging in, by user name or by user model. It also exposes
 * the current user, the policy id and whether the project is secured.
 */
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.Policy;

namespace RtuAdmin.App.Framework.Security
{
    public interface IAuthenticationService
    {
        bool ProjectIsSecured { get; }
        IUserModel CurrentUser { get; }
        PolicyId PolicyId { get; }

        /// <summary>
        /// This overload returns the matching user model, unlike the bool overload below it.
        /// </summary>
        IUserModel IsValid(string userName, string password);
        bool IsValid(IUserModel user, string password);
        bool Login(string userName, string password);
        bool Login(IUserModel user, string password);
    }
}
