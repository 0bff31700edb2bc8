/*
 * Shows the current project's RTUs in an Outlook-style grid, grouped by group name and sorted by
 * RTU number. Construction builds the grid once from the project's RTU table, or lays out empty
 * header columns when there are none. Mouse clicks hit-test the grid, make the clicked RTU the
 * project's selected RTU, and rebuild its context menu with items enabled by RTU state, connection
 * type and application state. A double-click then moves the main form to that RTU's tree node, and
 * key presses go to the shared key handler.
 */
namespace RtuAdmin.App.Workspaces
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    using OutlookStyleControls;

    using Properties;

    using global::Zalnemex.Utilities;
    using global::Zalnemex.Utilities.Logging;
    using Framework;
    using Framework.Security.RBAC;
    using Utilities;

    public class RtuWorkspace : UserControl
    {
        readonly IAccessControl _accessController;
        readonly IKeyHandler _keyHandler;
        readonly ILogger _logger;
        readonly ToolboxProject _project;
        readonly ProjectCollection _projects;
        ContextMenuStrip _contmenu;
        Rtu _selectedRTU;

        public RtuWorkspace(ProjectCollection projects,
                            IKeyHandler keyHandler,
                            IAccessControl accessController,
                            ILogger logger)
        {
            _projects = projects;
            _keyHandler = keyHandler;
            _accessController = accessController;
            _logger = logger.GetChild("RTUs");

            // Fixed at construction and later used for connection parameters, while RTU lookups
            // read _projects.Current each time.
            _project = projects.Current;
            // InitializeComponent must run first because it creates outlookGrid1, which
            // CustomInitialize configures.
            InitializeComponent();
            CustomInitialize();

            outlookGrid1.KeyDown += OnKeyDown;
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            _keyHandler.OnKeyDown(e);
        }

        void CustomInitialize()
        {
            outlookGrid1.SkinOutlook();
            
            // With no current project the grid stays unbound and gets no columns.
            if (_projects.Current != null)
            {
                // Clears any RTU left selected from earlier, so menus don't act on it before a row
                // is clicked here.
                _projects.Current.Rtus.SelectedRtu = null;

                // Placeholder menu for no RTU type; SelectRTU replaces it with one for the clicked
                // RTU's type.
                _contmenu = _projects.Current.Rtus.MakeRtuContextMenuStrip(RtuTypes.RtuTypeNone, _accessController);
                var rtusDataTable = _projects.Current.SelectRTUs();

                if (rtusDataTable.Rows.Count > 0)
                {
                    // This name must match the table name passed to BindData below.
                    rtusDataTable.TableName = "RTUs";

                    foreach (var rtu in rtusDataTable.Rows)
                    {
                        var row = (DataRow) rtu;

                        // Blank group names become "None", so these rows still form a named group
                        // when grouped by GroupName.
                        if (row["GroupName"].ToString().Equals(""))
                            row["GroupName"] = "None";

                        // Each row's Image value gets a suffix and a display type chosen by type
                        // code: for an Image value of 7, code 0 gives "7.12" and the Cp30 brand
                        // name, 1 gives "7.3" and G30, and any other code gives "7.2" and
                        // "Unknown".
                        int rtuType = Convert.ToInt32(row["RTUType"]);

                        switch (rtuType)
                        {
                            case 0:
                                row["Image"] = row["Image"] + "." + 12;
                                row["RTUTypeStr"] = ToolboxApplication.Brand.Cp30;
                                break;
                            case 1:
                                row["Image"] = row["Image"] + "." + 3;
                                row["RTUTypeStr"] = ToolboxApplication.Brand.G30;
                                break;
                            default:
                                row["Image"] = row["Image"] + "." + 2;
                                row["RTUTypeStr"] = "Unknown";
                                break;
                        }
                    }

                    var tableDataSet = new DataSet();
                    // A DataTable can belong to only one DataSet, so this Add throws if the table
                    // already belongs to another.
                    tableDataSet.Tables.Add(rtusDataTable);

                    outlookGrid1.ClearAreaContextMenu = ToolboxApplication.RootForm.CurrentNode.MakeContextMenuStrip();

                    outlookGrid1.BindData(tableDataSet, "RTUs");
                    // Image stays at a fixed 30 pixels, while the fill columns share the remaining
                    // width by fill weight 10:45:45, so Number gets a tenth.
                    outlookGrid1.Columns["Image"].HeaderText = "";
                    outlookGrid1.Columns["Image"].Width = 30;
                    outlookGrid1.Columns["Image"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

                    // GroupName and RTUID are hidden but kept, because grouping uses GroupName and
                    // SelectRTU reads RTUID.
                    outlookGrid1.Columns["GroupName"].Visible = false;
                    outlookGrid1.Columns["GroupName"].HeaderText = "Group";
                    outlookGrid1.Columns["RTUID"].Visible = false;

                    outlookGrid1.Columns["RTUAddress"].HeaderText = "Number";
                    outlookGrid1.Columns["RTUAddress"].FillWeight = 10;
                    outlookGrid1.Columns["RTUAddress"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    ((DataGridViewImageColumnHeaderCell) (outlookGrid1.Columns["RTUAddress"].HeaderCell)).Image = outlookGrid1.imageList1.Images[1];

                    outlookGrid1.Columns["Name"].HeaderText = "Name";
                    outlookGrid1.Columns["Name"].FillWeight = 45;
                    outlookGrid1.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    outlookGrid1.Columns["RTUType"].Visible = false;

                    outlookGrid1.Columns["RTUTypeStr"].HeaderText = "Type";
                    outlookGrid1.Columns["RTUTypeStr"].FillWeight = 45;
                    outlookGrid1.Columns["RTUTypeStr"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                    // Groups rows by GroupName, sorts within each group by RTUAddress ascending,
                    // then shows every group expanded.
                    outlookGrid1.GroupTemplate.Column = outlookGrid1.Columns["GroupName"];
                    outlookGrid1.GroupColumn = outlookGrid1.Columns["GroupName"].Index;
                    outlookGrid1.SortInGroupColumn = outlookGrid1.Columns["RTUAddress"].Index;
                    outlookGrid1.SortDirection = ListSortDirection.Ascending;
                    outlookGrid1.Sort();
                    outlookGrid1.ExpandAll();
                }
                else
                {
                    outlookGrid1.ClearAreaContextMenu = ToolboxApplication.RootForm.CurrentNode.MakeContextMenuStrip();

                    // With no RTUs, four unbound columns are added so the header still shows;
                    // there is no RTUID column, but there are also no data rows to click.
                    outlookGrid1.BindData(null, null);
                    outlookGrid1.Columns.Add("Image", "");
                    outlookGrid1.Columns.Add("Number", "Number");
                    outlookGrid1.Columns.Add("Name", "Name");
                    outlookGrid1.Columns.Add("Type", "Type");

                    outlookGrid1.Columns["Image"].Width = 30;

                    outlookGrid1.Columns["Image"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    // Places the header image after the text, with 10 pixels of right padding.
                    var cell = new DataGridViewImageColumnHeaderCell {ImageBeforeValue = false, ImagePadding = new Padding(0, 0, 10, 0)};
                    outlookGrid1.Columns["Image"].DefaultHeaderCellType = cell.GetType();

                    outlookGrid1.Columns["Image"].HeaderCell = cell;
                    outlookGrid1.Columns["Image"].HeaderText = "";

                    outlookGrid1.Columns["Number"].FillWeight = 10;
                    outlookGrid1.Columns["Number"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    outlookGrid1.Columns["Number"].DefaultHeaderCellType = cell.GetType();

                    DataGridViewImageColumnHeaderCell cell2 = new DataGridViewImageColumnHeaderCell();
                    cell2.ImageBeforeValue = false;
                    cell2.ImagePadding = new Padding(0, 0, 10, 0);
                    outlookGrid1.Columns["Number"].DefaultHeaderCellType = cell2.GetType();
                    outlookGrid1.Columns["Number"].HeaderCell = cell2;
                    ((DataGridViewImageColumnHeaderCell)(outlookGrid1.Columns["Number"].HeaderCell)).Image = outlookGrid1.imageList1.Images[1];

                    outlookGrid1.Columns["Name"].FillWeight = 45;
                    outlookGrid1.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    outlookGrid1.Columns["Name"].DefaultHeaderCellType = cell.GetType();

                    DataGridViewImageColumnHeaderCell cell3 = new DataGridViewImageColumnHeaderCell();
                    cell3.ImageBeforeValue = false;
                    cell3.ImagePadding = new Padding(0, 0, 10, 0);
                    outlookGrid1.Columns["Name"].DefaultHeaderCellType = cell3.GetType();
                    outlookGrid1.Columns["Name"].HeaderCell = cell3;

                    outlookGrid1.Columns["Type"].FillWeight = 45;
                    outlookGrid1.Columns["Type"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    outlookGrid1.Columns["Type"].DefaultHeaderCellType = cell.GetType();

                    DataGridViewImageColumnHeaderCell cell4 = new DataGridViewImageColumnHeaderCell();
                    cell4.ImageBeforeValue = false;
                    cell4.ImagePadding = new Padding(0, 0, 10, 0);
                    outlookGrid1.Columns["Type"].DefaultHeaderCellType = cell4.GetType();
                    outlookGrid1.Columns["Type"].HeaderCell = cell4;
                    
                    // No grouping here, and these sort settings are only stored, since Sort is not
                    // called.
                    outlookGrid1.GroupTemplate = null;
                    outlookGrid1.SortInGroupColumn = outlookGrid1.Columns["Number"].Index;
                    outlookGrid1.SortDirection = ListSortDirection.Ascending;
                }
            }
        }

        /// <summary>
        /// Builds a menu with a single New RTU item that calls NewRtu, enabled only when the
        /// ISaGRAF flag is set.
        /// </summary>
        private ContextMenuStrip MakeClearAreaMenu()
        {
            var menu = new ContextMenuStrip();
            var newRtuItem = new ToolStripMenuItem("&New RTU", Properties.Resources.rack, NewRtu) { Name = "newRtu" };
            menu.Items.Add(newRtuItem);
            newRtuItem.Enabled = ToolboxApplication.IsaGrafInstalled;
            return menu;
        }

        void NewRtu(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.NewRtu();
        }

        /// <summary>
        /// Returns true only when the click lands on a non-group row whose RTUID matches a known
        /// RTU. It then updates the selection and rebuilds the context menu. A miss, a group row or
        /// an unknown id changes no state except the grid's row selection.
        /// </summary>
        private bool SelectRTU(MouseEventArgs e)
        {
            // HitTest gives -1 for clicks outside any row, such as on headers or empty space.
            int rowIndex = outlookGrid1.HitTest(e.X, e.Y).RowIndex;

            if (rowIndex != -1)
            {
                var gridRow = (OutlookGridRow) outlookGrid1.Rows[rowIndex];

                if (!gridRow.IsGroupRow)
                {
                    outlookGrid1.Rows[rowIndex].Selected = true;
                    // MultiSelect is off, so SelectedRows[0] is the row just selected.
                    int rowId = Convert.ToInt32(outlookGrid1.SelectedRows[0].Cells["RTUID"].Value);
                    var rtu = _projects.Current.Rtus.FindRtu(rowId);

                    if (rtu != null)
                    {
                        _selectedRTU = rtu;
                        _projects.Current.Rtus.SelectedRtu = rtu;
                        _contmenu = _projects.Current.Rtus.MakeRtuContextMenuStrip(_selectedRTU.RtuType, _accessController );

                        var connparams = new ConnectionSetupParams(_project.Database.TblProjectParam);
                        // Every connection type except Direct counts as modem-based.
                        bool modembased = !(connparams.ConnectionType == ConnectionSetupType.Direct);

                        // New needs room in the RTU and the ISaGRAF flag; Download needs a modem
                        // connection, Upload also needs the flag, and warm start is blocked while
                        // the main form is talking to an RTU.
                        _contmenu.Items["New"].Enabled = !rtu.IsFull() && ToolboxApplication.IsaGrafInstalled;

                        ((ToolStripMenuItem) _contmenu.Items["Tools"]).DropDownItems["Download"].Enabled = modembased;
                        ((ToolStripMenuItem) _contmenu.Items["Tools"]).DropDownItems["Upload"].Enabled = modembased && ToolboxApplication.IsaGrafInstalled;
                        ((ToolStripMenuItem) _contmenu.Items["Tools"]).DropDownItems["WarmStartRTU"].Enabled = !ToolboxApplication.RootForm.CommunicatingToRTU;
                        // Lets the main form refresh its own menus for the new selection.
                        ToolboxApplication.RootForm.SetMenus();
                        return true;
                    }
                }
            }

            return false;
        }

        private void outlookGrid1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (SelectRTU(e))
            {
                // No navigation happens when the tree has no node for this RTU.
                var node = ToolboxApplication.RootForm.Presenter.ProjectTreeView.GetRtuNode(_selectedRTU);
                if (node != null)
                {
                    ToolboxApplication.RootForm.CurrentNode = node;
                }
            }
        }

        /// <summary>
        /// A right-click opens the menu only when an RTU was hit, a left-click just selects, and
        /// other buttons are ignored.
        /// </summary>
        private void outlookGrid1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (SelectRTU(e))
                {
                    _contmenu.Show(outlookGrid1, e.X, e.Y);
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                SelectRTU(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drops the reference to the selected RTU when disposing.
                _selectedRTU = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        OutlookGrid outlookGrid1;
        IContainer components;

        /// <summary>
        /// Creates the grid, docks it to fill the control, turns off multi-select, which SelectRTU
        /// relies on, and wires the mouse handlers.
        /// </summary>
        protected void InitializeComponent()
        {
            outlookGrid1 = new OutlookGrid();
            ((System.ComponentModel.ISupportInitialize)(outlookGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // outlookGrid1
            // 
            outlookGrid1.CollapseIcon = global::RtuAdmin.App.Properties.Resources.outlookGrid1_CollapseIcon;
            outlookGrid1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            outlookGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            outlookGrid1.ExpandIcon = global::RtuAdmin.App.Properties.Resources.outlookGrid1_ExpandIcon;
            outlookGrid1.Location = new System.Drawing.Point(0, 0);
            outlookGrid1.MultiSelect = false;
            outlookGrid1.Name = "outlookGrid1";
            outlookGrid1.Size = new System.Drawing.Size(800, 600);
            outlookGrid1.TabIndex = 0;
            outlookGrid1.TabStop = false;
            outlookGrid1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.outlookGrid1_MouseDown);
            outlookGrid1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.outlookGrid1_MouseDoubleClick);
            // 
            // RTUViewCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(outlookGrid1);
            this.Name = "RTUViewCtrl";
            this.Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(outlookGrid1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
