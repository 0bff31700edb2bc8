/*
 * Marks selected role models as deleted, asking for confirmation one role at a time. The command
 * listens for selection changes through the context service, so the base class can refresh
 * CanExecute. CanExecute needs a secured project, the AddModifyUser permission, and every item to
 * be non-permanent and focused. Execute runs entirely on the window's dispatcher, shows a
 * ConfirmDeleteRoleDialogViewModel for each eligible role, and sets Deleted instead of calling a
 * repository.
 */
using System;
using System.Linq;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels.Dialogs;

namespace RtuAdmin.Users.Commands
{
    public class DeleteRolesCommand : ParameterisedModelCommand<IRoleModel>, System.Windows.Input.ICommand,
        IChangeListener<SelectedContextChangedEvent>
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly INavigationController _navigation;
        private readonly IOwningWindow _parentView;
        private readonly ILogger _logger;

        public DeleteRolesCommand(ICurrentContextService contextService, IOwningWindow parentView, IAuthenticationService authenticationService, INavigationController navigation, ILogger logger)
            : base(contextService)
        {
            _parentView = parentView;
            _authenticationService = authenticationService;
            _navigation = navigation;
            _logger = logger.GetChild("Role.Delete");
            contextService.AddListener(this);
        }

        private bool IsAuthorised
        {
            get
            {
                // Both conditions are required: an unsecured project disables role deletion
                // whatever permissions the user has.
                return _authenticationService.ProjectIsSecured &&
                       _authenticationService.CurrentUser.HasPermission(PermissionID.AddModifyUser);
            }
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            var items = GetItems(parameter);
            // Unlike FTA deletion, an empty array is not rejected here; the loop simply runs zero
            // times.
            if (items == null)
                return;

            _parentView.Dispatcher.Invoke(() =>
            {
                foreach (
                    var model in
                        items)
                {
                    // Authorisation and permanence are checked again for each role, so permanent
                    // roles in a mixed selection are skipped without a dialog.
                    if (IsAuthorised && model.NotPermanent)
                    {
                        var deleteRoleDialogViewModel =
                            new ConfirmDeleteRoleDialogViewModel(model.Name, _parentView, _navigation);
                        var result = deleteRoleDialogViewModel.ShowDialog();
                        // Only a true dialog result flags the role; cancelling one role does not
                        // stop the loop for the rest.
                        if (result)
                        {
                            _logger.Info("Deleting role {0}: '{1}'.", model.Id, model.Name);
                            model.Deleted = true;
                        }
                    }
                }
            });
        }

        public override bool CanExecute(object parameter)
        {
            if (!IsEnabled(parameter))
                return false;

            var items = GetItems(parameter);

            if (items == null)
                return false;

            var focusedItems = GetFocusedItems();
            return IsAuthorised &&
                   items.All(
                       x => x.NotPermanent && focusedItems.Contains(x));
        }

        #endregion
    }
}
