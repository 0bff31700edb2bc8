/*
 * Removes security from a secured project, but only after the user confirms a warning and then
 * authenticates. Execute runs its work through the project's dispatcher at user-action priority.
 * The confirmation dialog is shown through the parent view's dispatcher, and its answer is passed
 * back through the _result field. AskForAuthentication then asks for credentials with the
 * AdministerUsers permission, and only a successful check calls Descure.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.Users.ViewModels;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.Users.Views;
using RtuAdmin.Users.ViewModels.Dialogs;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Synchronisation;

namespace RtuAdmin.Users.Commands
{
    public class DesecureProjectCommand : CommandBase, ICommand
    {
        #region Fields
        private readonly IAccessControl _authentication;
        private readonly IProject _project;
        private readonly ContentControl _contentControl;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parentView;

        /// <summary>
        /// Set inside the parent-view dispatcher call and read in Execute after that call returns.
        /// </summary>
        private bool _result;
        #endregion

        #region Constructors
         public DesecureProjectCommand(IAccessControl authentication, IProject project, IOwningWindow parentView, INavigationController navigationController, ContentControl contentControl)
        {
            this._authentication = authentication;
            this._project = project;
            this._parentView = parentView;
            this._navigationController = navigationController;
            this._contentControl = contentControl;
        }
        #endregion

        public void Execute(object parameter)
        {
            // The project work goes through the project dispatcher, while the dialogs are created
            // in nested calls on the parent view's dispatcher because they are UI.
            _project.Dispatcher.Invoke(() => {
                _parentView.Dispatcher.Invoke(() =>
                {
                    var question = new QuestionDialogViewModel("Unsecuring project confirmation",
                        "Are you sure?",
                        new[] { "When you make a secured project unsecured all users and roles will be deleted.", "Warning: If resecured, the project will not work with already secured RTUs." },
                        "Continue", "Cancel", _parentView, _navigationController, HelpTopics.Users_DesecuringTheProject);
                    _result = question.ShowDialog();
                });

                // Only a true answer from the dialog leads to authentication, so cancelling
                // changes nothing.
                if (_result)
                {
                    AskForAuthentication();
                }
            }, 
            CommandQueuePriority.UserAction);
        }

        public bool CanExecute(object parameter)
        {
            // An unsecured project disables the command, even if the base reports it as enabled.
            return this._authentication.ProjectIsSecured && base.IsEnabled(parameter);
        }

        #region EventHandler
        public event EventHandler CanExecuteChanged;
        #endregion

        #region PrivateMethods
        private void AskForAuthentication()
        {
            // Captured by the lambda and read once the dispatcher call returns, in the same way as
            // _result.
            var result = false;
            _parentView.Dispatcher.Invoke(() =>
                {
                    var authenticationViewModel = new AuthenticateViewModel(_authentication, _parentView, _navigationController, PermissionID.AdministerUsers);
                    result = authenticationViewModel.Show();
                });

            if (result)
            {
                // Reached only after both the confirmation and the authentication have succeeded.
                _authentication.Descure();
            }
        }
        #endregion
    }
}
