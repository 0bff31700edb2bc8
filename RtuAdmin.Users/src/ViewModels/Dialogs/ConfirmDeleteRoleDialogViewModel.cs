using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.ViewModels.Dialogs
{
    /// <summary>
    /// Asks before a role is deleted; true for Delete.
    /// </summary>
    public class ConfirmDeleteRoleDialogViewModel : DialogViewModelBase
    {
        public ConfirmDeleteRoleDialogViewModel(string roleName, IOwningWindow owner, INavigationController navigation)
            : base("Delete role", string.Format("Delete the role '{0}'?", roleName),
                   new[] { "Users in this role lose the permissions it gives." }, "Delete", "Cancel", owner, navigation, null)
        {
        }

        public bool ShowDialog()
        {
            return Run();
        }
    }
}
