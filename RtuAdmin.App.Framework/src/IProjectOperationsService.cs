/*
 * Project-level commands for users, roles, securing, backup and DeleteFTAsCommand, plus
 * navigation.
 */
using System.Windows.Input;
using RtuAdmin.App.Framework.Controllers;

namespace RtuAdmin.App.Framework
{
    public interface IProjectOperationsService
    {
        ICommand AddUserCommand { get; }
        INavigationController Navigation { get; }
        ICommand DeleteUsersCommand { get; }
        ICommand AddNewRoleCommand { get; }
        ICommand DeleteRolesCommand { get; }
        ICommand SecureProjectCommand { get; }
        ICommand BackupProjectCommand { get; }
        ICommand DeleteFTAsCommand { get; }

        /// <summary>
        /// One flag sets the enabled state of the commands together.
        /// </summary>
        void SetEnabled(bool canExecute);
    }
}
