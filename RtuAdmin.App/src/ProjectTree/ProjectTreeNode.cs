/*
 * Represents a project at the root of the navigation tree and builds and manages its child nodes:
 * a security node, group nodes, RTU nodes and fault test analysis nodes. New groups are added as
 * rows in the project's group table before their tree nodes are created. RTU nodes go either
 * directly under this node or under the group node whose Id matches the RTU's GroupId. The context
 * menu is rebuilt on each request, with items gated by the EditConfiguration permission.
 * OnSelection refreshes the Paste item and reports the focus change, and most menu handlers pass
 * the command on to the root form.
 */
namespace RtuAdmin.App.ProjectTree
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;

    using RtuAdmin.App.Framework;
    using RtuAdmin.App.Framework.Context;
    using RtuAdmin.App.Framework.ModelLayer.Models;
    using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
    using RtuAdmin.App.Framework.Security.RBAC;
    using RtuAdmin.App.Framework.Synchronisation;
    using RtuAdmin.App.Utilities;
    using RtuAdmin.App.Properties;


    using global::Zalnemex.Utilities.Logging;

    public class ProjectTreeNode : TBTreeNode
    {
        /// <summary>
        /// Used here only to build the security node; the other members reach the project through
        /// Data.Project or Project.
        /// </summary>
        private readonly ToolboxProject _project;

        public ProjectTreeNode(
            string name,
            ToolboxProject project,
            IAccessControl accessControl,
            ICurrentContextService currentContextService,
            IDispatcher dispatcher,
            ILogger logger)
                : base(name, accessControl, currentContextService, dispatcher, logger.GetChild("Project"))
        {
            // Must be assigned before AddSecurityNode runs, because that method passes _project to
            // the SecurityTreeNode.
            _project = project;

            ImageIndex = 1;
            SelectedImageIndex = 1;

            // The chained assignments copy the slot 0 offsets into AnimateX and AnimateY as well.
            _indicatorX[0] = AnimateX = -22;
            _indicatorY[0] = AnimateY = 8;
            _indicatorX[1] = -20;
            _indicatorY[1] = 2;

            // Because it is added in the constructor, the security node is the first child, ahead
            // of any group, RTU or FTA node added later.
            AddSecurityNode();
            NoPropertiesDialog = false;
        }

        /// <summary>
        /// Get the group ID.
        /// For a project node this id fixed.
        /// </summary>
        public override int GroupId
        {
            // Every project node returns the project's default group id, whatever its position in
            // the tree.
            get { return Data.Project.DefaultGroupId; }
        }

        /// <summary>
        /// Security node.
        /// </summary>
        public SecurityTreeNode Security { get; private set; }

        /// <summary>
        /// Add a group node.
        /// </summary>
        public void AddGroup()
        {
            // Selection is cleared while the group is added and set back to this node at the end,
            // so the project node stays selected rather than the new group.
            TreeView.SelectedNode = null;

            // Only Name is set on the new row. The (int) cast on GroupId further down needs the
            // table to have filled that column by the time Rows.Add returns.
            var row = Data.Project.Database.TblGroup.NewRow();
            row["Name"] = GetNewGroupName();
            Data.Project.Database.TblGroup.Rows.Add(row);
            var node = new GroupTreeNode(Convert.ToString(row["Name"]), AccessControl, ContextService, Dispatcher, Logger) 
            {
                ImageIndex = (int) CurrentTreeImage.Groups, 
                SelectedImageIndex = (int) CurrentTreeImage.Groups
            };

            var nodeInformation = new TreeNodeData(NavTreeNodeType.Group, (int) row["GroupId"], node.Text, Data.Project);
            node.Data = nodeInformation;
            Nodes.Add(node);
            TreeView.SelectedNode = this;

            Expand();
        }

        /// <summary>
        /// Draw the node.
        /// </summary>
        /// <param name="e">event arguments.</param>
        public override void Draw(DrawTreeNodeEventArgs e)
        {
            // With no project, or a saved one, slot 1 is cleared before the base class draws the
            // node.
            if ((Project != null) && Project.IsDirty)
            {
                Indicators[1] = Resources.unsaved;
            } 
            else
            {
                Indicators[1] = null;
            }

            base.Draw(e);
        }

        /// <summary>
        /// Generate a menu for the node.
        /// </summary>
        /// <returns>The menu.</returns>
        public override ContextMenuStrip MakeContextMenuStrip()
        {
            RtuAdminProgram.AssertIsRunningInUiThread();
            // A new strip replaces the previous one on every call, so the enabled states reflect
            // the permissions and clipboard at that moment.
            ContextMenuStrip = new ContextMenuStrip();

            // OnSelection looks up the paste item by this key, so the two must stay the same.
            const string PasteMenuName = "Paste";

            var pasteItem = new ToolStripMenuItem("&Paste", null, Paste);
            var newRtuItem = new ToolStripMenuItem("New &RTU", Resources.rack, NewRtu);
            var newGroupItem = new ToolStripMenuItem("New &Group", Resources.group, AddGroup);
            var closeItem = new ToolStripMenuItem("&Close", null, CloseProject);
            var backupItem = new ToolStripMenuItem("&Backup", null, Backup);
            var renameItem = new ToolStripMenuItem("&Rename", null, Rename);
            var propertiesItem = new ToolStripMenuItem("&Properties", null, OpenProperties);
            // This single check gates New RTU, New Group, Rename and Paste. Close, Backup and
            // Properties stay enabled.
            var permissionToDo = this.AccessControl.HasPermission(PermissionID.EditConfiguration);
            pasteItem.Name = PasteMenuName;

            ContextMenuStrip.Items.Clear();
            ContextMenuStrip.Items.Add(newRtuItem);
            ContextMenuStrip.Items.Add(newGroupItem);
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            ContextMenuStrip.Items.Add(pasteItem);
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            ContextMenuStrip.Items.Add(renameItem);
            ContextMenuStrip.Items.Add(closeItem);
            ContextMenuStrip.Items.Add(backupItem);
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            ContextMenuStrip.Items.Add(propertiesItem);

            newRtuItem.Enabled = permissionToDo;
            newGroupItem.Enabled = permissionToDo;
            renameItem.Enabled = permissionToDo;
            // Paste also needs an item that has been copied or cut.
            pasteItem.Enabled = permissionToDo && ToolboxApplication.RootForm.Presenter.CopyCutItem != null;

            return ContextMenuStrip;
        }

        /// <summary>
        /// Add a new fault test analysis subtree.
        /// </summary>
        /// <param name="fta">The fault test analysis model.</param>
        /// <param name="select">
        /// Make this the active node if true.
        /// </param>
        /// <returns>The fault test analysis node.</returns>
        public override SeFtaTreeNode NewFTATreeNode(ISeFtaModel fta, bool select)
        {
            RtuAdminProgram.AssertIsRunningInUiThread();
            // When select is true, selection returns to this project node and not to the new FTA
            // node, unlike NewRtuTreeNode.
            if (select)
            {
                TreeView.SelectedNode = null;
            }

            var node = new SeFtaTreeNode(Data.Project, fta, Dispatcher, AccessControl, ContextService, Logger);
            // FTA nodes are always given id 0.
            var dataInformation = new TreeNodeData(NavTreeNodeType.SeFTA, 0, node.Text, Data.Project);
            node.Data = dataInformation;
            Nodes.Add(node);

            if (select)
            {
                TreeView.SelectedNode = this;
            }

            return node;
        }

        /// <summary>
        /// Add a new RTU subtree.
        /// </summary>
        /// <param name="rtu">The RTU.</param>
        /// <param name="select">
        /// Make this the active node if true.
        /// </param>
        /// <returns>The RTU node.</returns>
        public override RtuTreeNode NewRtuTreeNode(Rtu rtu, bool select)
        {
            RtuAdminProgram.AssertIsRunningInUiThread();
            // An RTU that has no row in the project gets no node, and callers receive null.
            DataRow row = Data.Project.SelectRTU(rtu.Id);
            if (row == null)
            {
                return null;
            }

            if (select)
            {
                TreeView.SelectedNode = null;
            }

            var node = new RtuTreeNode(rtu, AccessControl, ContextService, Logger, Dispatcher);

            // Other RTU types keep the image set by RtuTreeNode.
            if (rtu.RtuType == RtuTypes.Kingfisher)
            {
                node.ImageIndex = (int) CurrentTreeImage.GroupOfRtus;
                node.SelectedImageIndex = (int) CurrentTreeImage.GroupOfRtus;
            } 
            else if (rtu.RtuType == RtuTypes.KingfisherLite)
            {
                node.ImageIndex = (int) CurrentTreeImage.GroupOfKfLites;
                node.SelectedImageIndex = (int)CurrentTreeImage.GroupOfKfLites;
            }

            node.SetLoadStateDisplay();
            var nodeInformation = new TreeNodeData(NavTreeNodeType.RTU, rtu.Id, node.Text, Data.Project);
            node.Data = nodeInformation;

            // An RTU whose group is "None" goes directly under the project. Otherwise only the
            // direct children are searched for a Group node with Id equal to rtu.GroupId, for
            // example 3. If no group matches, the node is returned and selected without being
            // added to the tree.
            if (row["GroupName"].ToString().Equals("None"))
            {
                Nodes.Add(node);
            }
            else
            {
                var tnColl = Nodes;
                if (tnColl != null)
                {
                    foreach (TreeNode tn in tnColl)
                    {
                        if (tn != null)
                        {
                            // Every direct child must be a TBTreeNode, and every Group-typed child
                            // a GroupTreeNode, or these casts throw InvalidCastException.
                            var navData = ((TBTreeNode)tn).Data;
                            if (
                                (navData.NodeType == NavTreeNodeType.Group)
                                && (((GroupTreeNode)tn).Id == rtu.GroupId))
                            {
                                tn.Nodes.Add(node);
                            }
                        }
                    }
                }
            }

            if (select)
            {
                TreeView.SelectedNode = node;
            }

            return node;
        }

        /// <summary>
        /// Open the node properties dialog.
        /// </summary>
        public override void OpenProperties()
        {
            Project.OpenProperties(AccessControl);
        }

        /// <summary>
        /// Called when the node is select.
        /// </summary>
        public override void OnSelection()
        {
            // Without a project, nothing is cleared or reported.
            if (Project == null)
            {
                return;
            }

            Project.Rtus.SelectedDevice = null;
            if (ContextMenuStrip != null)
                {
                    // The copy or cut state may have changed since the menu was built, so the
                    // Paste item is re-evaluated here, but only once a menu exists.
                    ContextMenuStrip.Items["Paste"].Enabled = this.AccessControl.HasPermission(PermissionID.EditConfiguration) && ToolboxApplication.RootForm.Presenter.CopyCutItem != null;
                }

            ContextService.OnFocusChanged(Project);
        }

        private void AddSecurityNode()
        {
            Security = new SecurityTreeNode(_project, Dispatcher, AccessControl, ContextService, Logger);
            Nodes.Add(Security);
        }

        private void Backup(object sender, EventArgs e)
        {
            Data.Project.Backup();
        }

        private void AddGroup(object sender, EventArgs e)
        {
            AddGroup();
        }

        private void CloseProject(object sender, EventArgs e)
        {
            // Capturing the project in a local makes the queued command act on this project even
            // if Data changes before it runs.
            var thisProject = Data.Project;
            thisProject.Enqueue(
                delegate { ToolboxApplication.RootForm.Presenter.AskToSaveAndCloseProject(thisProject); },
                CommandQueuePriority.Normal);
        }

        /// <summary>
        /// Example: the existing names "New Group", "New Group 2" and "New Group 4" give the
        /// suffixes "", " 2" and " 4". Convert.ToInt32 accepts the surrounding whitespace, so the
        /// values are 1, 2 and 4, and the first gap gives "New Group 3".
        /// </summary>
        private string GetNewGroupName()
        {
            var ret = "New Group";
            string selectTxt = "Name like 'New Group%'";
            DataRow[] rows = Data.Project.Database.TblGroup.Select(selectTxt);

            if (rows.Length <= 0)
            {
                return ret;
            }

            var values = new List<int>();
            foreach (DataRow row in rows)
            {
                string name = Convert.ToString(row["Name"]);
                string pad = name.Substring(ret.Length);
                // The bare name counts as number 1, which is why i == 1 maps back to the name
                // without a number.
                if (pad.Equals(""))
                {
                    values.Add(1);
                } 
                else
                {
                    // Suffixes that are not numbers, such as "New Groups", are skipped and do not
                    // block any number.
                    try
                    {
                        int padInt = Convert.ToInt32(pad);
                        values.Add(padInt);
                    } 
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            if (values.Count <= 0)
            {
                return ret;
            }

            values.Sort();
            // The bound of max + 2 means max + 1 is always tried, so a free number is found. For
            // example, the values 1 and 2 give "New Group 3".
            for (int i = 1; i < values[values.Count - 1] + 2; i++)
            {
                if (values.IndexOf(i) == -1)
                {
                    ret = i == 1 ? "New Group" : "New Group " + i;
                    break;
                }
            }

            return ret;
        }

        private void NewFTA(object sender, EventArgs e)
        {}

        /// <summary>
        /// The menu handlers act through the root form rather than on this node directly.
        /// </summary>
        private void NewRtu(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.NewRtu();
        }

        private void OpenProperties(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.OpenProperties();
        }

        private void Paste(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Paste();
        }

        private void Rename(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.Rename();
        }
    }
}
