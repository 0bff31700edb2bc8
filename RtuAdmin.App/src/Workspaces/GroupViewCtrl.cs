/*
 * Lists the RTUs of one project-tree group node in an OutlookGrid, grouped under the node's name
 * and sorted by RTU address, and shows an empty grid with the same visible headers when the group
 * has none. The constructor keeps the node and the current project, builds the grid and sends key
 * presses to a shared key handler. A mouse press on a data row turns the row's RTUID into an Rtu,
 * stores it here and as the project's selected RTU, updates the enabled state of context menu
 * items and refreshes the main form's menus. A right press then shows the menu for that RTU type,
 * and a double click moves the main tree to the RTU's node.
 */
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using OutlookStyleControls;
using Zalnemex.Utilities;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Properties;

namespace RtuAdmin.App.Workspaces
{
    public class GroupViewCtrl : UserControl
    {
        readonly IAccessControl _accessController;
        readonly IKeyHandler _keyHandler;
        /// <summary>
        /// Copy of projects.Current taken in the constructor; SelectRTU reads connection settings
        /// from it, while the rest of the class reads _projects.Current at each use.
        /// </summary>
        readonly ToolboxProject _project;
        readonly ProjectCollection _projects;
        /// <summary>
        /// Group node whose NodeID selects the listed RTUs and whose NodeName fills the GroupName
        /// column.
        /// </summary>
        readonly TreeNodeData _tnd;
        /// <summary>
        /// Both menus are built once in CustomInitialize; SelectRTU resets their item states before
        /// each one is shown.
        /// </summary>
        ContextMenuStrip _contmenuCard;
        ContextMenuStrip _contmenuModule;
        /// <summary>
        /// Last RTU that SelectRTU resolved; a click that misses a row leaves the earlier value in
        /// place.
        /// </summary>
        Rtu _selectedRTU;
        readonly IContainer  components = null;
        OutlookGrid outlookGrid1;

        public GroupViewCtrl(TreeNodeData tnd, ProjectCollection projects, IKeyHandler keyHandler, IAccessControl accessController)
        {
            _projects      = projects;
            _keyHandler    = keyHandler;
            _accessController = accessController;
            _project = projects.Current;
            _tnd = tnd;
            // Must run before CustomInitialize, because outlookGrid1 is created inside
            // InitializeComponent.
            InitializeComponent();

            CustomInitialize();

            outlookGrid1.KeyDown += OnKeyDown;
        }

        /// <summary>
        /// Provides a central handler for this form shortcut keys.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Each key event goes to the injected handler unchanged, so this control defines no
            // shortcuts of its own.
            _keyHandler.OnKeyDown(e);
        }

