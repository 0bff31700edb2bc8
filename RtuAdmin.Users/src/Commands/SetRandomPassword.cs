/*
 * Resets one user's password to a generated one and then shows it in a UserAddedViewModel window,
 * using the access control service passed in both to generate the password and to apply the
 * change.
 */
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels;

namespace RtuAdmin.Users.Commands
{
    public class SetRandomPassword
    {
        private readonly IAccessControl _authenticationService;
        private readonly INavigationController _navigation;
        private readonly IOwningWindow _parent;
        private readonly IUserModel _user;

        public SetRandomPassword(IUserModel user, IAccessControl authenticationService, IOwningWindow parent, INavigationController navigation)
        {
            _user = user;
            _authenticationService = authenticationService;
            _parent = parent;
            _navigation = navigation;
        }

        public void Execute()
        {
            var password = _authenticationService.GetRandomPassword();
            // The change is applied before the window opens, so the password shown is already in
            // effect; if ChangePassword throws, nothing is shown.
            _authenticationService.ChangePassword(_user, password);
            var viewModel = new UserAddedViewModel(password, _parent, _navigation, _user);
            viewModel.Show();
        }
    }
}
