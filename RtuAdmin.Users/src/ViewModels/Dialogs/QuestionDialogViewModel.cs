using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.ViewModels.Dialogs
{
    /// <summary>
    /// Asks a question with the given accept and cancel texts; true when accepted.
    /// </summary>
    public class QuestionDialogViewModel : DialogViewModelBase
    {
        public QuestionDialogViewModel(string title, string heading, string[] body, string acceptText, string cancelText,
                                       IOwningWindow owner, INavigationController navigation, HelpTopics helpTopic)
            : base(title, heading, body, acceptText, cancelText, owner, navigation, helpTopic)
        {
        }

        public bool ShowDialog()
        {
            return Run();
        }
    }
}
