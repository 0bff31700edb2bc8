/*
 * Opens help through the navigation controller for a topic passed as the command parameter.
 */
using System;
using System.Windows.Input;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Commands
{
    public class ShowHelpCommand : ICommand
    {
        readonly IApplicationNavigationController _navigationController;

        public ShowHelpCommand(IApplicationNavigationController navigationController)
        {
            _navigationController = navigationController;
        }

        /// <summary>
        /// A HelpTopics value shows that topic; null or a parameter of any other type falls back to
        /// HelpTopics.None.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter == null)
            {
                _navigationController.ShowHelp(HelpTopics.None);
                return;
            }

            if (parameter is HelpTopics)
            {
                _navigationController.ShowHelp((HelpTopics) parameter);
                return;
            }

            _navigationController.ShowHelp(HelpTopics.None);
        }

        /// <summary>
        /// Always enabled, so nothing needs to raise CanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
