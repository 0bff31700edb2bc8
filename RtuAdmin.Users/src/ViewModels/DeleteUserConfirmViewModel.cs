using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels.Dialogs;

namespace RtuAdmin.Users.ViewModels
{
    /// <summary>
    /// Asks before a user is deleted; true for Delete.
    /// </summary>
    public class DeleteUserConfirmViewModel : DialogViewModelBase
    {
        public DeleteUserConfirmViewModel(IUserModel user, IOwningWindow owner, INavigationController navigation)
            : base("Delete user", string.Format("Delete the user '{0}'?", user.UserName),
                   new[] { "The user will no longer be able to log in to this project." }, "Delete", "Cancel", owner, navigation, null)
        {
        }

        public bool ShowDialog()
        {
            return Run();
        }
    }
}
