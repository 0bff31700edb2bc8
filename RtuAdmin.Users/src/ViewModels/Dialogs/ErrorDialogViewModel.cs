using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.ViewModels.Dialogs
{
    /// <summary>
    /// Tells the user of an error; closed with OK.
    /// </summary>
    public class ErrorDialogViewModel : DialogViewModelBase
    {
        public ErrorDialogViewModel(string title, string heading, string[] body, IOwningWindow owner,
                                    INavigationController navigation, HelpTopics helpTopic)
            : base(title, heading, body, "OK", null, owner, navigation, helpTopic)
        {
        }

        public bool ShowDialog()
        {
            return Run();
        }
    }
}
