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
    /// The user that has the focus: the roles of the project, ticked where the user is a member.
    /// </summary>
    public class UserDetailsPane : ListPane
    {
        private readonly IAccessControl _accessControl;
        private readonly IUserModel _user;

        public UserDetailsPane(ICurrentContextService contextService, IAccessControl accessControl, INavigationController navigation,
            IViewOptionsController viewOptions, IOwningWindow owner, IProjectOperationsService operations,
            ChangeBroadcaster<PreSaveNotificationEvent> preSaveBroadcaster, ILogger logger)
            : base("User", "Role", "Member")
        {
            _accessControl = accessControl;
            _user = contextService.GetFocusedItems<IUserModel>().FirstOrDefault();
            Reload();
        }

        public override void Reload()
        {
            if (_user == null)
            {
                return;
            }
            SetItems(_accessControl.Policy.Roles.GetAll().Where(x => !x.Deleted).ToList(),
                r => new[] {r.Name, r.HasUser(_user) ? "Yes" : "No"});
        }
    }
}