        void CustomInitialize()
        {
            outlookGrid1.SkinOutlook();
            // Clears the project's selection so no RTU counts as selected until a row of this grid
            // is clicked.
            _projects.Current.Rtus.SelectedRtu = null;
            // One menu per RTU type; outlookGrid1_MouseDown picks between them by the type of the
            // clicked RTU.
            _contmenuModule = _projects.Current.Rtus.MakeRtuContextMenuStrip(RtuTypes.ISAGRAF, _accessController);
            _contmenuCard   = _projects.Current.Rtus.MakeRtuContextMenuStrip(RtuTypes.CARD, _accessController);
            // The layout below expects the result to have the columns RTUID, RTUAddress, Name,
            // RTUType, RTUTypeStr and Image.
            var RTUs = _projects.Current.SelectRTUsForGroup(_tnd.NodeID);
            if (RTUs.Rows.Count > 0)
            {
                RTUs.TableName = "RTUs";
                var newDataColumn = new DataColumn("GroupName", Type.GetType("System.String"));
                // Adding the column with a DefaultValue fills every existing row with the node
                // name, so the grid later groups all rows under a single heading.
                newDataColumn.DefaultValue = _tnd.NodeName;
                RTUs.Columns.Add(newDataColumn);
                //Update the icons
                foreach (DataRow row in RTUs.Rows)
                {
                    // Deleted rows are skipped because reading their fields throws.
                    if (row.RowState != DataRowState.Deleted)
                    {
                        var rtuType = Convert.ToInt32(row["RTUType"]);
                        switch (rtuType)
                        {
                            case (int) RtuTypes.ISAGRAF:
                                // Appends a dot and the numeric status to the row's Image value;
                                // an ISAGRAF row with Image "a" ends up as "a." followed by the
                                // integer of TreeNodeDataStatus.RTU.
                                row["Image"] = row["Image"] + "." + ((int) TreeNodeDataStatus.RTU).ToString();
                                row["RTUTypeStr"]   = ToolboxApplication.Brand.Cp30;
                                break;
                            case (int) RtuTypes.CARD:
                                row["Image"] = row["Image"] + "." + ((int) TreeNodeDataStatus.Card).ToString();
                                row["RTUTypeStr"]   = ToolboxApplication.Brand.G30;
                                break;
                            default:
                                // Any RTUType other than ISAGRAF or CARD gets the Unbuilt suffix
                                // and the label "Unknown".
                                row["Image"] = row["Image"] + "." + ((int) TreeNodeDataStatus.Unbuilt).ToString();
                                row["RTUTypeStr"]   = "Unknown";
                                break;
                        }
                    }
                }
                // BindData takes a DataSet plus a table name, so the table is wrapped in a new
                // set.
                var ds = new DataSet {Tables = {RTUs}};
                // The menu for clicks on the empty grid area comes from the main form's current
                // tree node.
                outlookGrid1.ClearAreaContextMenu = ToolboxApplication.RootForm.CurrentNode.MakeContextMenuStrip();
                outlookGrid1.BindData(ds, "RTUs");
                // The Image column keeps a fixed 30 pixel width; the fill weights 10, 45 and 45
                // below split the remaining width among Number, Name and Type.
                outlookGrid1.Columns["Image"].HeaderText = "";
                outlookGrid1.Columns["Image"].Width = 30;
                outlookGrid1.Columns["Image"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                outlookGrid1.Columns["Image"].Resizable = DataGridViewTriState.False;
                outlookGrid1.Columns["GroupName"].Visible = false;
                outlookGrid1.Columns["GroupName"].HeaderText = "Group";
                outlookGrid1.Columns["RTUID"].Visible = false;
                outlookGrid1.Columns["RTUAddress"].HeaderText = "Number";
                outlookGrid1.Columns["RTUAddress"].FillWeight = 10;
                outlookGrid1.Columns["RTUAddress"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                outlookGrid1.Columns["RTUAddress"].Resizable = DataGridViewTriState.False;
                ((DataGridViewImageColumnHeaderCell)outlookGrid1.Columns["RTUAddress"].HeaderCell).Image = outlookGrid1.imageList1.Images[1];
                outlookGrid1.Columns["Name"].HeaderText = "Name";
                outlookGrid1.Columns["Name"].FillWeight = 45;
                outlookGrid1.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                outlookGrid1.Columns["Name"].Resizable = DataGridViewTriState.False;
                outlookGrid1.Columns["RTUType"].Visible = false;
                outlookGrid1.Columns["RTUTypeStr"].HeaderText = "Type";
                outlookGrid1.Columns["RTUTypeStr"].FillWeight = 45;
                outlookGrid1.Columns["RTUTypeStr"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                outlookGrid1.Columns["RTUTypeStr"].Resizable = DataGridViewTriState.False;
                // Grouping uses the hidden GroupName column and sorting within the group uses
                // RTUAddress; these must be set before Sort is called.
                outlookGrid1.GroupTemplate.Column = outlookGrid1.Columns["GroupName"];
                outlookGrid1.GroupColumn = outlookGrid1.Columns["GroupName"].Index;
                outlookGrid1.SortInGroupColumn = outlookGrid1.Columns["RTUAddress"].Index;
                outlookGrid1.SortDirection = ListSortDirection.Ascending;
                outlookGrid1.Sort();

                // Expands the group so its RTU rows are visible at once.
                outlookGrid1.ExpandAll();
            }
            else
            {
                outlookGrid1.ClearAreaContextMenu = ToolboxApplication.RootForm.CurrentNode.MakeContextMenuStrip();
                // Unbinds the grid, then adds by hand columns with the same headers the bound
                // branch shows, with Number and Type in place of RTUAddress and RTUTypeStr.
                outlookGrid1.BindData(null, null);
                outlookGrid1.Columns.Add("Image", "");
                outlookGrid1.Columns.Add("Number", "Number");
                outlookGrid1.Columns.Add("Name", "Name");
                outlookGrid1.Columns.Add("Type", "Type");
                outlookGrid1.Columns["Image"].Width = 30;
                outlookGrid1.Columns["Image"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                outlookGrid1.Columns["Image"].Resizable = DataGridViewTriState.False;
                var DataGridViewImageColumnHeaderCell1 = new DataGridViewImageColumnHeaderCell();
                DataGridViewImageColumnHeaderCell1.ImageBeforeValue = false;
                DataGridViewImageColumnHeaderCell1.ImagePadding = new Padding(0, 0, 10, 0);
                // The header cell type is set first and then replaced with this instance, which
                // puts the image after the text with 10 pixels of right padding; the Number, Name
                // and Type columns repeat the pattern with their own cells.
                outlookGrid1.Columns["Image"].DefaultHeaderCellType = DataGridViewImageColumnHeaderCell1.GetType();
                outlookGrid1.Columns["Image"].HeaderCell = DataGridViewImageColumnHeaderCell1;
                outlookGrid1.Columns["Image"].HeaderText = "";
                outlookGrid1.Columns["Number"].FillWeight = 10;
                outlookGrid1.Columns["Number"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                outlookGrid1.Columns["Number"].Resizable = DataGridViewTriState.False;
                outlookGrid1.Columns["Number"].DefaultHeaderCellType = DataGridViewImageColumnHeaderCell1.GetType();
                var DataGridViewImageColumnHeaderCell2 = new DataGridViewImageColumnHeaderCell();
                DataGridViewImageColumnHeaderCell2.ImageBeforeValue = false;
                DataGridViewImageColumnHeaderCell2.ImagePadding = new Padding(0, 0, 10, 0);
                outlookGrid1.Columns["Number"].DefaultHeaderCellType = DataGridViewImageColumnHeaderCell2.GetType();
                outlookGrid1.Columns["Number"].HeaderCell = DataGridViewImageColumnHeaderCell2;
                ((DataGridViewImageColumnHeaderCell)outlookGrid1.Columns["Number"].HeaderCell).Image = outlookGrid1.imageList1.Images[1];
                outlookGrid1.Columns["Name"].FillWeight = 45;
                outlookGrid1.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                outlookGrid1.Columns["Name"].Resizable = DataGridViewTriState.False;
                outlookGrid1.Columns["Name"].DefaultHeaderCellType = DataGridViewImageColumnHeaderCell1.GetType();
                var DataGridViewImageColumnHeaderCell3 = new DataGridViewImageColumnHeaderCell();
                DataGridViewImageColumnHeaderCell3.ImageBeforeValue = false;
                DataGridViewImageColumnHeaderCell3.ImagePadding = new Padding(0, 0, 10, 0);
                outlookGrid1.Columns["Name"].DefaultHeaderCellType = DataGridViewImageColumnHeaderCell3.GetType();
                outlookGrid1.Columns["Name"].HeaderCell = DataGridViewImageColumnHeaderCell3;
                outlookGrid1.Columns["Type"].FillWeight = 45;
                outlookGrid1.Columns["Type"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                outlookGrid1.Columns["Type"].Resizable = DataGridViewTriState.False;
                outlookGrid1.Columns["Type"].DefaultHeaderCellType = DataGridViewImageColumnHeaderCell1.GetType();
                var DataGridViewImageColumnHeaderCell4 = new DataGridViewImageColumnHeaderCell();
                DataGridViewImageColumnHeaderCell4.ImageBeforeValue = false;
                DataGridViewImageColumnHeaderCell4.ImagePadding = new Padding(0, 0, 10, 0);
                outlookGrid1.Columns["Type"].DefaultHeaderCellType = DataGridViewImageColumnHeaderCell4.GetType();
                outlookGrid1.Columns["Type"].HeaderCell = DataGridViewImageColumnHeaderCell4;
                // Without a group template no grouping is drawn; Sort is not called because there
                // are no rows.
                outlookGrid1.GroupTemplate = null;
                outlookGrid1.SortInGroupColumn = outlookGrid1.Columns["Number"].Index;
                outlookGrid1.SortDirection = ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Returns true only when the point lies on a non-group row whose RTUID matches an Rtu of
        /// the current project; it then updates both selections and the menus.
        /// </summary>
        bool SelectRTU(MouseEventArgs e)
        {
            // HitTest gives -1 for headers and empty space.
            int currentMouseOverRow = outlookGrid1.HitTest(e.X, e.Y).RowIndex;
            if (currentMouseOverRow != -1)
            {
                var row = (OutlookGridRow) outlookGrid1.Rows[currentMouseOverRow];
                // Group header rows carry no RTU, so pressing one selects nothing.
                if (!row.IsGroupRow)
                {
                    outlookGrid1.Rows[currentMouseOverRow].Selected = true;
                    // The row is selected first so SelectedRows[0] is the pressed row; MultiSelect
                    // is false, so it is the only one.
                    int rtuID = Convert.ToInt32(outlookGrid1.SelectedRows[0].Cells["RTUID"].Value);
                    Rtu rtu = _projects.Current.Rtus.FindRtu(rtuID);
                    if (rtu != null)
                    {
                        _selectedRTU = rtu;
                        _projects.Current.Rtus.SelectedRtu = rtu;
                        var cParms = new ConnectionSetupParams(_project.Database.TblProjectParam);
                        // Download and Upload stay enabled only when the project's connection type
                        // is not None.
                        bool bCommEnabled = cParms.ConnectionType != ConnectionSetupType.None;
                        // New is allowed only while the RTU is not full and IsaGraf is installed.
                        _contmenuModule.Items["New"].Enabled = !rtu.IsFull() && ToolboxApplication.IsaGrafInstalled;
                        ((ToolStripMenuItem) _contmenuModule.Items["Tools"]).DropDownItems["Download"].Enabled  = bCommEnabled;
                        ((ToolStripMenuItem) _contmenuModule.Items["Tools"]).DropDownItems["Upload"].Enabled    = bCommEnabled;
                        ((ToolStripMenuItem) _contmenuModule.Items["Tools"]).DropDownItems["WarmStartRTU"].Enabled = !ToolboxApplication.RootForm.CommunicatingToRTU;
                        _contmenuCard.Items["New"].Enabled = !rtu.IsFull() && ToolboxApplication.IsaGrafInstalled;
                        ((ToolStripMenuItem) _contmenuCard.Items["Tools"]).DropDownItems["Download"].Enabled   = bCommEnabled;
                        ((ToolStripMenuItem) _contmenuCard.Items["Tools"]).DropDownItems["Upload"].Enabled     = bCommEnabled;
                        ((ToolStripMenuItem) _contmenuCard.Items["Tools"]).DropDownItems["WarmStartRTU"].Enabled = !ToolboxApplication.RootForm.CommunicatingToRTU;
                        // Main form menus are refreshed after the project's selected RTU changes,
                        // so they match the new selection.
                        ToolboxApplication.RootForm.SetMenus();
                        return true;
                    }
                }
            }
            // On false neither _selectedRTU nor the project's selection is changed.
            return false;
        }

        void outlookGrid1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (SelectRTU(e))
            {
                // If the tree has no node for the RTU, the double click has no further effect.
                RtuTreeNode rtuNode = ToolboxApplication.RootForm.Presenter.ProjectTreeView.GetRtuNode(_selectedRTU);
                if (rtuNode != null)
                    ToolboxApplication.RootForm.CurrentNode = rtuNode;
            }
        }

        void outlookGrid1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (SelectRTU(e))
                {
                    // Only CARD RTUs get the card menu; all other types, including unknown ones,
                    // get the module menu.
                    if (_selectedRTU.RtuType == RtuTypes.CARD)
                        _contmenuCard.Show(outlookGrid1, e.X, e.Y);
                    else
                        _contmenuModule.Show(outlookGrid1, e.X, e.Y);
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                // A left press only selects; the result is not needed.
                SelectRTU(e);
            }
        }

        #region Component Designer generated code

        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Designer generated code")]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drops the RTU reference so the disposed control no longer holds it.
                _selectedRTU = null;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base Control.Dispose also disposes child controls, which includes the grid.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Designer generated code")]
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Designer generated code")]
        protected void InitializeComponent()
        {
            outlookGrid1 = new OutlookGrid();
            ((System.ComponentModel.ISupportInitialize)(this.outlookGrid1)).BeginInit();
            this.SuspendLayout();

            //
            // outlookGrid1
            //
            this.outlookGrid1.CollapseIcon  = Properties.Resources.outlookGrid1_CollapseIcon;
            this.outlookGrid1.ColumnHeadersHeightSizeMode =  System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.outlookGrid1.Dock          = System.Windows.Forms.DockStyle.Fill;
            this.outlookGrid1.ExpandIcon    = Properties.Resources.outlookGrid1_ExpandIcon;
            this.outlookGrid1.Location      = new System.Drawing.Point(0, 0);
            this.outlookGrid1.MultiSelect   = false;
            this.outlookGrid1.Name          = "outlookGrid1";
            this.outlookGrid1.Size          = new System.Drawing.Size(800, 600);
            this.outlookGrid1.TabIndex      = 0;
            this.outlookGrid1.TabStop       = false;
            this.outlookGrid1.MouseDown     += outlookGrid1_MouseDown;
            this.outlookGrid1.MouseDoubleClick += outlookGrid1_MouseDoubleClick;

            //
            // GroupViewCtrl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
            this.AutoScaleMode       = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.outlookGrid1);
            this.Name = "GroupViewCtrl";
            this.Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(this.outlookGrid1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
