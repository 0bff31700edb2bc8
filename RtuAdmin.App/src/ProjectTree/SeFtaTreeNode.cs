/*
 * Shows the project's FTA server model as a tree node whose context menu has a delete entry
 * running the project's delete-FTAs command. The node subscribes to the model through the
 * project's subscription service. On each change the text becomes the model's name, and the node
 * removes itself from its parent when the project's SeFTAs repository no longer contains the
 * model's token. Close ends the subscription, and ProjectTreeView.GetFtaServerNode finds this node
 * through its model.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using NLog;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.ProjectTree
{
    public class SeFtaTreeNode : TBTreeNode, IChangeListener<object>, IModelNode<ISeFtaModel>
    {
        private readonly ToolboxProject _project;
        private readonly ToolStripMenuItem _deleteMenuItem;
        private readonly ISubscription _subscription;

        /// <summary>
        /// Starts with the fixed text FTA server; the first change notification replaces it with
        /// the model's name.
        /// </summary>
        public SeFtaTreeNode(ToolboxProject project, ISeFtaModel model, IDispatcher dispatcher, IAccessControl accessControl, ICurrentContextService currentContextService, ILogger logger)
            : base("FTA server", accessControl, currentContextService, dispatcher, logger.GetChild("FTA"))
        {
            _project = project;
            Model = model;
            _deleteMenuItem = new ToolStripMenuItem("&Delete")
            {
                Enabled = DeleteCommand.CanExecute(Model)
            };
            _deleteMenuItem.Click += Delete;

            // Uses the Security node type, the same one SecurityTreeNode uses.
            Data = new TreeNodeData(NavTreeNodeType.Security, 1, "FTA server", project);
            ImageIndex = 22;

            _subscription = project.SubscriptionService.GetSubscription<SeFtaTreeNode>(this);
            _subscription.StartListeningTo(model);
        }

        public ISeFtaModel Model { get; private set; }

        public void Close()
        {
            _subscription.Close();
        }

        private ICommand DeleteCommand
        {
            get { return _project.Operations.DeleteFTAsCommand; }
        }

        public override ContextMenuStrip MakeContextMenuStrip()
        {
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Clear();
            ContextMenuStrip.Items.Add(_deleteMenuItem);
            ContextMenuStrip.Opening += OnContextMenuStripOpening;
            return ContextMenuStrip;
        }

        private void OnContextMenuStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Works out the delete entry's state again each time the menu opens, since the first
            // value dates from construction.
            _deleteMenuItem.Enabled = DeleteCommand.CanExecute(Model);
        }

        void IChangeListener<object>.OnChange(object state)
        {
            // Unlike the role and user nodes, there is no Parent check before queuing; the check
            // happens only inside the queued work.
            Dispatcher.BeginInvoke(() =>
            {
                Text = Model.Name;
                // Deletion is detected by the token missing from the repository, not by a flag on
                // the model.
                var deleted = !_project.Repositories.SeFTAs.Contains(Model.Token);
                if (deleted && Parent != null)
                {
                    Parent.Nodes.Remove(this);
                }
            });
        }

        private void Delete(object sender, EventArgs e)
        {
            DeleteCommand.Execute(Model);
        }
    }
}
