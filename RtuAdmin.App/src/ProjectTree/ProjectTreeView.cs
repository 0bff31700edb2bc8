/*
 * Owns the navigation TreeView. It builds a sorted tree with a root Projects node that holds a
 * backups node, and it offers lookups that walk down from that root to project nodes, RTU nodes
 * and FTA server nodes. The add and remove helpers move the selection, either to the new node or,
 * after a removal, to a neighbour or the project node. RemoveTreeNode must be called on the thread
 * that owns the tree view, which AssertRunningInUiThread checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using NLog;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.PortPassThrus;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.ProjectTree
{
    // All treenodes for projects and their content are added to this viewer.
    public class ProjectTreeView : IProjectTreeView
    {
        private readonly IDispatcher _dispatcher;
        private readonly ILogger _logger;

        private readonly TreeView _treeView;
        private readonly ICurrentContextService _currentContextService;

        #region Construction

        public ProjectTreeView(TreeView treeView, ILogger logger, IAccessControl accessControl, ICurrentContextService currentContextService, IDispatcher dispatcher)
        {
            _treeView = treeView;
            _currentContextService = currentContextService;
            _dispatcher = dispatcher;
            // Log entries from this view go to a child logger named TreeView.
            _logger = logger.GetChild("TreeView");

            // View:
            _treeView.TreeViewNodeSorter = new TreeViewComparer();
            _treeView.LabelEdit = true; // Enables rename when F2 is pressed
            // Sorted keeps children in the order given by the TreeViewComparer set above.
            _treeView.Sorted = true;
            ProjectsNode = new TBTreeNode("Projects", accessControl, _currentContextService, _dispatcher, _logger)
            {
                Name = "Projects",
                ImageIndex = 0,
                SelectedImageIndex = 0
            };
            // The root carries type Root, level 0 and no project.
            var data = new TreeNodeData(NavTreeNodeType.Root, 0, ProjectsNode.Text, null);
            ProjectsNode.Data = data;
            _treeView.Nodes.Add(ProjectsNode);

            _treeView.ShowNodeToolTips = true;

            // The backups node sits beside the project nodes under the root, so loops over
            // ProjectsNode.Nodes filter by node type, as in GetProjectNode, or check for a null
            // project, as in SelectByProjectPath.
            BackupsStoreNode = new BackupsNode(accessControl, _currentContextService, _dispatcher, _logger);
            ProjectsNode.Nodes.Add(BackupsStoreNode);

            _treeView.SelectedNode = ProjectsNode;
        }

        #endregion

        public TBTreeNode ProjectsNode { get; private set; }

        public TBTreeNode CurrentNode
        {
            get
            {
                // Returns null only when the view was built without a TreeView; the cast assumes
                // every node placed in the tree derives from TBTreeNode.
                if (_treeView == null)
                {
                    return null;
                }
                return (TBTreeNode) _treeView.SelectedNode;
            }
            set { _treeView.SelectedNode = value; }
        }

        public TBTreeNode BackupsStoreNode { get; private set; }

        public TreeNode SelectedNode
        {
            get { return _treeView.SelectedNode; }
            set { _treeView.SelectedNode = value; }
        }

        [ExcludeFromCodeCoverage] // because needs the application [as main window has the focus]
        public void AssertRunningInUiThread()
        {
            // InvokeRequired is true when the call comes from a thread other than the one that
            // created the tree view's handle, and then this throws.
            if (_treeView.InvokeRequired)
            {
                throw new RtuAdminException("UI thread required");
            }
        }

        /// <summary>
        /// Searches depth-first for the RTU node with the given id under parentNode, returning null
        /// for a null parent or when nothing matches.
        /// </summary>
        public RtuTreeNode FindRtuNode(TBTreeNode parentNode, int id)
        {
            if (parentNode == null)
            {
                return null;
            }

            for (var child = (TBTreeNode) parentNode.FirstNode; child != null; child = (TBTreeNode) child.NextNode)
            {
                // Only nodes whose exact type is RtuTreeNode are compared. Every other child,
                // including any subclass of RtuTreeNode, is searched recursively, and the children
                // of an RTU node are never visited.
                if (child.GetType() != typeof (RtuTreeNode))
                {
                    var foundDeeperNode = FindRtuNode(child, id);
                    if (foundDeeperNode != null)
                    {
                        return foundDeeperNode;
                    }
                    continue;
                }

                var rtu = (RtuTreeNode) child;
                if (rtu.Rtu.Id == id)
                {
                    return rtu;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the direct children of each project node and returns the first one whose
        /// Model equals the given model, or null.
        /// </summary>
        public IModelNode<ISeFtaModel> GetFtaServerNode(ISeFtaModel model)
        {
            foreach (TreeNode project in ProjectsNode.Nodes)
            {
                foreach (TBTreeNode ftaNode in project.Nodes)
                {
                    var modelNode = ftaNode as IModelNode<ISeFtaModel>;
                    if (modelNode != null && model.Equals(modelNode.Model))
                    {
                        return modelNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike FindRtuNode, this searches just two levels: RTU nodes directly under the project
        /// node and RTU nodes one level inside Group nodes, matched by their Id.
        /// </summary>
        public RtuTreeNode GetRtuNode(IRtu rtu)
        {
            // rtu.Project must be a ToolboxProject or the cast throws; when no project node is
            // found the result is null.
            ProjectTreeNode projectNode = GetProjectNode((ToolboxProject)rtu.Project);
            if (projectNode == null)
            {
                return null;
            }
            foreach (TBTreeNode node in projectNode.Nodes)
            {
                if (node.Data.NodeType == NavTreeNodeType.Group)
                {
                    foreach (TBTreeNode rtuNode in node.Nodes)
                    {
                        if (rtuNode.Id == rtu.Id)
                        {
                            return (RtuTreeNode) rtuNode;
                        }
                    }
                    continue;
                }
                if (node.Data.NodeType == NavTreeNodeType.RTU && node.Id == rtu.Id)
                {
                    return (RtuTreeNode) node;
                }
            }
            return null;
        }

        public void RemoveTreeNode(Rtu rtu)
        {
            AssertRunningInUiThread();
            IProject project = rtu.Project;
            RtuTreeNode node = GetRtuNode(rtu);
            if (node != null)
            {
                // The previous sibling is read before Remove detaches the node. If the removed RTU
                // was the first child of its parent, for example the first RTU in a group, the
                // selection falls back to the project node rather than the group.
                TreeNode prevNode = node.PrevNode;
                node.Remove();
                if (prevNode != null)
                {
                    _treeView.SelectedNode = prevNode;
                }
                else
                {
                    _treeView.SelectedNode = GetProjectNode((ToolboxProject)project);
                }
            }
        }

        public bool SelectByProjectPath(string projectPath)
        {
            foreach (TBTreeNode child in ProjectsNode.Nodes)
            {
                // string.Equals makes an ordinal, case-sensitive match. Only direct children of
                // the root are checked, and the first match is selected.
                if (child.Data.Project != null && child.Data.Project.ProjectPath.Equals(projectPath))
                {
                    _treeView.SelectedNode = child;
                    return true;
                }
            }
            return false;
        }

        public void AddRtu(TBTreeNode parentNode, Rtu rtu)
        {
            // NewRtuTreeNode may return null, and in that case the selection stays as it was.
            var newRtuTreeNode = parentNode.NewRtuTreeNode(rtu);
            if (newRtuTreeNode != null)
            {
                _treeView.SelectedNode = newRtuTreeNode;
            }
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the FOX symbol is defined where
        /// it is called.
        /// </summary>
        [Conditional("FOX")]
        public void AddFTA(TBTreeNode parentNode, ISeFtaModel fta)
        {
            var newFTATreeNode = parentNode.NewFTATreeNode(fta);
            if (newFTATreeNode != null)
            {
                _treeView.SelectedNode = newFTATreeNode;
            }
        }

        public void ExpandAll()
        {
            _treeView.ExpandAll();
        }

        public ProjectTreeNode GetProjectNode(ToolboxProject project)
        {
            foreach (TBTreeNode node in ProjectsNode.Nodes)
            {
                // The node type filter skips the backups node and any other non-project child
                // before the cast.
                if (node.Data.NodeType == NavTreeNodeType.Project)
                {
                    ProjectTreeNode projNode = (ProjectTreeNode) node;
                    ToolboxProject proj = projNode.Data.Project;
                    // Compares projects with ToolboxProject's == operator.
                    if (proj == project)
                    {
                        return projNode;
                    }
                }
            }
            return null;
        }
    }
}
