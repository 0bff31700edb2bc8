/*
 * Adds or removes one fixed user on the role passed as parameter, working from the user's side
 * where the role-side toggle works from the role's. Before the current user leaves a role, the
 * injected delegate decides whether that role is the user's only source of ManageUsers. Only then
 * is a Yes/No warning shown, and any answer but Yes keeps the membership. Enablement needs a
 * non-permanent user, a secured project and a current user with ManageUsers, and it is re-checked
 * on each selected-context change.
 */
using System;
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
    public class ToggleUserInRoleCommand : ICommand, IChangeListener<SelectedContextChangedEvent>
    {
        readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Supplied by the caller; given a role, it answers whether that role is the only one
        /// granting ManageUsers, which decides whether a removal needs confirmation.
        /// </summary>
        readonly Func <IRoleModel, bool> _isSoleRoleProvidingManageUsersPermission;
        readonly ILogger _logger;
        readonly IOwningWindow _parentView;
        readonly IUserModel _user;
        /// <summary>
        /// Starts false; the event fires only when the recomputed enablement differs.
        /// </summary>
        bool _priorCanExecute;

        public ToggleUserInRoleCommand(IOwningWindow parentView, IUserModel user, Func<IRoleModel, bool> isSoleRoleProvidingManageUsersPermission, IAuthenticationService authenticationService,
            ILogger logger)
        {
            _parentView = parentView;
            _user = user;
            _isSoleRoleProvidingManageUsersPermission = isSoleRoleProvidingManageUsersPermission;
            _authenticationService = authenticationService;
            _logger = logger;
        }

        bool IsAuthorised
        {
            get { return _authenticationService.ProjectIsSecured && _authenticationService.CurrentUser.HasPermission(PermissionID.ManageUsers); }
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
            var role = (IRoleModel) parameter;
            if (role.HasUser(_user))
            {
                // Uses Equals to recognise the current user, and the delegate is called only when
                // that matches.
                if (_user.Equals(_authenticationService.CurrentUser) && 
                    _isSoleRoleProvidingManageUsersPermission(role))
                {
                    var result = DialogResult.None;
                    // Runs synchronously on the view's dispatcher with the parent view passed as
                    // the dialog owner, so result holds the answer before it is tested.
                    _parentView.Dispatcher.Invoke(() =>
                    {
                        result = MessageBox.Show(_parentView,
                            @"This will remove the ability to manage users (including managing your own permissions). Do you wish to continue? ",
                            @"Removing permissions", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    });
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                }
                _logger.Info("Remove user '{0}' from role '{1}'.", _user.UserName, role.Name);
                role.Remove(_user);
                return;
            }
            _logger.Info("Add user '{0}' in role '{1}'.", _user.UserName, role.Name);
            role.Add(_user);
        }

        public bool CanExecute(object parameter)
        {
            // Ignores the parameter, so every role gets the same answer.
            return !_user.IsPermanent && IsAuthorised;
        }

        public event EventHandler CanExecuteChanged;
    }
}
