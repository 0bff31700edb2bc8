/*
 * Shows a project's Security node. While the project is secured, the node also shows a Users list
 * and, for a user with the security-policy permission, a Roles list. It listens to the project's
 * authentication broadcaster and runs Update through the dispatcher on each change. Update chooses
 * the image and either builds the lists or drops them and clears the children.
 */
using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.ProjectTree
{
    public class SecurityTreeNode : TBTreeNode, IChangeListener<IAccessControl>
    {
        private readonly ToolboxProject _project;

        /// <summary>
        /// Shows the Users and Roles children at once for a project opened secured (its login came
        /// before the tree was built), and again on each authentication change.
        /// </summary>
        public SecurityTreeNode(ToolboxProject project, IDispatcher dispatcher, IAccessControl accessControl, ICurrentContextService currentContextService, ILogger logger)
            : base("Security", accessControl, currentContextService, dispatcher, logger.GetChild("Security"))
        {
            _project = project;
            Data = new TreeNodeData(NavTreeNodeType.Security, 1, "Security", project);
            ImageIndex = 18;
            // Listening starts before the first Update, which builds the children at once if the
            // project is already secured.
            project.Authentication.Broadcaster.AddListener(this);
            Update();
        }

        public ModelsNode<UserTreeNode, IUserModel> Users { get; private set; }

        public ModelsNode<RoleTreeNode, IRoleModel> Roles { get; private set; }

        /// <summary>
        /// The node offers an empty context menu.
        /// </summary>
        public override ContextMenuStrip MakeContextMenuStrip()
        {
            return new ContextMenuStrip();
        }

        void IChangeListener<IAccessControl>.OnChange(IAccessControl state)
        {
            Dispatcher.Invoke(Update);
        }

        private void Update()
        {
            if (_project.Authentication.ProjectIsSecured)
            {
                // In both branches the image index is set first, and RefreshImage runs afterwards.
                ImageIndex = 17;
                ShowSecuredProjectChildNodes(AccessControl);
            }
            else
            {
                ImageIndex = 18;
                // Dropping Users and Roles and clearing Nodes means both lists are built from
                // scratch the next time the project becomes secured.
                Users = null;
                Roles = null;
                Nodes.Clear();
            }
            RefreshImage();
        }

        private void ShowSecuredProjectChildNodes(IAccessControl accessControl)
        {
            // Children are built only when there are none, so repeated notifications while secured
            // add no duplicates. As a result, the choice whether to show Roles is made once and
            // only comes up again after an unsecured update has cleared the node.
            if (0 == Nodes.Count)
            {
                Users = new ModelsNode<UserTreeNode, IUserModel>(
                    _project,
                    _project.Repositories.SecurityPolicy.Users,
                    _project.Operations.AddUserCommand, 
                    "Users", 
                    "New &User",
                    x => new UserTreeNode(_project, x, Dispatcher, AccessControl, ContextService, Logger),
                    NavTreeNodeType.Users,
                    Dispatcher,
                    accessControl,
                    ContextService,
                    Logger);
                Nodes.Add(Users);
                // The permission check uses the user who is current when the lists are built.
                IUserModel user = _project.Authentication.CurrentUser;
                if (user.HasPermission(PermissionID.AccessSecurityPolicy))
                {
                    Roles = new ModelsNode<RoleTreeNode, IRoleModel>(
                        _project, 
                        _project.Repositories.SecurityPolicy.Roles, 
                        _project.Operations.AddNewRoleCommand,
                        "Roles", 
                        "New &Role",
                        x => new RoleTreeNode(_project, x, Dispatcher, AccessControl, ContextService, Logger),
                        NavTreeNodeType.Roles,
                        Dispatcher,
                        AccessControl,
                        ContextService,
                        Logger);
                    Nodes.Add(Roles);
                }
                // Expands the node so the new lists are visible.
                Expand();
            }
        }
    }
}
