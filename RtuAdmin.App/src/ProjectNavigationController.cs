/*
 * Moves the project tree's selection to a user, role, RTU, FTA server, or the users or roles
 * folder, through the ShowDetails overloads and three commands. Every request is dispatched twice.
 * The call is made synchronously on the project's dispatcher, which only posts the real work to
 * the parent window's dispatcher with BeginInvoke. So the caller waits for the post, not for the
 * tree to change. The tree lookups, the change of CurrentNode and the focus notification then run
 * on the parent dispatcher. GetCurrentProjectNode finds the project from the node that is selected
 * when the posted work runs, so every path except the RTU and FTA ones needs a current node with
 * data.
 */
using System.Linq;
using System.Windows.Input;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.Commands;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    /// <summary>
    /// Creates Project navigation and logic which coordinates the UI.
    /// </summary>
    public class ProjectNavigationController : ApplicationNavigationController, INavigationController
    {
        private readonly ICurrentContextService _contextManager;
        private readonly ICurrentProjectService _currentProjectService;
        private readonly IProjectTreeView _projectTreeView;

        public ProjectNavigationController(ICurrentProjectService currentProjectService, IProjectTreeView projectTreeView, ICurrentContextService contextManager,
            IOwningWindow parent, ILogger logger)
            : base(projectTreeView, parent, logger)
        {
            _currentProjectService = currentProjectService;
            _projectTreeView = projectTreeView;
            _contextManager = contextManager;

            // ShowDetailsCommand is handed this controller. The pane commands wrap private methods
            // that take the command parameter.
            ShowDetailsCommand = new ShowDetailsCommand(this);
            ShowRolesPaneCommand = new DelegatingCommand(ShowRolesPane);
            ShowUsersPaneCommand = new DelegatingCommand(ShowUsersPane);
            ShowFtaServerPaneCommand = new DelegatingCommand(ShowFtaServerPanePane);
        }

        public ICommand ShowDetailsCommand { get; private set; }
        public ICommand ShowFtaServerPaneCommand { get; private set; }
        public ICommand ShowUsersPaneCommand { get; private set; }
        public ICommand ShowRolesPaneCommand { get; private set; }

        public void ShowDetails(UserModel user)
        {
            Logger.Info("Show details for user '{0}'.", user.UserName);

            // Invoke on the project dispatcher blocks only until BeginInvoke has queued the lambda
            // on the parent dispatcher. The lambda itself runs later.
            _currentProjectService.Project.Dispatcher.Invoke(() => Parent.Dispatcher.BeginInvoke(() =>
            {
                    // The user is looked up under the Security.Users node of the project that owns
                    // the currently selected node, not the project held by the current-project
                    // service.
                    var node = GetCurrentProjectNode().Security.Users.Find(user);
                    _projectTreeView.CurrentNode = node;
                    // Focus is reported after CurrentNode is set, so listeners see the new tree
                    // selection already in place.
                    _contextManager.OnFocusChanged(user);
            }));
        }

        public void ShowDetails(RoleModel model)
        {
            Logger.Info("Show details for role '{0}'.", model.Name);

            _currentProjectService.Project.Dispatcher.Invoke(() => Parent.Dispatcher.BeginInvoke(() =>
            {
                    var node = GetCurrentProjectNode().Security.Roles.Find(model);
                    _projectTreeView.CurrentNode = node;
                    _contextManager.OnFocusChanged(model);
            }));
        }

        public void ShowDetails(Framework.ModelLayer.Models.IRtuModel model)
        {
            Logger.Info("Show details for RTU '{0}'.", model.Name);

            _currentProjectService.Project.Dispatcher.Invoke(() => Parent.Dispatcher.BeginInvoke(() =>
            {
                    // The model is matched to an Rtu by comparing its PersistenceId with Rtu.Id.
                    // Single throws if no RTU, or more than one, has that id.
                    var rtu = _currentProjectService.Project.GetRtus().Single(x => x.Id == model.PersistenceId);
                    RtuTreeNode node = _projectTreeView.GetRtuNode(rtu);
                    _projectTreeView.CurrentNode = node;
                    _contextManager.OnFocusChanged(model);
            }));
        }

        private void ShowFtaServerPanePane(object parameter)
        {
            Logger.Info("Show FTA server pane");
            // With "as", a parameter that is not an ISeFtaModel becomes null and is passed on to
            // GetFtaServerNode as null.
            var ftaServer = parameter as Framework.ModelLayer.Models.ISeFtaModel;

            _currentProjectService.Project.Dispatcher.Invoke(() => Parent.Dispatcher.BeginInvoke(() =>
            {
                var node = _projectTreeView.GetFtaServerNode(ftaServer);
                // The selection changes only when a node is found. The node is then fetched a
                // second time and cast to TBTreeNode for CurrentNode.
                if (node != null)
                {
                    _projectTreeView.CurrentNode = (TBTreeNode)_projectTreeView.GetFtaServerNode(ftaServer);
                }
            }));
        }

        private void ShowUsersPane(object parameter)
        {
            Logger.Info("Show users pane");

            _currentProjectService.Project.Dispatcher.Invoke(() => Parent.Dispatcher.BeginInvoke(() =>
            {
                _projectTreeView.CurrentNode = GetCurrentProjectNode().Security.Users;
            }));
        }

        private void ShowRolesPane(object parameter)
        {
            Logger.Info("Show roles pane");

            _currentProjectService.Project.Dispatcher.Invoke(() => Parent.Dispatcher.BeginInvoke(() =>
            {
                _projectTreeView.CurrentNode = GetCurrentProjectNode().Security.Roles;
            }));
        }

        private ProjectTreeNode GetCurrentProjectNode()
        {
            // Reads CurrentNode.Data.Project, so a current node with non-null Data is a
            // precondition. It resolves to whichever project that node belongs to.
            return _projectTreeView.GetProjectNode(_projectTreeView.CurrentNode.Data.Project);
        }
    }
}
