/*
 * Shows the protocol types that can still be added to an RTU and hands the user's choice back
 * through SelectedProtocols. The constructor saves the installed list, the RTU and its project,
 * builds the designer controls, and then fills the grid in CustomInitialize. A protocol type is
 * listed only if it is not preinstalled, appears in the brand's protocol list, is not already
 * installed, and is allowed for the RTU's type. The OK button or a double-click on a row reads the
 * hidden type column of the selected rows into SelectedProtocols and sets DialogResult to OK.
 */
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Properties;
using RtuAdmin.App.Utilities;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    ///   Dialog for choosing protocols to add to an RTU.
    /// </summary>
    public class ProtocolConfigDialog : ConfigDialogBase
    {
        private readonly IAccessControl _accessController;
        /// <summary>
        /// CustomInitialize casts each element with (int), so every element must be a boxed
        /// integer; a null or differently typed element throws during construction.
        /// </summary>
        private readonly ArrayList _installedProtocols;
        private readonly ToolboxProject _project;
        private readonly Rtu _rtu;
        private readonly System.ComponentModel.IContainer components = null;

        /// <summary>
        ///   Gets the selected protocols
        /// </summary>
        public readonly System.Collections.Generic.List<RtuProtocolType> SelectedProtocols =
            new System.Collections.Generic.List<RtuProtocolType>();

        private System.Windows.Forms.TabPage GeneralTab;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProtDesc;
        private System.Windows.Forms.DataGridViewImageColumn ProtImage;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProtType;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProtocolName;
        private System.Windows.Forms.DataGridView ProtocolTypeView;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label protocolDescLabel;
        private System.Windows.Forms.TabControl tabControl;

        /// <summary>
        ///   The constructor.
        /// </summary>
        /// <param name = "installedProtocols">the protocols already installed on the RTU</param>
        /// <param name = "rtu">the RTU</param>
        /// <param name = "accessController">the access controller</param>
        public ProtocolConfigDialog(ArrayList installedProtocols, Rtu rtu, IAccessControl accessController)
            : base(accessController)
        {
            _installedProtocols = installedProtocols;
            _rtu = rtu;
            // Throws InvalidCastException if the RTU's project is not a ToolboxProject; the cast
            // is needed because CustomInitialize reads that project's protocol class table.
            _project = (ToolboxProject) _rtu.Project;
            _accessController = accessController;

            // Order matters: CustomInitialize looks up grid columns by name and adds rows, so the
            // designer columns must exist first.
            InitializeComponent();
            CustomInitialize();
        }

        #region IDialogTemplate Members

        /// <summary>
        ///   Gets the OK button component.
        /// </summary>
        protected override Button OkButton
        {
            // Exposes the designer's OK button to the base dialog class.
            get { return okButton; }
        }

        #endregion

        /// <summary>
        ///   AddProtTypeViewRow - adds a protocol row to the grid.
        /// </summary>
        private void AddProtTypeViewRow(bool Use, int Type, String Name, String Desc)
        {
            // Rows are added unless the type is one of the two ToolMux types. Those two are added
            // only when the brand name contains "Toolbox" or developer mode is on. For example,
            // with another brand name and developer mode off, a ToolMuxClient row is silently
            // skipped.
            if (ToolboxApplication.Brand.ApplicationName.Contains("Toolbox") || ToolboxApplication.ShowDeveloper ||
                (Type != (int) RtuProtocolType.ToolMuxClient && Type != (int) RtuProtocolType.ToolMuxServer))
            {
                var imageCell = new DataGridViewImageCell();
                // The 16x16 icon goes in as a bitmap: Mono's grid cannot paint Icon values.
                imageCell.Value = new Icon(Resources.protocolIcon, new Size(16, 16)).ToBitmap();

                var typeCell = new DataGridViewTextBoxCell();
                typeCell.Value = Type.ToString();
                var nameCell = new DataGridViewTextBoxCell();
                nameCell.Value = Name;
                var descCell = new DataGridViewTextBoxCell();
                descCell.Value = Desc;

                // Cells are added in the designer's column order (image, name, type, description),
                // so the lookups by column name elsewhere find the right values.
                var row = new DataGridViewRow();
                row.Cells.Add(imageCell);
                row.Cells.Add(nameCell);
                row.Cells.Add(typeCell);
                row.Cells.Add(descCell);
                ProtocolTypeView.Rows.Add(row);

                imageCell.ReadOnly = true;
                typeCell.ReadOnly = true;
                nameCell.ReadOnly = true;
                descCell.ReadOnly = true;
                // Cleared so each new row starts unselected; CustomInitialize selects a row only
                // after sorting.
                row.Selected = false;
            }
        }

        /// <summary>
        ///   CustomInitialize - fills the grid with the protocols that can be added.
        /// </summary>
        private void CustomInitialize()
        {
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            Text = "Add Protocol"; // This is for the Protocol Add Dialog.
            InitProtDataGridView();
            //.........Load the DataGridView that will display the protocol type information
            const string QrySql = "PreInstalled = 0";
            // The filter string restricts the result to rows whose PreInstalled column is 0.
            DataRow[] drs = _project.ProtocolClass.dtProtClass.Select(QrySql);
            foreach (DataRow dr in drs)
            {
                bool use = true;
                int protType = Convert.ToInt32(dr["ProtocolType"]);
                var protocolType = (RtuProtocolType) protType;
                // The brand's protocol list is matched by integer value, so types outside it never
                // reach the grid.
                if (Array.IndexOf(ToolboxApplication.Brand.Protocols(), protType) >= 0)
                {
                    string protName = Convert.ToString(dr["Name"]);
                    string protDesc = Convert.ToString(dr["Description"]);
                    object preInstalled = dr["PreInstalled"];

                    bool isInstalled = false;
                    // Linear scan of the installed list; one match is enough to exclude this type.
                    foreach (object typeObj in _installedProtocols)
                    {
                        if (protType == (int) typeObj)
                        {
                            isInstalled = true;
                            break;
                        }
                    }
                    // Both conditions must hold: a type already on the RTU, or one not allowed for
                    // its RTU type, gets no row.
                    if (!isInstalled && ProtocolData.CanUseOnRtu(protocolType, _rtu.RtuType))
                    {
                        AddProtTypeViewRow(use, protType, protName, protDesc);
                    }
                } // endif
            }

            // Sorting by name comes after all rows are added, so row 0 is the alphabetically first
            // protocol.
            ProtocolTypeView.Sort(ProtocolTypeView.Columns["ProtocolName"], ListSortDirection.Ascending);
            if (ProtocolTypeView.Rows.Count > 0)
            {
                // Selecting it raises SelectionChanged, which fills the description label; with no
                // rows the label stays empty and nothing is selected.
                ProtocolTypeView.Rows[0].Selected = true;
            }
            // In application read-only mode OK is disabled, and the double-click handler checks
            // this flag, so neither path can accept.
            okButton.Enabled = !ToolboxApplication.ReadOnly;
            if (okButton.Enabled)
            {
                okButton.Focus();
            }

            // Separate from the check above: this follows the user's Write permission and only
            // adds " (Read Only)" to the title here.
            ReadOnlyMode = !AccessController.HasPermission(PermissionID.Write);
            if (ReadOnlyMode)
            {
                Text += " (Read Only)";
            }
        }

        /// <summary>
        ///   InitProtDataGridView - Protocol List DataGridView
        /// </summary>
        private void InitProtDataGridView()
        {
            // The icon column is fixed at 30 pixels and the name column fills the remaining width;
            // the type and description columns are hidden in the designer.
            ProtocolTypeView.Columns["ProtImage"].Width = 30;
            ProtocolTypeView.Columns["ProtImage"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            ProtocolTypeView.Columns["ProtImage"].Resizable = DataGridViewTriState.False;

            ProtocolTypeView.Columns["ProtocolName"].FillWeight = 100.0f;
            ProtocolTypeView.Columns["ProtocolName"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ProtocolTypeView.Columns["ProtocolName"].Resizable = DataGridViewTriState.False;
            ProtocolTypeView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        private void OpenHelp()
        {
            // Both help events open the same topic of the user guide.
            ContextHelp helpDisplay = new ContextHelp(new UserGuide(this, "User Guide.chm"));
            helpDisplay.Show(HelpTopics.AdvancedModeProtocols);
        }

        private void ProtTypeView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // HitTest returns row index -1 for the header or empty grid area, so only a
            // double-click on a row accepts the dialog.
            if (okButton.Enabled && ((ProtocolTypeView.SelectedRows.Count > 0))
                && ProtocolTypeView.HitTest(e.X, e.Y).RowIndex != -1)
            {
                DataGridViewSelectedRowCollection rows = ProtocolTypeView.SelectedRows;
                SelectedProtocols.Clear();
                foreach (DataGridViewRow row in rows)
                {
                    // The cell holds the string written by Type.ToString(), so int.Parse turns it
                    // back into the protocol number.
                    var number = (string) row.Cells["ProtType"].Value;
                    var selectedProtocol = (RtuProtocolType) int.Parse(number);
                    SelectedProtocols.Add(selectedProtocol);
                }
                // Unlike OK, this path never adds a -1 entry, because it requires a selected row.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        ///   Called when the grid's row selection changes.
        /// </summary>
        private void ProtTypeView_SelectionChanged(object sender, EventArgs e)
        {
            if (ProtocolTypeView.SelectedRows.Count > 0)
            {
                // Only the first selected row's description is shown, even when several rows are
                // selected.
                DataGridViewRow row = ProtocolTypeView.SelectedRows[0];
                protocolDescLabel.Text = Convert.ToString(row.Cells["ProtDesc"].Value);
            }
            else
            {
                protocolDescLabel.Text = "";
            }
        }

        private void ProtocolConfigDlg_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            OpenHelp();
        }

        private void ProtocolConfigDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

        /// <summary>
        ///   Handles the OK button click event.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Any earlier entries are cleared, and each selected row adds its type.
            if (ProtocolTypeView.SelectedRows.Count > 0)
            {
                SelectedProtocols.Clear();
                DataGridViewSelectedRowCollection rows = ProtocolTypeView.SelectedRows;
                foreach (DataGridViewRow row in rows)
                {
                    var number = (string) row.Cells["ProtType"].Value;
                    SelectedProtocols.Add((RtuProtocolType) int.Parse(number));
                }
            }
            else
            {
                // With no selection the dialog still closes with OK, and the list gets a single
                // entry of -1 instead of staying empty.
                SelectedProtocols.Add((RtuProtocolType) (-1));
            }
            // Setting DialogResult closes the modal dialog; Cancel gets the same behaviour from
            // the designer's DialogResult setting.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is never assigned, so this branch does nothing; the controls are
                // disposed by the base Dispose.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            tabControl = new System.Windows.Forms.TabControl();
            GeneralTab = new System.Windows.Forms.TabPage();
            ProtocolTypeView = new System.Windows.Forms.DataGridView();
            ProtImage = new System.Windows.Forms.DataGridViewImageColumn();
            ProtocolName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ProtType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ProtDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            groupBox2 = new System.Windows.Forms.GroupBox();
            protocolDescLabel = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            label9 = new System.Windows.Forms.Label();
            tabControl.SuspendLayout();
            GeneralTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (ProtocolTypeView)).BeginInit();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(328, 424);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 10;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.Location = new System.Drawing.Point(247, 424);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 9;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(okButton_Click);
            // 
            // tabControl
            // 
            tabControl.Controls.Add(GeneralTab);
            tabControl.Location = new System.Drawing.Point(9, 10);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new System.Drawing.Size(394, 408);
            tabControl.TabIndex = 8;
            // 
            // GeneralTab
            // 
            GeneralTab.BackColor = System.Drawing.Color.FromArgb(250, 249, 248);
            GeneralTab.Controls.Add(ProtocolTypeView);
            GeneralTab.Controls.Add(groupBox2);
            GeneralTab.Controls.Add(label7);
            GeneralTab.Controls.Add(label9);
            GeneralTab.Location = new System.Drawing.Point(4, 22);
            GeneralTab.Name = "GeneralTab";
            GeneralTab.Padding = new System.Windows.Forms.Padding(3);
            GeneralTab.Size = new System.Drawing.Size(386, 382);
            GeneralTab.TabIndex = 0;
            GeneralTab.Text = "General";
            // 
            // ProtocolTypeView
            // 
            ProtocolTypeView.AllowUserToAddRows = false;
            ProtocolTypeView.AllowUserToDeleteRows = false;
            ProtocolTypeView.AllowUserToResizeColumns = false;
            ProtocolTypeView.AllowUserToResizeRows = false;
            ProtocolTypeView.BackgroundColor = System.Drawing.SystemColors.Window;
            ProtocolTypeView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            ProtocolTypeView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            ProtImage,
            ProtocolName,
            ProtType,
            ProtDesc});
            ProtocolTypeView.GridColor = System.Drawing.SystemColors.ControlLightLight;
            ProtocolTypeView.Location = new System.Drawing.Point(14, 26);
            ProtocolTypeView.Name = "ProtocolTypeView";
            ProtocolTypeView.RowHeadersVisible = false;
            ProtocolTypeView.RowTemplate.Height = 44;
            ProtocolTypeView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            ProtocolTypeView.Size = new System.Drawing.Size(360, 219);
            ProtocolTypeView.TabIndex = 34;
            ProtocolTypeView.SelectionChanged += new System.EventHandler(ProtTypeView_SelectionChanged);
            ProtocolTypeView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(ProtTypeView_MouseDoubleClick);
            // 
            // ProtImage
            // 
            ProtImage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            ProtImage.HeaderText = "";
            ProtImage.Name = "ProtImage";
            ProtImage.ReadOnly = true;
            // 
            // ProtocolName
            // 
            ProtocolName.HeaderText = "Name";
            ProtocolName.Name = "ProtocolName";
            ProtocolName.ReadOnly = true;
            // 
            // ProtType
            // 
            ProtType.HeaderText = "Type";
            ProtType.Name = "ProtType";
            ProtType.ReadOnly = true;
            ProtType.Visible = false;
            // 
            // ProtDesc
            // 
            ProtDesc.HeaderText = "Desc";
            ProtDesc.Name = "ProtDesc";
            ProtDesc.ReadOnly = true;
            ProtDesc.Visible = false;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(protocolDescLabel);
            groupBox2.Location = new System.Drawing.Point(14, 264);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(360, 105);
            groupBox2.TabIndex = 32;
            groupBox2.TabStop = false;
            groupBox2.Text = "Description";
            // 
            // protocolDescLabel
            // 
            protocolDescLabel.AutoSize = true;
            protocolDescLabel.Location = new System.Drawing.Point(14, 22);
            protocolDescLabel.Name = "protocolDescLabel";
            protocolDescLabel.Size = new System.Drawing.Size(0, 13);
            protocolDescLabel.TabIndex = 0;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            label7.Location = new System.Drawing.Point(10, 10);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(54, 13);
            label7.TabIndex = 21;
            label7.Text = "Protocols:";
            label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(20, 30);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(34, 13);
            label9.TabIndex = 22;
            label9.Text = "&Type:";
            // 
            // ProtocolConfigDialog
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(404, 452);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(tabControl);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProtocolConfigDialog";
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Protocol Properties";
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(ProtocolConfigDlg_HelpButtonClicked);
            HelpRequested += new System.Windows.Forms.HelpEventHandler(ProtocolConfigDlg_HelpRequested);
            tabControl.ResumeLayout(false);
            GeneralTab.ResumeLayout(false);
            GeneralTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (ProtocolTypeView)).EndInit();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
