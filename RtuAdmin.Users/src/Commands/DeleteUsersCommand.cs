/*
 * Marks selected user models as deleted after a confirmation dialog for each user. Construction
 * registers the command with the context service, so selection changes re-evaluate CanExecute.
 * CanExecute needs a secured project, the AddModifyUser permission, and every item to be
 * non-permanent and currently focused. Execute queues a loop on the project's dispatcher at Normal
 * priority; for each eligible user it shows a DeleteUserConfirmViewModel through the window's
 * dispatcher before setting the model's Deleted flag.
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
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels;

namespace RtuAdmin.Users.Commands
{
    public class DeleteUsersCommand : ParameterisedModelCommand<IUserModel>, System.Windows.Input.ICommand,
        IChangeListener<SelectedContextChangedEvent>
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IProject _project;
        private readonly ILogger _logger;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parentView;

        public DeleteUsersCommand(ICurrentContextService contextService, IOwningWindow parentView, IProject project, IAuthenticationService authenticationService, INavigationController navigationController, ILogger logger)
            : base(contextService)
        {
            _project = project;
            _authenticationService = authenticationService;
            _parentView = parentView;
            _navigationController = navigationController;
            _logger = logger.GetChild("User.Delete");
            // Uses the base class's stored ContextService, which is the same instance passed to
            // this constructor.
            ContextService.AddListener(this);
        }

        #region Members

        private bool IsAuthorised
        {
            get
            {
                return _authenticationService.ProjectIsSecured && _authenticationService.CurrentUser.HasPermission(PermissionID.AddModifyUser);
            }
        }

        #endregion
        #region Public Methods


        public void Execute(object parameter)
        {


            var items = GetItems(parameter);

            // An empty array is not rejected; the queued loop just finds nothing to do.
            if (items == null)
                return;

            // Unlike role deletion, the loop runs on the project's dispatcher; each confirmation
            // is shown on the window's dispatcher, which owns the dialog.
            _project.Dispatcher.Invoke(() =>
            {
                foreach (var model in items)
                {
                    // Checked for each user inside the loop, so a permanent user in the selection
                    // is skipped without a prompt.
                    if (IsAuthorised && model.NotPermanent)
                    {
                        var confirmDeleteUserWindow = new DeleteUserConfirmViewModel(model,
                                                                                     _parentView,
                                                                                     _navigationController
                            );
                        // Defaults to false, so the user is left untouched unless the dialog
                        // returns true.
                        var result = false;
                        _parentView.Dispatcher.Invoke(() => result = confirmDeleteUserWindow.ShowDialog());

                        if (result)
                        {
                            _logger.Info("Deleting user '{0}", model.UserName);
                            // Only the Deleted flag is set here; this command makes no repository
                            // call.
                            model.Deleted = true;
                        }
                    }
                }
            }, CommandQueuePriority.Normal);
        }

        public override bool CanExecute(object parameter)
        {
            if (!IsEnabled(parameter))
                return false;

            var items = GetItems(parameter);

            if (items == null)
                return false;

            var focusedItems = GetFocusedItems();

            // For example, with [U1, U2] both focused but U2 permanent, All fails on U2 and the
            // result is false. An empty array passes All, so the result then depends only on
            // IsAuthorised.
            var canExecute = IsAuthorised && items.All(x => x.NotPermanent && focusedItems.Contains(x));

            return canExecute;
        }

        #endregion

    }
}
