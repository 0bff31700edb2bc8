using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.ViewModels.Dialogs
{
    /// <summary>
    /// Asks a yes or no question; true for Yes.
    /// </summary>
    public class YesNoQuestionDialogViewModel : QuestionDialogViewModel
    {
        public YesNoQuestionDialogViewModel(string title, string heading, string[] body, IOwningWindow owner,
                                            INavigationController navigation, HelpTopics helpTopic)
            : base(title, heading, body, "Yes", "No", owner, navigation, helpTopic)
        {
        }
    }
}
