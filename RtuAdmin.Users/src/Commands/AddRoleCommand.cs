/*
 * Adds a new role to the open project's security policy after prompting the user for its name. The
 * command checks again whether it can run each time the selected context changes, and raises
 * CanExecuteChanged only when that answer changes. Execute passes the work to the nested
 * PromptAndAddRoleAction on the project's dispatcher. That action loops on the owning window's
 * dispatcher: prompt for a name, reject one already used by a role that is not deleted, reject one
 * that fails the length rule, and otherwise create the role and move focus to it. Cancelling the
 * prompt ends the loop with no change to the policy.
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
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels.Dialogs;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Users.Commands
{
    /// <summary>
    /// Command that prompts for a role name and adds the role to the project's security policy. It
    /// is offered only when the project is secured and the current user has the CreateTordevikUser
    /// permission.
    /// </summary>
    public class AddRoleCommand : CommandBase, ICommand, IChangeListener<SelectedContextChangedEvent>
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly INavigationController _navigation;
        private readonly ICurrentContextService _contextService;
        private readonly IOwningWindow _parent;
        private readonly ILogger _logger;
        private readonly IProject _project;
        /// <summary>
        /// Last CanExecute value reported to listeners. It starts false, so the first context
        /// change that finds the command runnable raises CanExecuteChanged, and later changes stay
        /// quiet until the answer differs.
        /// </summary>
        private bool _priorCanExecute;

        public AddRoleCommand(
            ICurrentContextService contextService,
            IOwningWindow parent,
            IProject project,
            IAuthenticationService authenticationService,
            INavigationController navigation,
            ILogger logger)
        {
            _contextService = contextService;
            _parent = parent;
            _project = project;
            _authenticationService = authenticationService;
            _navigation = navigation;
            _logger = logger;
            // This is the only listener this class registers, so CanExecute is checked again only
            // when the selected context changes.
            _contextService.AddListener(this);
        }

        private bool IsAuthorised
        {
            get
            {
                // Both conditions must hold: an unsecured project never allows this command,
                // whatever the user's permissions. Because of short-circuiting, CurrentUser is
                // read only when the project is secured.
                return _authenticationService.ProjectIsSecured && _authenticationService.CurrentUser.HasPermission(PermissionID.CreateTordevikUser);
            }
        }

        #region IChangeListener<SelectedContextChangedEvent> Members

        public void OnChange(SelectedContextChangedEvent state)
        {
            // Compares a fresh CanExecute(null) with the stored value. Example: the stored value
            // is false and the new one is true, so the value is stored and the event is raised
            // once; a second change that is still true raises nothing.
            bool canExecute = CanExecute(null);
            if (_priorCanExecute != canExecute)
            {
                _priorCanExecute = canExecute;
                // Copying the delegate to a local means a subscriber detaching between the null
                // check and the call cannot cause a null invocation.
                EventHandler handler = CanExecuteChanged;
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
        }

        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            _logger.Info("Add role");
            // Authorisation is checked again on the project's dispatcher, so a request that
            // arrives after the permission is lost, or after the project stops being secured, does
            // nothing.
            _project.Dispatcher.Invoke(() =>
                {
                    if (IsAuthorised)
                    {
                        new PromptAndAddRoleAction(
                        _project.Repositories.SecurityPolicy,
                        _authenticationService,
                        _navigation,
                        _contextService,
                        _parent,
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

        #region PromptAndAddRoleAction
        /// <summary>
        /// A fresh instance is built for each Execute, so the validation rule and the references it
        /// holds are not shared between runs.
        /// </summary>
        private class PromptAndAddRoleAction
        {
            private readonly ISecurityPolicyModel _policy;
            private readonly IAuthenticationService _authenticationService;
            private readonly INavigationController _navigation;
            private readonly ICurrentContextService _contextService;
            private readonly IOwningWindow _parent;
            private readonly ILogger _logger;
            /// <summary>
            /// Configured once with lengths 1 to 50; every prompt in the loop is checked against
            /// this same rule.
            /// </summary>
            private readonly NoLeadingOrTrailingSpacesValidationRule _validationRule;

            public PromptAndAddRoleAction(
                ISecurityPolicyModel policy,
                IAuthenticationService authenticationService,
                INavigationController navigation,
                ICurrentContextService contextService,
                IOwningWindow parent,
                ILogger logger)
            {
                _policy = policy;
                _authenticationService = authenticationService;
                _navigation = navigation;
                _contextService = contextService;
                _parent = parent;
                _logger = logger;
                _validationRule = new NoLeadingOrTrailingSpacesValidationRule
                {
                    MinimumLength = 1,
                    MaximumLength = 50
                };
            }

            public void Execute()
            {
                // Repeats until the user cancels or enters a name that is both unused and valid;
                // each failure shows an error dialog and then prompts again.
                while (true)
                {
                    bool dialogResult = false;
                    string name = string.Empty;
                    ValidationResult result = null;
                    // The dialog is created, read and validated inside a blocking Invoke on the
                    // owning window's dispatcher, so name, dialogResult and result are all set
                    // before the checks below read them.
                    _parent.Dispatcher.Invoke(() =>
                    {
                        _logger.Info("Prompt for the new role name");
                        var dialog = new PromptForInputDialogViewModel("Add role", "Add role",
                                                                       new[] { "Enter the role name" }, _parent, _navigation, HelpTopics.Users_UsersAndRoles_AddingANewRole);
                        name = dialog.Get();
                        dialogResult = dialog.DialogResult;
                        result = _validationRule.Validate(name, CultureInfo.CurrentCulture);
                    });
                    // On cancel the loop exits without touching the policy, even if the typed name
                    // would have passed validation.
                    if (!dialogResult)
                    {
                        return;
                    }
                    //double check for a clash
                    string lowercaseName = name.ToLower();
                    // Lower-casing both sides makes this clash check case-insensitive, and deleted
                    // roles are skipped so their names can be reused. Example: with a live role
                    // named Operators, entering OPERATORS gives the in-use message. The clash
                    // check runs before the validity check, so a clashing name always gets the
                    // in-use message.
                    if (_policy.Roles.SingleOrDefault(x => !x.Deleted && x.Name.ToLower().Equals(lowercaseName, StringComparison.InvariantCulture)) != null)
                    {
                        AlertNameNotAvailable(name);
                    }
                    else
                    {
                        // Reached only for unused names. IsValid comes from the rule applied
                        // inside the dispatcher call above.
                        if (result.IsValid)
                        {
                            Add(name);
                            return;
                        }
                        AlterNameNotValid(name, result);
                    }
                }
            }

            private void AlterNameNotValid(string name, ValidationResult result)
            {
                _logger.Warn("Invalid rolename '{0}'", name);
                // ErrorContent carries the rule's message, which becomes the error dialog's body
                // text.
                string message = result.ErrorContent.ToString();
                _parent.Dispatcher.Invoke(() => ShowError("Invalid name", message));
            }

            private void AlertNameNotAvailable(string name)
            {
                _logger.Warn("Cannot add role '{0}' as name already used.", name);
                string message = string.Format("The role name '{0}' is in use, try another.", name);
                // The loop runs on the project's dispatcher, so the error dialog is sent over to
                // the owning window's dispatcher.
                _parent.Dispatcher.Invoke(() => ShowError("Name used previously", message));
            }

            private void ShowError(string title, string message)
            {
                var dialog = new ErrorDialogViewModel(title, "Invalid name", new[] { message }, _parent, _navigation, HelpTopics.Users_UsersAndRoles_AddingANewRole);
                dialog.ShowDialog();
            }

            private void Add(string name)
            {
                _logger.Info("User '{0}' adding role '{1}'.", _authenticationService.CurrentUser.UserName, name);
                // The new role comes from the Roles repository; its name, id and entity state are
                // filled in below.
                var role = _policy.Roles.InsertNew();
                role.Name = name;
                // Post-increment: the role takes the current counter value and the policy's
                // counter moves on. Example: NextRoleId 7 gives the role Id 7 and leaves
                // NextRoleId at 8.
                role.Id = _policy.NextRoleId++;
                role.EntityState = RtuAdmin.App.Framework.DataLayer.EntityState.Inserted;
                // Focus moves to the new role, which makes it the current selection once the
                // prompt loop ends.
                _contextService.OnFocusChanged(role);
            }
        }
        #endregion
    }
}
