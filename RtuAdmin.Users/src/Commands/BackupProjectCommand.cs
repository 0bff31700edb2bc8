/*
 * Makes a local backup of the open project's folder after asking for an optional description.
 * Execute runs on the project's dispatcher and sends each dialog to the owning window's
 * dispatcher: the description prompt, a save confirmation when the project has unsaved changes,
 * and a final notice. Cancelling the prompt, declining the save, or a save that does not succeed
 * each ends the command with no backup. The enabled state depends only on the base IsEnabled
 * check, checked again on each selected-context change.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.Users.ViewModels.Dialogs;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Controllers;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Users.Commands
{
    public sealed class BackupProjectCommand : CommandBase, ICommand, IChangeListener<SelectedContextChangedEvent>
    {
        private readonly IBackupService _backupService;
        private readonly ICurrentContextService _contextService;
        private readonly ILogger _logger;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parent;
        private readonly IProject _project;
        private bool _priorCanExecute;
        /// <summary>
        /// Answer from the save confirmation dialog. It is written inside the owning window's
        /// dispatcher call and read by SaveProject after that blocking Invoke returns.
        /// </summary>
        private bool _userPromptResult;

        public BackupProjectCommand(
            IBackupService backupService,
            ICurrentContextService contextService,
            IOwningWindow parent,
            IProject project,
            INavigationController navigationController,
            ILogger logger)
        {
            _backupService = backupService;
            _contextService = contextService;
            _parent = parent;
            _project = project;
            _logger = logger;
            _navigationController = navigationController;
            _contextService.AddListener(this);
        }

        #region IChangeListener<SelectedContextChangedEvent> Members

        /// <summary>
        /// Only selected-context changes trigger a re-check; this command has no permission
        /// condition to watch.
        /// </summary>
        void IChangeListener<SelectedContextChangedEvent>.OnChange(SelectedContextChangedEvent state)
        {
            DetectCanExecuteChanged();
        }

        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            // The whole workflow runs inside the project's dispatcher, and each dialog is sent to
            // the owning window's dispatcher from here.
            _project.Dispatcher.Invoke(() =>
                                           {
                                               _logger.Info("Backup project");
                                               var result = false;
                                               var description = string.Empty;
                                               // Invoke blocks until the prompt closes, so
                                               // description and result are set before the cancel
                                               // check reads them.
                                               _parent.Dispatcher.Invoke(
                                                   () =>
                                                       {
                                                           var dialog =
                                                               new PromptForInputDialogViewModel("Backup project",
                                                                                                 "Enter backup description.",
                                                                                                 new[]
                                                                                                     {
                                                                                                         "You can enter a description of this backup here. This description is optional and will appear in the list of backups."
                                                                                                     }, _parent, _navigationController, HelpTopics.Zalnemex_BackupModule_Reference_LocalBackups);
                                                           description = dialog.Get();
                                                           result = dialog.DialogResult;
                                                       });
                                               // Cancelling the description prompt ends the command
                                               // before any save or backup.
                                               if (!result)
                                               {
                                                   return;
                                               }
                                               // Cleared before any save prompt, so a value left
                                               // from an earlier run is never read as this run's
                                               // answer.
                                               _userPromptResult = false;
                                               if (_project.IsDirty)
                                               {
                                                   // With unsaved changes the backup goes ahead only
                                                   // after the user agrees to save. Choosing Cancel
                                                   // there, or a failed save, abandons the backup.
                                                   if (!SaveProject())
                                                   {
                                                       return;
                                                   }
                                               }
                                               // Reached for a project with no unsaved changes, or
                                               // after a successful save.
                                               Backup(description);
                                               // BeginInvoke queues the notice without waiting, so
                                               // Execute can return while the dialog is still open.
                                               _parent.Dispatcher.BeginInvoke(new Action(
                                                   () =>
                                                   new InformationDialogViewModel("Backup done", "Backup done.",
                                                                                  new[]
                                                                                      {
                                                                                          "The project has been backed up on this PC. To view or restore backups go to local backups."
                                                                                      }, _parent, _navigationController, HelpTopics.Zalnemex_BackupModule_Reference_LocalBackups).ShowDialog()));
                                           });
        }

        public bool CanExecute(object parameter)
        {
            // No authorisation check, unlike the add-user and add-role commands; only the base
            // IsEnabled decides.
            return IsEnabled(parameter);
        }
        public event EventHandler CanExecuteChanged;

        #endregion

        private bool SaveProject()
        {
            PromptUserForSaveConfirmation();
            // Declining the confirmation skips the save entirely and reports failure, which
            // abandons the backup.
            if (!_userPromptResult)
            {
                return false;
            }

            // Starts as Unknown, so only an explicit Succeeded from the completion callback counts
            // as success; any other result, or no callback at all, returns false.
            var saveResult = ProjectSaveResult.Unknown;
            using (new WaitCursorScope())
            {
                // Run from the project's queue, the save is done and its result known when the
                // call returns. The wait cursor covers the call until it returns.
                _project.SaveAndReopen(new OnCompletionAction<ProjectSaveResult>(x => saveResult = x));
            }
            return saveResult == ProjectSaveResult.Succeeded;
        }

        private void PromptUserForSaveConfirmation()
        {
            _parent.Dispatcher.Invoke(() =>
                                          {
                                              var dialog = new QuestionDialogViewModel(
                                                  "Confirm save to allow backup", "Save project?",
                                                  new[] { "The project must be saved before a backup can be made." },
                                                  "Save", "Cancel", _parent, _navigationController,
                                                  HelpTopics.Zalnemex_BackupModule_Reference_Backups);
                                              // Stored in the field because the answer is produced
                                              // inside the dispatcher call and read by SaveProject
                                              // afterwards.
                                              _userPromptResult = dialog.ShowDialog();
                                          });
        }

        private void Backup(string description)
        {
            ProjectBackupRequest backupRequest;
            // The wait cursor covers both building the request and the backup service call.
            using (new WaitCursorScope())
            {
                // Tagged with the source "User" and the typed description, which may be empty
                // because the prompt does not validate it.
                backupRequest = new ProjectBackupRequest("User", _project, description);
                // Adds the whole folder that contains the project database, not just the database
                // file. Example: for a database file inside a folder named Site, all of Site is
                // included.
                backupRequest.Add(new DirectoryInfo(Path.GetDirectoryName(_project.DbPath)));
                _backupService.Backup(backupRequest);
            }
        }
        
        private void DetectCanExecuteChanged()
        {
            // Compares a fresh CanExecute(null) with the last reported value, which starts false,
            // and raises CanExecuteChanged only on a change.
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
    }
}
