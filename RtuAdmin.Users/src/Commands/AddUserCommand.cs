/*
 * Adds a new user to the open project after prompting for a user name, then gives the user a
 * random password and moves focus to them. The command checks again whether it can run both when
 * the selected context changes and when the access control broadcaster reports a change. Both
 * paths go through DetectCanExecuteChanged, so CanExecuteChanged fires only when the answer
 * changes. Execute runs the nested PromptAndAddUserAction on the project's dispatcher. That action
 * loops through the prompt, the clash check and the length rule until the user cancels or enters a
 * usable name.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ErrorValidation;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels.Dialogs;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Users.Commands
{
    public class AddUserCommand : CommandBase, ICommand, IChangeListener<SelectedContextChangedEvent>, IChangeListener<IAccessControl>
    {
        private readonly ILogger _logger;
        private readonly INavigationController _navigation;
        private readonly IOwningWindow _parent;
        private readonly IAccessControl _authenticationService;
        private readonly ICurrentContextService _contextService;
        private readonly IProject _project;
        /// <summary>
        /// Last CanExecute value reported. It starts false, so the first re-check that finds the
        /// command runnable raises CanExecuteChanged.
        /// </summary>
        private bool _priorCanExecute;

        public AddUserCommand(
            ICurrentContextService contextService,
            IOwningWindow parent,
            IProject project,
            IAccessControl authenticationService,
            INavigationController navigation,
            ILogger logger)
        {
            _contextService = contextService;
            _project = project;
            _authenticationService = authenticationService;
            _parent = parent;
            _navigation = navigation;
            _logger = logger;
            _contextService.AddListener(this);
            // Registering with the broadcaster as well means changes reported by the access
            // control service also trigger a re-check, not only selection changes.
            _authenticationService.Broadcaster.AddListener(this);
        }

        private bool IsAuthorised
        {
            get
            {
                // An unsecured project never allows adding users. Because of short-circuiting,
                // CurrentUser is read only when the project is secured.
                return _authenticationService.ProjectIsSecured && _authenticationService.CurrentUser.HasPermission(PermissionID.CreateTordevikUser);
            }
        }

        #region IChangeListener<IAccessControl> Members

        public void OnChange(IAccessControl state)
        {
            DetectCanExecuteChanged();
        }

        #endregion

        #region IChangeListener<SelectedContextChangedEvent> Members

        /// <summary>
        /// Both listener callbacks lead to the same re-check, whichever event arrived.
        /// </summary>
        void IChangeListener<SelectedContextChangedEvent>.OnChange(SelectedContextChangedEvent state)
        {
            DetectCanExecuteChanged();
        }

        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            _logger.Info("Add user");
            // Authorisation is checked again on the project's dispatcher, so a request that
            // arrives after the permission is lost does nothing.
            _project.Dispatcher.Invoke(() =>
            {
                if (IsAuthorised)
                {
                    new PromptAndAddUserAction(
                    _project.Repositories.SecurityPolicy,
                    _contextService,
                    _authenticationService,
                    _parent,
                    _navigation,
                    _logger
                        ).Execute();
                }
            });
        }

        public bool CanExecute(object parameter)
        {
            return IsAuthorised && IsEnabled(parameter);
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        /// <summary>
        /// Compares a fresh CanExecute(null) with the last reported value. Example: the permission
        /// is removed while the command is enabled, so the stored value is true, the new one is
        /// false and the event is raised; a later context change that is still false raises
        /// nothing.
        /// </summary>
        private void DetectCanExecuteChanged()
        {
            bool canExecute = CanExecute(null);
            if (_priorCanExecute != canExecute)
            {
                _priorCanExecute = canExecute;
                EventHandler handler = CanExecuteChanged;
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
        }

        #region PromptAndAddUserAction

        private class PromptAndAddUserAction
        {
            private readonly IAccessControl _authenticationService;
            private readonly ICurrentContextService _contextService;
            private readonly ILogger _logger;
            private readonly INavigationController _navigation;
            private readonly IOwningWindow _parent;
            private readonly ISecurityPolicyModel _policy;
            private readonly NoLeadingOrTrailingSpacesValidationRule
                _validationRule;

            public PromptAndAddUserAction(
                ISecurityPolicyModel policy,
                ICurrentContextService contextService,
                IAccessControl authenticationService,
                IOwningWindow parent,
                INavigationController navigation,
                ILogger logger)
            {
                _policy = policy;
                _contextService = contextService;
                _authenticationService = authenticationService;
                _parent = parent;
                _navigation = navigation;
                _logger = logger;
                // Allows user names of 1 to 79 characters, longer than the 50 allowed for role
                // names.
                _validationRule = new NoLeadingOrTrailingSpacesValidationRule
                                      {
                                          MinimumLength = 1,
                                          MaximumLength = 79
                                      };
            }

            public void Execute()
            {
                // Repeats until the user cancels or enters a name that is unused and valid; each
                // failure shows an error dialog and then prompts again.
                while (true)
                {
                    var dialogResult = false;
                    var name = string.Empty;
                    ValidationResult result = null;
                    // A blocking Invoke on the owning window's dispatcher shows the prompt and
                    // validates the input, so all three locals are set before the checks below
                    // run.
                    _parent.Dispatcher.Invoke(() =>
                        {
                            _logger.Info("Prompt for new user's username.");
                            var dialog = new PromptForInputDialogViewModel("Add user", "Add user",
                                                                           new[] { "Enter the user's user name" }, _parent, _navigation, HelpTopics.Users_UsersAndRoles_AddingANewUser);
                            name = dialog.Get();
                            dialogResult = dialog.DialogResult;
                            result = _validationRule.Validate(name, CultureInfo.CurrentCulture);
                        });
                    // On cancel the loop exits without creating a user.
                    if (!dialogResult)
                    {
                        return;
                    }
                    //double check for a clash
                    if (_policy.Users.SingleOrDefault(x => x.UserName.Equals(name)) != null)
                    {
                        // Reached when a stored user has exactly this name. string.Equals here is
                        // ordinal and case-sensitive, and no deleted filter is applied. Example:
                        // with a user admin already stored, admin is refused but Admin is
                        // accepted. The clash is checked before validity, so a clashing name
                        // always gets the in-use message.
                        AlertUsernameNotAvailable(name);
                    }
                    else
                    {
                        // Reached only for unused names; IsValid comes from the rule applied
                        // inside the dispatcher call.
                        if (result.IsValid)
                        {
                            Add(name);
                            return;
                        }
                        AlertNameNotValid(name, result);
                    }
                }
            }

            private void AlertNameNotValid(string username, ValidationResult result)
            {
                _logger.Warn("Invalid username '{0}'", username);
                // ErrorContent carries the rule's message, which becomes the dialog's body text.
                var message = result.ErrorContent.ToString();
                _parent.Dispatcher.Invoke(() => ShowError("Invalid name", message));
            }

            private void AlertUsernameNotAvailable(string username)
            {
                _logger.Warn("Cannot add user '{0}' as name already used.", username);
                var message = string.Format("The user name '{0}' has been used, try another.",
                                            username);
                // The loop runs on the project's dispatcher, so the error dialog is sent over to
                // the owning window's dispatcher.
                _parent.Dispatcher.Invoke(() => ShowError("Name used previously", message));
            }

            private void ShowError(string title, string message)
            {
                var dialog = new ErrorDialogViewModel(title, "Invalid name",
                                                      new[] { message }, _parent, _navigation, HelpTopics.Users_UsersAndRoles_AddingANewUser);
                dialog.ShowDialog();
            }

            private void Add(string username)
            {
                // Unlike roles, users are created through the access control service rather than
                // inserted into the policy directly. SetRandomPassword then runs on the returned
                // user before focus moves to it.
                var user =  _authenticationService.AddUser(username, "");
                new SetRandomPassword(user, _authenticationService, _parent, _navigation).Execute();
                // Focus moves to the new user, which makes it the current selection after the
                // password step.
                _contextService.OnFocusChanged(user);
            }
        }
        #endregion
    }
}
