/*
 * Shows one user model as a tree node labelled with the user name. The node subscribes to the user
 * through the project's subscription service. Each change refreshes the text and removes the node
 * from its parent once the user is flagged deleted, and Close ends the subscription. Selecting the
 * node reports the user as focused, and the single delete entry in the context menu runs the
 * project's delete-users command.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using NLog;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.ProjectTree
{
    public class UserTreeNode : TBTreeNode, IChangeListener<object>, IModelNode<IUserModel>
    {
        private readonly ToolStripMenuItem _deleteUserMenuItem;
        private readonly ToolboxProject _project;
        private readonly ISubscription _subscription;

        /// <summary>
        /// The base text is User followed by the persistence id, and Text is set to the user name
        /// below.
        /// </summary>
        public UserTreeNode(ToolboxProject project, IUserModel user, IDispatcher dispatcher, IAccessControl accessControl, ICurrentContextService currentContextService, ILogger logger) 
            : base(string.Format("User{0}", user.PersistenceId), accessControl, currentContextService, dispatcher, logger.GetChild("User"))
        {
            _project = project;
            Model = user;
            // The delete-users command takes an array of users, so the single user is wrapped in a
            // one-element array here, in the opening handler and in Delete.
            _deleteUserMenuItem = new ToolStripMenuItem("&Delete User")
            {
                Enabled = DeleteCommand.CanExecute(new []{Model})
            };
            _deleteUserMenuItem.Click += Delete;

            Data = new TreeNodeData(NavTreeNodeType.User, 1, Model.UserName, project);
            ImageIndex = 20;
            Text = Model.UserName;

            _subscription = project.SubscriptionService.GetSubscription<UserTreeNode>(this);
            _subscription.StartListeningTo(user);
        }

        public IUserModel Model { get; private set; }

        private ICommand DeleteCommand
        {
            get { return _project.Operations.DeleteUsersCommand; }
        }

        public override void OnSelection()
        {
            ContextService.OnFocusChanged(Model);
            base.OnSelection();
        }

        public void Close()
        {
            _subscription.Close();
        }

        public override ContextMenuStrip MakeContextMenuStrip()
        {
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Clear();
            ContextMenuStrip.Items.Add(_deleteUserMenuItem);
            // Each call makes a new strip with its own opening handler and reuses the same delete
            // item.
            ContextMenuStrip.Opening += OnContextMenuStripOpening;
            return ContextMenuStrip;
        }

        private void OnContextMenuStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Works out the enabled state again each time the menu opens.
            _deleteUserMenuItem.Enabled = DeleteCommand.CanExecute(new IUserModel[]{Model});
        }

        void IChangeListener<object>.OnChange(object state)
        {
            // Notifications are ignored while the node is not in a tree.
            if (Parent != null)
            {
                Dispatcher.BeginInvoke(() =>
                { 
                    Text = Model.UserName;
                    // Parent is checked again because the node may have been removed before the
                    // queued work runs.
                    if (Model.Deleted && Parent != null)
                    {
                        Parent.Nodes.Remove(this);
                    }
                });
            }
        }

        private void Delete(object sender, EventArgs e)
        {
            DeleteCommand.Execute(new [] {Model});
        }
    }
}
