using System.Windows;
using System.Windows.Controls;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels.Dialogs;

namespace RtuAdmin.Users.ViewModels
{
    /// <summary>
    /// Asks for a user name and password of the given policy. Show is true only once a user
    /// whose password is valid and who holds the required permission has been entered; Cancel
    /// gives false.
    /// </summary>
    public class AuthenticateViewModel : DialogViewModelBase
    {
        private readonly IAccessControl _accessControl;
        private readonly PermissionID _permission;

        public AuthenticateViewModel(IAccessControl accessControl, IOwningWindow owner, INavigationController navigation, PermissionID permission)
            : base("Log in", "Log in", new[] { "Enter the user name and password of a user allowed to do this." },
                   "OK", "Cancel", owner, navigation, null)
        {
            _accessControl = accessControl;
            _permission = permission;
        }

        public bool Show()
        {
            var userName = new TextBox { MaxWidth = 250 };
            var password = new PasswordBox { MaxWidth = 250 };
            var input = new StackPanel { Margin = new Thickness(0, 8, 0, 0) };
            input.Children.Add(new TextBlock { Text = "User name" });
            input.Children.Add(userName);
            input.Children.Add(new TextBlock { Text = "Password" });
            input.Children.Add(password);
            return Run(input, () => Check(userName.Text, password.Password));
        }

        /// <summary>
        /// Null when the user may go ahead, else the message to show.
        /// </summary>
        private string Check(string userName, string password)
        {
            var user = _accessControl.IsValid(userName, password);
            if (user == null)
            {
                return "The user name or password is incorrect.";
            }
            if (!user.HasPermission(_permission))
            {
                return string.Format("User '{0}' does not have permission to do this.", user.UserName);
            }
            return null;
        }
    }
}
