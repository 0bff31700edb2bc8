/*
 * Extends application navigation with commands for the details, users, roles and FtaServer panes,
 * and with overloads that show details for a user, a role or an Rtu model.
 */
using System.Windows.Input;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;

namespace RtuAdmin.App.Framework.Controllers
{
    public interface INavigationController : IApplicationNavigationController
    {
        ICommand ShowDetailsCommand { get; }
        ICommand ShowUsersPaneCommand { get; }
        ICommand ShowRolesPaneCommand { get; }
        ICommand ShowFtaServerPaneCommand { get; }
        /// <summary>
        /// The compiler picks among these overloads by the static type of the argument.
        /// </summary>
        void ShowDetails(UserModel user);
        void ShowDetails(RoleModel model);
        void ShowDetails(IRtuModel rtu);
    }
}
