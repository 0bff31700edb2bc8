/*
 * Deletes one or more FTA server models taken from a command parameter, after a Yes/No
 * confirmation. The command registers itself with the context service, so the base class
 * re-evaluates CanExecute whenever the focused selection changes. CanExecute allows the command
 * only when the current user holds the KnownContacts permission and every parameter item is
 * currently focused. Execute turns the parameter into items, checks permission again, asks for
 * confirmation on the window's dispatcher, then removes each item through the project's SeFTAs
 * repository on the project's dispatcher.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.Users.Commands
{
    public class DeleteFtasCommand : ParameterisedModelCommand<ISeFtaModel>, ICommand, IChangeListener<SelectedContextChangedEvent>
    {
        private readonly IOwningWindow _parentView;
        private readonly IAuthenticationService _authenticationService;
        private readonly IProject _project;
        private readonly ILogger _logger;

        public DeleteFtasCommand(ICurrentContextService contextService, IOwningWindow parentView, IProject project, IAuthenticationService authenticationService, ILogger logger)
            : base(contextService)
        {
            _parentView = parentView;
            _authenticationService = authenticationService;
            _project = project;
            _logger = logger.GetChild("FTA.Delete");

            // Registering here makes OnChange run on each selection change, and OnChange is what
            // raises CanExecuteChanged for bound controls.
            contextService.AddListener(this);
        }

        #region Members

        #region Properties

        private bool IsAuthorised
        {
            get
            {
                // Unlike the role and user commands, there is no ProjectIsSecured check here; only
                // the current user's KnownContacts permission decides.
                return _authenticationService.CurrentUser.HasPermission(PermissionID.KnownContacts);
            }
        }

        #endregion
        #endregion
        #region Public Methods


        public void Execute(object parameter)
        {
            ISeFtaModel[] items = GetItems(parameter);

            // An empty or unrecognised parameter does nothing, so no dialog is shown for zero
            // items.
            if (items == null || items.Length == 0)
                return;

            if (!IsAuthorised)
                return;

            // Starts as No, so anything other than an explicit Yes from the dialog leaves every
            // item in place.
            var result = DialogResult.No;
            _parentView.Dispatcher.Invoke(() =>
            {
                // Only the prompt wording depends on the count; a single answer covers all items.
                if (items.Length == 1)
                {
                    result = System.Windows.Forms.MessageBox.Show(_parentView, "Do you really want to delete this FTA server?", "Confirm FTA delete", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                }
                else
                {
                    result = System.Windows.Forms.MessageBox.Show(_parentView, "Do you really want to delete these FTA servers?", "Confirm FTA delete", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                }
                
            });

            if (result != DialogResult.Yes)
                return;

            // Deletions are queued to the project's dispatcher at Normal priority, with one
            // repository Delete per item in parameter order.
            _project.Dispatcher.Invoke(() =>
            {
                foreach (var item in items)
                {
                    _logger.Info("Deleting FTA.");
                    _project.Repositories.SeFTAs.Delete(item);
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

            // Every item must be among the focused models, so a parameter of [A, B] with only A
            // focused gives false. An empty item list passes All, so the result then depends only
            // on IsAuthorised.
            return IsAuthorised && items.All(focusedItems.Contains);
        }

        #endregion




    }
}
