/*
 * Adds or removes a permission on one fixed role when a permission is passed as the command
 * parameter, and reports to the UI whether that is allowed. It is allowed only when the role is
 * not permanent, the project is secured and the current user holds ManageUsers. OnChange re-checks
 * this on each selected-context change and raises CanExecuteChanged only when the answer flips.
 */
using System;
using System.Linq;
using System.Windows.Input;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Commands
{
    public class ToggleRoleHasPermissionCommand : ICommand, IChangeListener<SelectedContextChangedEvent>
    {
        readonly IAuthenticationService _authenticationService;
        readonly ILogger _logger;
        readonly IRoleModel _role;
        /// <summary>
        /// Last enablement reported; it starts false, so the first OnChange that finds the command
        /// enabled raises the event.
        /// </summary>
        bool _priorCanExecute;

        public ToggleRoleHasPermissionCommand(IRoleModel role, IAuthenticationService authenticationService,
            ILogger logger)
        {
            _role = role;
            _authenticationService = authenticationService;
            _logger = logger;
        }

        bool IsAuthorised
        {
            get
            {
                // Short-circuiting means CurrentUser is not read when the project is not secured.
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

        /// <summary>
        /// Toggles by equality: if any of the role's permissions equals the parameter it is
        /// removed, otherwise it is added. The parameter must be an IPermissionModel, or the cast
        /// throws.
        /// </summary>
        public void Execute(object parameter)
        {
            var permission = (IPermissionModel) parameter;
            if (_role.Permissions.Any(x => x.Equals(permission)))
            {
                _logger.Info("Remove permission '{0}' from role '{1}'.", permission.Name, _role.Name);
                _role.Permissions.Remove(permission);
                return;
            }
            _logger.Info("Add permission '{0}' in role '{1}'.", permission.Name, _role.Name);
            _role.Permissions.Add(permission);
        }

        public bool CanExecute(object parameter)
        {
            // The parameter is ignored, which is why OnChange can pass null.
            return !_role.IsPermanent && IsAuthorised;
        }

        public event EventHandler CanExecuteChanged;
    }
}
