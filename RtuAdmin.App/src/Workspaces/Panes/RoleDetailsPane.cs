using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// The role that has the focus: the permissions of the policy, ticked where the role grants
    /// them.
    /// </summary>
    public class RoleDetailsPane : ListPane
    {
        private readonly ISecurityPolicyModel _policy;
        private readonly IRoleModel _role;

        public RoleDetailsPane(ICurrentContextService contextService, ISecurityPolicyModel policy, IAccessControl accessControl,
            INavigationController navigation, IViewOptionsController viewOptions, IOwningWindow owner, IProjectOperationsService operations,
            ChangeBroadcaster<PreSaveNotificationEvent> preSaveBroadcaster, ILogger logger)
            : base("Role", "Permission", "Description", "Granted")
        {
            _policy = policy;
            _role = contextService.GetFocusedItems<IRoleModel>().FirstOrDefault();
            Reload();
        }

        public override void Reload()
        {
            if (_role == null)
            {
                return;
            }
            SetItems(_policy.Permissions.GetAll().ToList(),
                p => new[] {p.Name, p.Description, _role.Permissions.Any(x => x.Id == p.Id) ? "Yes" : "No"});
        }
    }
}
