/*
 * Represents a group of RTUs in the project tree, backed by a row in the project's TblGroup table
 * and found by its GroupId. Deleting a group first deletes each RTU the project lists for it, then
 * the group row, then the node. RTU child nodes are created here, get an icon according to RTU
 * type, and can be selected. Rename and Properties both edit the row's Name column and then update
 * the node. The context menu handlers only forward to the public methods or to the root form.
 */
namespace RtuAdmin.App.ProjectTree
    {
    using System;
    using System.Data;
    using System.Windows.Forms;
    using Properties;
    using RtuAdmin.App.Framework;
    using RtuAdmin.App.Framework.Context;
    using RtuAdmin.App.Framework.Security.RBAC;
    using RtuAdmin.App.Utilities;
    using RtuAdmin.App.Utilities.Views;
    using global::Zalnemex.Utilities;
    using global::Zalnemex.Utilities.Logging;
    using Views;

    public class GroupTreeNode : TBTreeNode
        {
        /// <summary>
        /// The logger is a child labelled with the group name, for example "Group(North)".
        /// </summary>
        public GroupTreeNode(string name, IAccessControl accessControl, ICurrentContextService currentContextService, IDispatcher dispatcher, ILogger logger)
            : base(name, accessControl, currentContextService, dispatcher, logger.GetChild(string.Format("Group({0})", name)))
            {
            NoPropertiesDialog = false;
            }

        public override int GroupId
            {
            // The group id is the node data's NodeID, and Id returns the same value.
            get { return Data.NodeID; }
            }

        public override int Id
            {
            get { return GroupId; }
            }

        public void Delete()
            {
            string strFilter;
            DataTable NewTable;
            Rtu rtu;

            // For group 7 the filter is "GroupId = 7". If no row matches, nothing is deleted and
            // the node stays in the tree.
            strFilter = "GroupId = " + GroupId;
            DataRow[] rows = Data.Project.Database.TblGroup.Select(strFilter);
            if (rows.Length <= 0)
                return;

            // Every RTU of the group is deleted before the group row itself.
            NewTable = Data.Project.SelectRTUsForGroup(GroupId);
            foreach (DataRow RowLoop in NewTable.Rows)
                {
                rtu = Data.Project.Rtus.FindRtu(Convert.ToInt32(RowLoop["RTUID"])); //obtain a reference to the RTU object
                Data.Project.Rtus.Delete(rtu);      //remove the RTU
                }
            // DataRow.Delete marks the row as deleted, or removes it outright if it was newly
            // added.
            rows[0].Delete();               //and remove it from the database
            Remove();                       //and from the tree
            }

        public override ContextMenuStrip MakeContextMenuStrip()
            {
            // A new strip is built on each call, ordered as New RTU, Paste, Delete, Rename and
            // Properties, with separators between.
            ContextMenuStrip = new ContextMenuStrip();
            ToolStripMenuItem toolStripMenuItemPaste = new ToolStripMenuItem("&Paste", null, Paste) {Name="Paste"};
            ToolStripSeparator toolStripSeparator2 = new ToolStripSeparator();
            ToolStripMenuItem toolStripMenuItemRTU = new ToolStripMenuItem("New &RTU", Resources.rack, NewRtu);
            ToolStripSeparator toolStripSeparator3 = new ToolStripSeparator();
            ToolStripMenuItem toolStripMenuItemDelete = new ToolStripMenuItem("&Delete", Resources.del, Delete) {Name="Delete"};
            ToolStripMenuItem toolStripMenuItemRename = new ToolStripMenuItem("&Rename", null, Rename);
            ToolStripSeparator toolStripSeparator7 = new ToolStripSeparator();
            ToolStripMenuItem toolStripMenuItemProperties = new ToolStripMenuItem("&Properties", null, OpenProperties);

            ContextMenuStrip.Items.Clear();
            ContextMenuStrip.Items.Add(toolStripMenuItemRTU);
            ContextMenuStrip.Items.Add(toolStripSeparator3);
            ContextMenuStrip.Items.Add(toolStripMenuItemPaste);
            ContextMenuStrip.Items.Add(toolStripSeparator2);
            ContextMenuStrip.Items.Add(toolStripMenuItemDelete);
            ContextMenuStrip.Items.Add(toolStripMenuItemRename);
            ContextMenuStrip.Items.Add(toolStripSeparator7);
            ContextMenuStrip.Items.Add(toolStripMenuItemProperties);
            // Paste is enabled only when the root form holds a copied or cut item.
            toolStripMenuItemPaste.Enabled = (ToolboxApplication.RootForm.Presenter.CopyCutItem != null);
            return ContextMenuStrip;
            }

        /// <summary>
        /// Adds a child RTU node to this GroupTreeNode
        /// </summary>
        public override RtuTreeNode NewRtuTreeNode(Rtu rtu, bool select)
            {
            //make sure we haven't been handed a null object (because RTU Creation 
            //wasn't properly carried out or whatever...
            if (rtu == null)
                {
                // A null RTU produces no node and the caller gets null.
                return null;
                }

            if (select)
                {
                // Clearing the selection first makes the assignment below a real change even when
                // this group was already selected. The new RTU ends up selected.
                TreeView.SelectedNode = null; //just in case...
                }

            var newNode = new RtuTreeNode(rtu, AccessControl, ContextService, Logger, Dispatcher);
            // Kingfisher RTUs use image 3 and Novus RTUs use image 4; other types keep the node's
            // default images.
            switch (rtu.RtuType)
                {
                case RtuTypes.KingfisherRTU:
                    {
                    newNode.ImageIndex = 3;
                    newNode.SelectedImageIndex = 3;
                    break;
                    }
                case RtuTypes.NovusRTU:
                    {
                    newNode.ImageIndex = 4;
                    newNode.SelectedImageIndex = 4;
                    break;
                    }
                }
            // The node data records the RTU type, the RTU id and the node text, and it is attached
            // before the node joins the tree.
            var treeNodeData = new TreeNodeData(NavTreeNodeType.RTU, rtu.Id, newNode.Text, Data.Project);
            newNode.Data = treeNodeData;
            Nodes.Add(newNode);
            //If the boolean we were sent is true, then give it the focus
            if (select)
                {
                TreeView.SelectedNode = newNode;
                }

            Expand();               //Expand the tree to show it
            return newNode;
            }

        public override void OnSelection()
            {
            base.OnSelection();
            // Selecting a group clears the selected device, then raises a focus change that
            // carries only this group's id.
            Data.Project.Rtus.SelectedDevice = null;
            ContextService.OnFocusChanged(new object[] {GroupId});
            }


        /// <summary>
        /// Edits the name through GroupConfigDlg without a list of used names. It updates Text and
        /// NodeName but not Name or the tooltip, and it always reloads the workspace.
        /// </summary>
        public override void OpenProperties()
            {
            String strFilter;
            strFilter = "GroupId = " + GroupId;
            DataRow[] rows = Data.Project.Database.TblGroup.Select(strFilter);
            if (rows.Length > 0)
                {
                var dlg = new GroupConfigDlg(AccessControl);
                dlg.GroupName = Convert.ToString(rows[0]["Name"]);
                if (dlg.ShowDialog() == DialogResult.OK)
                    {
                    rows[0]["Name"] = dlg.GroupName;
                    Text = dlg.GroupName;
                    Data.NodeName = dlg.GroupName;
                    ToolboxApplication.RootForm.ReloadCurrentWorkSpaceCtrl();
                    }
                }
            }

        public void Rename()
            {
            String strFilter;
            strFilter = "GroupId = " + GroupId;
            DataRow[] rows = Data.Project.Database.TblGroup.Select(strFilter);
            if (rows.Length > 0)
                {
                // Rename passes the current name and the project's used group names to RenameForm.
                // It keeps Name equal to Text, refreshes the tooltip, and reloads the workspace
                // only in Project mode.
                var renameForm = new RenameForm((Convert.ToString(rows[0]["Name"])), 50, Data.Project.GetUsedGroupNames());
                if (renameForm.ShowDialog() == DialogResult.OK)
                    {
                    rows[0]["Name"] = renameForm.NewName;
                    Data.NodeName = renameForm.NewName;

                    Text = renameForm.NewName;
                    Name = Text;
                    UpdateToolTip();
                    if (ToolboxApplication.RootForm.MainFormMode == MainFormMode.Project)
                        {
                        ToolboxApplication.RootForm.ReloadCurrentWorkSpaceCtrl();
                        }
                    }
                }
            }

        public override void UpdateToolTip()
            {
            // The tooltip shows Name, which Rename keeps in step with Text.
            ToolTipText = Name;
            }

        /// <summary>
        /// The menu handlers drop the event arguments and call the matching public method or
        /// root-form action.
        /// </summary>
        private void Delete(object sender, EventArgs e)
            {
            Delete();
            }

        private void NewRtu(object sender, EventArgs e)
            {
            ToolboxApplication.RootForm.NewRtu();
            }

        private void OpenProperties(object sender, EventArgs e)
            {
            OpenProperties();
            }

        private void Paste(object sender, EventArgs e)
            {
            ToolboxApplication.RootForm.Paste();
            }

        private void Rename(object sender, EventArgs e)
            {
            Rename();
            }
        }
    }
