using System.Windows;
using System.Windows.Controls;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels.Dialogs;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Users.ViewModels
{
    /// <summary>
    /// Changes a user's password: the acting user's current password, then the new password
    /// twice. Show is true once the password has been changed; Cancel gives false.
    /// </summary>
    public class ChangePasswordViewModel : DialogViewModelBase
    {
        private readonly IUserModel _user;
        private readonly IUserModel _actingUser;
        private readonly IAccessControl _accessControl;
        private readonly ILogger _logger;

        public ChangePasswordViewModel(IUserModel user, IUserModel actingUser, IAccessControl accessControl, IOwningWindow owner,
                                       string title, INavigationController navigation, ILogger logger)
            : base(title, string.Format("Change the password of '{0}'", user.UserName),
                   new[] { "Enter your current password, then the new password twice." }, "OK", "Cancel", owner, navigation, null)
        {
            _user = user;
            _actingUser = actingUser;
            _accessControl = accessControl;
            _logger = logger;
        }

        public bool Show()
        {
            var current = new PasswordBox { MaxWidth = 250 };
            var newPassword = new PasswordBox { MaxWidth = 250 };
            var confirm = new PasswordBox { MaxWidth = 250 };
            var input = new StackPanel { Margin = new Thickness(0, 8, 0, 0) };
            input.Children.Add(new TextBlock { Text = "Current password" });
            input.Children.Add(current);
            input.Children.Add(new TextBlock { Text = "New password" });
            input.Children.Add(newPassword);
            input.Children.Add(new TextBlock { Text = "Confirm new password" });
            input.Children.Add(confirm);
            return Run(input, () => Change(current.Password, newPassword.Password, confirm.Password));
        }

        /// <summary>
        /// Null once the password is changed, else the message to show.
        /// </summary>
        private string Change(string current, string newPassword, string confirm)
        {
            if (!_accessControl.IsValid(_actingUser, current))
            {
                return "The current password is incorrect.";
            }
            if (newPassword != confirm)
            {
                return "The new passwords do not match.";
            }
            _accessControl.ChangePassword(_user, newPassword);
            _logger.Info("Password of user '{0}' changed by '{1}'.", _user.UserName, _actingUser.UserName);
            return null;
        }
    }
}
