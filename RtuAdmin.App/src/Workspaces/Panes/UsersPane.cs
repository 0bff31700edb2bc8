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
    /// The users of a secured project: add, delete, and open a user's details.
    /// </summary>
    public class UsersPane : ListPane
    {
        private readonly ICurrentContextService _contextService;
        private readonly IAccessControl _accessControl;
        private readonly INavigationController _navigation;

        public UsersPane(ICurrentContextService contextService, IAccessControl accessControl, INavigationController navigation,
            IViewOptionsController viewOptions, IOwningWindow owner, IProjectOperationsService operations,
            ChangeBroadcaster<PreSaveNotificationEvent> preSaveBroadcaster, ILogger logger)
            : base("Users", "User", "Description", "Active")
        {
            _contextService = contextService;
            _accessControl = accessControl;
            _navigation = navigation;
            List.SelectedIndexChanged += (s, e) => _contextService.OnFocusChanged(SelectedTags.ToArray());
            AddButton("&Add User", operations.AddUserCommand, () => null);
            AddButton("&Delete", operations.DeleteUsersCommand, () => SelectedTags.ToArray());
            Reload();
        }

        public override void Reload()
        {
            SetItems(_accessControl.Policy.Users.GetAll().Where(x => !x.Deleted).ToList(),
                u => new[] {u.UserName, u.Description, u.Active ? "Yes" : "No"});
        }

        protected override void OnItemActivated(object item)
        {
            var user = item as UserModel;
            if (user != null)
            {
                _navigation.ShowDetails(user);
            }
        }
    }
}
