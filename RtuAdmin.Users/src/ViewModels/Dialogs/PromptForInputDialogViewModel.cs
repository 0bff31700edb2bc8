using System.Windows;
using System.Windows.Controls;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.ViewModels.Dialogs
{
    /// <summary>
    /// Asks for one line of text. Get shows the dialog and returns the text; DialogResult tells
    /// whether it was accepted.
    /// </summary>
    public class PromptForInputDialogViewModel : DialogViewModelBase
    {
        public PromptForInputDialogViewModel(string title, string heading, string[] body, IOwningWindow owner,
                                             INavigationController navigation, HelpTopics helpTopic)
            : base(title, heading, body, "OK", "Cancel", owner, navigation, helpTopic)
        {
        }

        public string Get()
        {
            var input = new TextBox { MaxWidth = 250, Margin = new Thickness(0, 8, 0, 0) };
            input.Loaded += (sender, e) => input.Focus();
            Run(input);
            return input.Text;
        }
    }
}
