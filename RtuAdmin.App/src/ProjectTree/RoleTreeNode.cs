/*
 * Shows one role model as a tree node and keeps its text and presence in step with the model. The
 * node subscribes to the role through the project's subscription service. On each change it sets
 * its text to the role name and removes itself from its parent once the role is flagged deleted,
 * and Close ends the subscription. Its context menu holds one delete entry, which runs the
 * project's delete-roles command with the role.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;
using NLog;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.ProjectTree
{
    public class RoleTreeNode : TBTreeNode, IChangeListener<object>, IModelNode<IRoleModel>
    {
        private readonly ToolStripMenuItem _deleteMenuItem;
        private readonly ToolboxProject _project;
        private readonly ISubscription _subscription;

        /// <summary>
        /// The base text is Role followed by the persistence id, and it is replaced by the role
        /// name below.
        /// </summary>
        public RoleTreeNode(ToolboxProject project, IRoleModel role, IDispatcher dispatcher, IAccessControl accessControl, ICurrentContextService currentContextService, global::Zalnemex.Utilities.Logging.ILogger logger) : base(string.Format("Role{0}", role.PersistenceId), accessControl, currentContextService, dispatcher, logger.GetChild("Role"))
        {
            _project = project;
            Model = role;
            // This is only the initial enabled state; OnContextMenuStripOpening works it out again
            // each time the menu opens.
            _deleteMenuItem = new ToolStripMenuItem("&Delete Role")
            {
                Enabled = DeleteCommand.CanExecute(Model)
            };
            _deleteMenuItem.Click += Delete;

            Data = new TreeNodeData(NavTreeNodeType.Role, 1, role.Name, project);

            ImageIndex = 17;
            Text = Model.Name;

            _subscription = project.SubscriptionService.GetSubscription<RoleTreeNode>(this);
            _subscription.StartListeningTo(role);
        }

        public IRoleModel Model { get; private set; }

        private ICommand DeleteCommand
        {
            get { return _project.Operations.DeleteRolesCommand; }
        }

        public void Close()
        {
            _subscription.Close();
        }

        public override void OnSelection()
        {
            // Selecting the node reports the role model as focused.
            ContextService.OnFocusChanged(Model);
            base.OnSelection();
        }

        public override ContextMenuStrip MakeContextMenuStrip()
        {
            // A new strip, with its own opening handler, is made on every call, while the same
            // delete item is reused.
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Clear();
            ContextMenuStrip.Items.Add(_deleteMenuItem);
            ContextMenuStrip.Opening += OnContextMenuStripOpening;
            return ContextMenuStrip;
        }

        private void OnContextMenuStripOpening(object sender, CancelEventArgs e)
        {
            _deleteMenuItem.Enabled = DeleteCommand.CanExecute(Model);
        }

        void IChangeListener<object>.OnChange(object state)
        {
            // Notifications for a node that is no longer in a tree are ignored.
            if (Parent != null)
            {
                Dispatcher.BeginInvoke(() =>
                { 
                    Text = Model.Name;
                    // Parent is checked again inside the queued work because the node may have
                    // been removed before that work runs.
                    if (Model.Deleted && Parent != null)
                    {
                        Parent.Nodes.Remove(this);
                    }
                });
            }
        }

        private void Delete(object sender, EventArgs e)
        {
            // Passes the single role, the same argument the CanExecute checks use.
            DeleteCommand.Execute(Model);
        }
    }
}
