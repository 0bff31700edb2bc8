/*
 * Shows informational permission-denied message boxes owned by the supplied window; each box is
 * shown inside the window's Dispatcher.Invoke and offers OK as its only button.
 */
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    public class OnUserPermissionDeniedAction
    {
        private readonly IOwningWindow _parentView;

        public OnUserPermissionDeniedAction(IOwningWindow parentView)
        {
            _parentView = parentView;
        }

        public void OnPermissionDenied()
        {
            _parentView.Dispatcher.Invoke(new System.Action(() => MessageBox.Show(_parentView, "You do not have the required permission to perform this operation.",
                "Permissions", MessageBoxButtons.OK, MessageBoxIcon.Information)));
        }

        /// <summary>
        /// Separate message for project saves: it tells the user that changes to their own user
        /// details can still be saved.
        /// </summary>
        public void OnProjectSavePermissionDenied()
        {
            _parentView.Dispatcher.Invoke(new System.Action(() => MessageBox.Show(_parentView, "You do not have permission to save changes to a project's configuration. However, you may save changes to your user details.",
                "Permissions", MessageBoxButtons.OK, MessageBoxIcon.Information)));
        }
    }
}
