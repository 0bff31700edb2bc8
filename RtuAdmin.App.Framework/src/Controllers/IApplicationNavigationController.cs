/*
 * Exposes commands that show help and the backups pane, and a method that shows help for one
 * topic.
 */
using System.Windows.Input;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Controllers
{
    public interface IApplicationNavigationController
    {
        ICommand ShowHelpCommand { get; }
        ICommand ShowBackupsPaneCommand { get; }
        void ShowHelp(HelpTopics topic);
    }
}
