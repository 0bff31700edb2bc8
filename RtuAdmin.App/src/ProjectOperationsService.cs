/*
 * Builds the project's user, role, FTA and backup commands around one set of shared services and
 * exposes them, with the navigation controller, as properties. The secure-project command comes in
 * ready-made, while the others are built here, all sharing the context service, owning window and
 * one child logger. The commands are created once, in the constructor, and the setters are
 * private, so the set never changes afterwards.
 */
using System.Windows.Input;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.Users.Commands;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    public class ProjectOperationsService : IProjectOperationsService
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The access control object is cast to IAuthenticationService for most commands, so it
        /// must implement both interfaces or construction throws.
        /// </summary>
        public ProjectOperationsService(INavigationController navigationController, IAccessControl authenticationService, ICurrentContextService contextService, IBackupService backupService,
            IOwningWindow parentView, ICommand secureProjectCommand, IProject project, ILogger logger)
        {
            // Every command built below gets this child logger, so their entries go through the
            // "Operations" child rather than the logger passed in.
            _logger = logger.GetChild("Operations");
            // Assigned before the commands are built, so the ones that take a navigation
            // controller share this instance.
            Navigation = navigationController;
            SecureProjectCommand = secureProjectCommand;

            // Backup is the only command here that gets the backup service, and it gets no access
            // control.
            BackupProjectCommand = new BackupProjectCommand(backupService, contextService, parentView, project, Navigation, _logger);
            AddUserCommand = new AddUserCommand(contextService, parentView, project, authenticationService, Navigation, _logger);
            DeleteUsersCommand = new DeleteUsersCommand(contextService, parentView, project, authenticationService, Navigation, _logger);
            AddNewRoleCommand = new AddRoleCommand(contextService, parentView, project, authenticationService, Navigation, _logger);
            // Role deletion is given no project, unlike the user and add-role commands.
            DeleteRolesCommand = new DeleteRolesCommand(contextService, parentView, authenticationService, Navigation, _logger);
            // FTA deletion is given no navigation controller, unlike the user and role commands.
            DeleteFTAsCommand = new DeleteFtasCommand(contextService, parentView, project, authenticationService, _logger);
        }

        public ICommand BackupProjectCommand { get; private set; }
        public ICommand DeleteFTAsCommand { get; private set; }
        public ICommand SecureProjectCommand { get; private set; }

        public INavigationController Navigation { get; private set; }
        public ICommand AddUserCommand { get; private set; }
        public ICommand DeleteUsersCommand { get; private set; }
        public ICommand AddNewRoleCommand { get; private set; }
        public ICommand DeleteRolesCommand { get; private set; }

        /// <summary>
        /// Passes the flag as the command parameter to CanExecute and ignores the result; the
        /// add-role and delete-FTA commands are not included.
        /// </summary>
        public void SetEnabled(bool canExecute)
        {
            SecureProjectCommand.CanExecute(canExecute);
            BackupProjectCommand.CanExecute(canExecute);
            AddUserCommand.CanExecute(canExecute);
            DeleteUsersCommand.CanExecute(canExecute);
            DeleteRolesCommand.CanExecute(canExecute);
        }
    }
}
