/*
 * Adds or removes the user passed as parameter on one fixed role, and asks for confirmation before
 * current users take away their own ability to manage users. A removal prompts only when the user
 * is the current user, holds ManageUsers and this role grants ManageUsers; declining leaves the
 * membership as it was. Enablement depends on a secured project and a current user with
 * ManageUsers. OnChange re-evaluates it with a null user, so only that check decides, and raises
 * CanExecuteChanged only when the result changes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Commands
{
    public class ToggleRoleHasUserCommand : ICommand, IChangeListener<SelectedContextChangedEvent>
    {
        readonly IAuthenticationService _authenticationService;
        readonly ILogger _logger;
        readonly IOwningWindow _parentView;
        readonly IRoleModel _role;
        /// <summary>
        /// Starts false; OnChange raises CanExecuteChanged only when the recomputed value differs
        /// from it.
        /// </summary>
        bool _priorCanExecute;

        public ToggleRoleHasUserCommand(IOwningWindow parentView, IRoleModel role,
            IAuthenticationService authenticationService, ILogger logger)
        {
            _parentView = parentView;
            _role = role;
            _authenticationService = authenticationService;
            _logger = logger;
        }

        bool IsAuthorised
        {
            get
            {
                return _authenticationService.ProjectIsSecured && _authenticationService.CurrentUser.HasPermission(PermissionID.ManageUsers);
            }
        }

        public void OnChange(SelectedContextChangedEvent state)
        {
            var canExecute = CanExecute(null);
            if (_priorCanExecute != canExecute)
            {
                _priorCanExecute = canExecute;
                var handler = CanExecuteChanged;
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
        }

        public void Execute(object parameter)
        {
            var user = (IUserModel) parameter;
            if (_role.HasUser(user))
            {
                // Looks only at this role's own permissions, so the prompt appears whenever this
                // role grants ManageUsers, even if another role also grants it.
                var roleProvidingManageUsersPermission = _role.Permissions.Any(permissionModel => permissionModel.Id == PermissionID.ManageUsers);
                // Compares the user with the current user by reference using ==.
                if (user.HasPermission(PermissionID.ManageUsers) && _authenticationService.CurrentUser == user)
                {
                    if (roleProvidingManageUsersPermission)
                    {
                        var result = DialogResult.None;
                        // Invoke runs the message box on the view's dispatcher and waits for it,
                        // so result is set before the check below.
                        _parentView.Dispatcher.Invoke(() =>
                        {
                            result = MessageBox.Show(
                                @"This will remove the ability to manage users (including managing your own permissions). Do you wish to continue? ",
                                @"Removing permissions", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        });
                        // Any answer other than Yes, including closing the box, cancels the
                        // removal and logs nothing.
                        if (result != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                }

                _logger.Info("Remove user '{0}' from role '{1}'.", user.UserName, _role.Name);
                _role.Remove(user);
                return;
            }
            _logger.Info("Add user '{0}' in role '{1}'.", user.UserName, _role.Name);
            _role.Add(user);
        }

        public bool CanExecute(object parameter)
        {
            var user = (IUserModel) parameter;
            // A null parameter skips the permanent-user test, so OnChange's CanExecute(null)
            // depends only on authorisation; a permanent user can never be toggled.
            return (user == null || !user.IsPermanent) && IsAuthorised;
        }

        public event EventHandler CanExecuteChanged;
    }
}
