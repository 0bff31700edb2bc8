using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// The roles of a secured project: add, delete, and open a role's details.
    /// </summary>
    public class RolesPane : ListPane
    {
        private readonly ICurrentContextService _contextService;
        private readonly ISecurityPolicyModel _policy;
        private readonly INavigationController _navigation;

        public RolesPane(ICurrentContextService contextService, ISecurityPolicyModel policy, IAccessControl accessControl,
            INavigationController navigation, IViewOptionsController viewOptions, IProjectOperationsService operations,
            ChangeBroadcaster<PreSaveNotificationEvent> preSaveBroadcaster, ILogger logger)
            : base("Roles", "Role", "Description", "Users")
        {
            _contextService = contextService;
            _policy = policy;
            _navigation = navigation;
            List.SelectedIndexChanged += (s, e) => _contextService.OnFocusChanged(SelectedTags.ToArray());
            AddButton("&Add Role", operations.AddNewRoleCommand, () => null);
            AddButton("&Delete", operations.DeleteRolesCommand, () => SelectedTags.ToArray());
            Reload();
        }

        public override void Reload()
        {
            SetItems(_policy.Roles.GetAll().Where(x => !x.Deleted).ToList(),
                r => new[] {r.Name, r.Description, r.Users.Count.ToString()});
        }

        protected override void OnItemActivated(object item)
        {
            var role = item as RoleModel;
            if (role != null)
            {
                _navigation.ShowDetails(role);
            }
        }
    }
}
