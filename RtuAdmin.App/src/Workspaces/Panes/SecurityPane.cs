using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.Users.Commands;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// The project's security: whether it is secured and who is signed in, with the commands that
    /// secure it (while unsecured) and unsecure it (while secured).
    /// </summary>
    public class SecurityPane : ListPane
    {
        private readonly IAccessControl _accessControl;

        public SecurityPane(ICurrentContextService contextService, IAccessControl accessControl, INavigationController navigation,
            IOwningWindow owner, ToolboxProject project, IProjectOperationsService operations,
            ChangeBroadcaster<PreSaveNotificationEvent> preSaveBroadcaster, ILogger logger)
            : base("Security", "Setting", "Value")
        {
            _accessControl = accessControl;
            if (operations.SecureProjectCommand != null)
            {
                AddButton("&Secure Project", operations.SecureProjectCommand, () => project);
            }
            AddButton("&Unsecure Project", new DesecureProjectCommand(accessControl, project, owner, navigation, null), () => project);
            Reload();
        }

        public override void Reload()
        {
            SetItems(new[]
            {
                new[] {"Secured", _accessControl.ProjectIsSecured ? "Yes" : "No"},
                new[] {"Signed in", _accessControl.CurrentUser == null ? "" : _accessControl.CurrentUser.UserName},
                new[] {"Users", _accessControl.Policy.Users.GetAll().Count().ToString()},
                new[] {"Roles", _accessControl.Policy.Roles.GetAll().Count().ToString()}
            }, x => x);
        }
    }
}
