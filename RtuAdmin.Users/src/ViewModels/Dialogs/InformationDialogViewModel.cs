using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.ViewModels.Dialogs
{
    /// <summary>
    /// Tells the user that something is done; closed with OK.
    /// </summary>
    public class InformationDialogViewModel : DialogViewModelBase
    {
        public InformationDialogViewModel(string title, string heading, string[] body, IOwningWindow owner,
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
