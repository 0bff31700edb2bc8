using System.Windows;
using System.Windows.Controls;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels.Dialogs;

namespace RtuAdmin.Users.ViewModels
{
    /// <summary>
    /// Shows a new user's generated password, once, in a read-only box it can be copied from.
    /// </summary>
    public class UserAddedViewModel : DialogViewModelBase
    {
        private readonly string _password;

        public UserAddedViewModel(string password, IOwningWindow owner, INavigationController navigation, IUserModel user)
            : base("User added", string.Format("User '{0}' added", user.UserName),
                   new[] { "Give the user this password. It is shown only once." }, "OK", null, owner, navigation, null)
        {
            _password = password;
        }

        public bool Show()
        {
            return Run(new TextBox { Text = _password, IsReadOnly = true, MaxWidth = 250, Margin = new Thickness(0, 8, 0, 0) });
        }
    }
}
