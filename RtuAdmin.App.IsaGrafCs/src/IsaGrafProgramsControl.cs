/*
 * Shows the program units (POUs) of an ISaGRAF data set in a grid and lets the user add them
 * (created new or imported from a file), remove them, or open them in the external editor. Setup
 * must run first: it stores the data set and the services, then fills the grid. RefreshPouList
 * rebuilds every row from the Pous collection and stores each POU in its row's Tag, and
 * GetSelectedPou reads it back from there. Edit and delete requests are queued on the command
 * queue, while the Add dialog calls NewProgram or ImportProgram directly. Every refresh ends with
 * SetEnabling, which updates the button states through the owning window's dispatcher.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// RefreshPouList reads IsaDataSet and _parentView, so every public method and event handler
    /// here depends on Setup having stored them.
    /// </summary>
    public class IsaGrafProgramsControl : UserControl
    {
        /// <summary>
        /// Programs with these names are never shown in the grid, whatever their case.
        /// </summary>
        public static string[] HIDDENPROGRAMS = new[] {"PreCopy", "PostCopy"};
        /// <summary>
        /// Passed on, together with _rtuLoader, to each program that NewProgram creates from the
        /// Add dialog.
        /// </summary>
        private IFileSecurityWhitelist _fileSecurityWhitelist;
        private IRtuLoader _rtuLoader;
        /// <summary>
        /// Provides the dispatcher that SetEnabling posts to, and is the owner of the save prompt
        /// shown in EditSelectedProgram.
        /// </summary>
        private IOwningWindow _parentView;
        /// <summary>
        /// Receives the edit and delete actions queued by the button and double-click handlers.
        /// </summary>
        private ICommandQueue _commandQueue;
        private readonly System.ComponentModel.IContainer components;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private Button deleteButton;
        private Label descriptionLabel;
        private Button editButton;
        private GroupBox groupBox3;
        private Label label8;
        private DataGridViewTextBoxColumn languageColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private Button newButton;
        private DataGridView pouGrid;
        private DataGridViewTextBoxColumn pouTypeColumn;
        private Label txtProtDesc;

        /// <summary>
        /// Public and replaceable, but Setup normally assigns it; Pous reads through it on every
        /// access.
        /// </summary>
        public IIsaGrafDataSet IsaDataSet;

        public IsaGrafProgramsControl()
        {
            InitializeComponent();
        }

        public IsaGrafPouCollection Pous
        {
            get { return IsaDataSet.Pous; }
        }

        /// <summary>
        /// Does nothing when no row is selected. The POU leaves the collection before its row is
        /// deleted.
        /// </summary>
        public void DeleteSelectedProgram()
        {
            var pou = GetSelectedPou();
            if (pou != null)
            {
                Pous.Remove(pou);
                pou.Delete();
                RefreshPouList();
            }
        }

        public void EditSelectedProgram()
        {
            var pou = GetSelectedPou();

            if (pou != null)
            {
                // Unsaved changes must be saved before the external editor opens. If the user
                // declines, nothing is opened.
                if (IsaDataSet.Changed)
                {
                    if (IsaGrafPropi.AskOpenIsaGraf("Opening ISaGRAF for Program Editing",
                                                    "This RTU has been modified and needs to be saved before\n" +
                                                    "starting ISaGRAF to edit the selected program.\n\n" +
                                                    "Please note that the results of this operation are permanent that\n" +
                                                    "cannot be undone by pressing the Cancel button or even by\n" +
                                                    "not saving the project later\n\n" +
                                                    "Would you like to continue?", _parentView))
                    {
                        // The save cannot be undone later, as the prompt warns. The backup is
                        // queued at Normal priority, not run here.
                        IsaDataSet.Save();
                        IsaDataSet.Backup(CommandQueuePriority.Normal);
                    }
                    else
                        return;
                }
                // Reached either when there were no unsaved changes or after the save and queued
                // backup. SetEnabling then recalculates the buttons.
                pou.OpenForEdit();
                SetEnabling();
            }
        }

        /// <summary>
        /// Returns null when no row is selected. MultiSelect is off, so at most one row can be
        /// selected, and its Tag holds the POU set by RefreshPouList.
        /// </summary>
        public IsaGrafPouBase GetSelectedPou()
        {
            IsaGrafPouBase pou = null;
            var slrows = pouGrid.SelectedRows;

            if (slrows.Count > 0)
            {
                var item = slrows[0];
                pou = (IsaGrafPouBase) item.Tag;
            }
            return pou;
        }

        /// <summary>
        /// A missing file or a language of 0 is ignored silently, with no message.
        /// </summary>
        public void ImportProgram(string path, int lang)
        {
            // File.Exists returns false for a null or empty path, so the Length check is never
            // reached with a null path.
            if (File.Exists(path) && lang != 0 && path.Length > 0)
            {
                // The collection installs the file under the given language. The grid is rebuilt
                // so that the new entry appears if its type and language pass the filter in
                // RefreshPouList.
                Pous.InstallPou(path, lang);
                RefreshPouList();
            }
        }

        /// <summary>
        /// The whitelist and loader are handed to the new IsaGrafProgram rather than taken from the
        /// fields, although newButton_Click passes the stored ones.
        /// </summary>
        public void NewProgram(string name, int lang, IFileSecurityWhitelist fileSecurityWhitelist,
                               IRtuLoader rtuLoader)
        {
            // A language of 0 is ignored. With a nonzero language, a null name throws.
            if (lang != 0 && name.Length > 0)
            {
                var program = new IsaGrafProgram(name, lang, IsaDataSet, fileSecurityWhitelist, rtuLoader);
                // Files are created before the program joins the collection.
                program.CreateFiles();
                Pous.Remove(program);
                Pous.Add(program);
                RefreshPouList();
            }
        }

        public void RefreshPouList()
        {
            pouGrid.Rows.Clear();
            // Blocks the calling thread until the data set leaves the Loading state, checking
            // every 250 ms. The grid has already been cleared, so it stays empty while waiting.
            while (IsaDataSet.LoadState == LoadState.Loading)
            {
                Thread.Sleep(250);
            }

            // The enumerator is non-generic, so each item is cast. Anything that is not an
            // IsaGrafPouBase would throw InvalidCastException here.
            var enumerator = Pous.GetEnumerator();
            bool first = true;
            while (enumerator.MoveNext())
            {
                var isapou = (IsaGrafPouBase) enumerator.Current;

                // Entries whose underlying row has been deleted or detached are still enumerated,
                // so they are skipped here.
                if (isapou.RowState != DataRowState.Deleted &&
                    isapou.RowState != DataRowState.Detached)
                {
                    bool hide = false;
                    foreach (string pou in HIDDENPROGRAMS)
                    {
                        // Names are compared in upper case, so "postcopy" is hidden just like
                        // "PostCopy".
                        if (pou.ToUpper().Equals(isapou.Name.ToUpper()))
                        {
                            hide = true;
                        }
                    }

                    // For example, type 3 with language 7 is listed using SHORTNAMES[7] and
                    // POUNAMES[3], while type 2 with language 6 or type 0 with any language gets
                    // no row.
                    var type = isapou.RefPOUType;
                    var lang = isapou.RefLanguage;

                    // Only types 1 to 5 and languages 0 to 7, excluding 6, are listed; these
                    // values index POUNAMES and SHORTNAMES below. Other entries stay in the
                    // collection but get no row.
                    if (!hide && type >= 1
                        && type <= 5
                        && lang >= 0
                        && lang <= 7
                        && lang != 6)
                    {
                        // Rows.Add(1) appends one empty row and returns its index, which is then
                        // used to fill that row.
                        int index = pouGrid.Rows.Add(1);   
                        DataGridViewRow dgr = pouGrid.Rows[index];
                        // Cells are looked up by the column Name strings set in
                        // InitializeComponent, so renaming those columns breaks these lookups.
                        dgr.Cells["nameColumn"].Value = isapou.Name;
                        dgr.Cells["languageColumn"].Value = IsaGrafPouBase.SHORTNAMES[lang];
                        dgr.Cells["pouTypeColumn"].Value = IsaGrafPouBase.POUNAMES[type];
                        dgr.Tag = isapou;
                        // The first listed row is selected, so edit and delete are enabled
                        // whenever the list is not empty.
                        if (first)
                        {
                            dgr.Selected = true;
                            first = false;
                        }
                    }
                }
            }
            SetEnabling();
        }

        private void SetEnabling()
        {
            // Runs asynchronously through the owning window's dispatcher, so the buttons reflect
            // the selection when the callback runs, not when it was queued.
            _parentView.Dispatcher.BeginInvoke(new Action(() =>
                                                              {
                                                                  // When ISaGRAF is missing, Setup disables the grid
                                                                  // right after RefreshPouList queues this callback.
                                                                  // The callback runs later, sees pouGrid.Enabled as
                                                                  // false, and leaves both buttons disabled.
                                                                  bool enabled = pouGrid.Enabled && pouGrid.SelectedRows.Count > 0;
                                                                  editButton.Enabled = enabled;
                                                                  deleteButton.Enabled = enabled;
                                                              }));
        }

        public void Setup(IIsaGrafDataSet isaData, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader,
                          IOwningWindow parentView, ICommandQueue commandQueue)
        {
            // Only rtuLoader is checked; the other dependencies are stored as given.
            if (rtuLoader == null)
            {
                // Thrown with no message and before any field is assigned, so a failed Setup
                // leaves the control unchanged.
                throw new RtuAdminException();
            }
            IsaDataSet = isaData;
            _fileSecurityWhitelist = fileSecurityWhitelist;
            _rtuLoader = rtuLoader;
            _parentView = parentView;
            _commandQueue = commandQueue;

            RefreshPouList();

            // Runs after the list is filled, so the grid still shows the programs while every
            // control is disabled.
            if (!IsaGrafPropi.IsIsaGrafInstalled())
            {
                // Only the grid and the buttons are disabled, not the control itself, so
                // EnabledChanged does not fire and trigger another refresh.
                pouGrid.Enabled = false;
                editButton.Enabled = false;
                deleteButton.Enabled = false;
                newButton.Enabled = false;
                descriptionLabel.Text = "ISaGRAF not Installed";

            }

        }

        private void IsaGrafProgramsControl_EnabledChanged(object sender, EventArgs e)
        {
            // The list is rebuilt every time the control is enabled or disabled.
            RefreshPouList();
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Button actions go through the command queue at Immediate priority instead of running
            // inside the click handler.
            _commandQueue.Enqueue(this, DeleteSelectedProgram, CommandQueuePriority.Immediate);
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            _commandQueue.Enqueue(this, EditSelectedProgram, CommandQueuePriority.Immediate);
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            //get new parameters from dialog
            var newForm = new IsaGrafNewProgramForm(Pous);
            // Modal. The dialog gets the current Pous collection, and nothing changes unless it
            // returns OK.
            var result = newForm.ShowDialog();
            if (result == DialogResult.OK)
            {
                // New program
                if (newForm.NewSelected)
                {
                    var name = newForm.ProgramName;
                    var lang = newForm.NewLanguage;

                    // Uses the whitelist and loader stored by Setup. NewProgram itself ignores a
                    // language of 0.
                    NewProgram(name, lang, _fileSecurityWhitelist, _rtuLoader);
                }
                else
                {
                    // Import Selected
                    var path = newForm.ImportPath;
                    var lang = newForm.ImportLanguage;

                    // A missing file or a language of 0 from the dialog is ignored by
                    // ImportProgram without any message.
                    ImportProgram(path, lang);
                }
            }
        }

        private void programGrid_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A row index of -1 is the header row, which must not open the editor.
            if (e.RowIndex != -1)
            {
                _commandQueue.Enqueue(this, EditSelectedProgram, CommandQueuePriority.Immediate);

            }
        }
        /// <summary>
        /// Disposes the components container when it is set, then lets the base class release the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates and lays out the child controls and wires the three button Click handlers, the
        /// grid double-click and this control's EnabledChanged. The grid is read-only,
        /// single-select and full-row, which is why GetSelectedPou only reads SelectedRows[0].
        /// </summary>
        protected void InitializeComponent()
        {
            editButton = new System.Windows.Forms.Button();
            newButton = new System.Windows.Forms.Button();
            deleteButton = new System.Windows.Forms.Button();
            pouGrid = new System.Windows.Forms.DataGridView();
            label8 = new System.Windows.Forms.Label();
            groupBox3 = new System.Windows.Forms.GroupBox();
            descriptionLabel = new System.Windows.Forms.Label();
            txtProtDesc = new System.Windows.Forms.Label();
            dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            pouTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            languageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(pouGrid)).BeginInit();
            groupBox3.SuspendLayout();
            this.SuspendLayout();
            editButton.Location = new System.Drawing.Point(262, 256);
            editButton.Name = "editButton";
            editButton.Size = new System.Drawing.Size(110, 23);
            editButton.TabIndex = 4;
            editButton.Text = "Edit...";
            editButton.UseVisualStyleBackColor = true;
            editButton.Click += new System.EventHandler(this.editButton_Click);
            newButton.Location = new System.Drawing.Point(14, 256);
            newButton.Name = "newButton";
            newButton.Size = new System.Drawing.Size(110, 23);
            newButton.TabIndex = 2;
            newButton.Text = "Add...";
            newButton.UseVisualStyleBackColor = true;
            newButton.Click += new System.EventHandler(this.newButton_Click);
            deleteButton.Location = new System.Drawing.Point(138, 256);
            deleteButton.Name = "deleteButton";
            deleteButton.Size = new System.Drawing.Size(110, 23);
            deleteButton.TabIndex = 3;
            deleteButton.Text = "Remove";
            deleteButton.UseVisualStyleBackColor = true;
            deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            pouGrid.AllowUserToAddRows = false;
            pouGrid.AllowUserToDeleteRows = false;
            pouGrid.AllowUserToResizeRows = false;
            pouGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            pouGrid.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            pouGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            pouGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.pouTypeColumn,
            this.languageColumn});
            pouGrid.GridColor = System.Drawing.Color.White;
            pouGrid.Location = new System.Drawing.Point(14, 26);
            pouGrid.MultiSelect = false;
            pouGrid.Name = "pouGrid";
            pouGrid.ReadOnly = true;
            pouGrid.RowHeadersVisible = false;
            pouGrid.RowHeadersWidth = 4;
            pouGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            pouGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            pouGrid.Size = new System.Drawing.Size(358, 213);
            pouGrid.TabIndex = 1;
            pouGrid.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.programGrid_CellMouseDoubleClick);
            label8.AutoSize = true;
            label8.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            label8.Location = new System.Drawing.Point(14, 10);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(54, 13);
            label8.TabIndex = 9;
            label8.Text = "Programs:";
            groupBox3.Controls.Add(this.descriptionLabel);
            groupBox3.Controls.Add(this.txtProtDesc);
            groupBox3.Location = new System.Drawing.Point(14, 286);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(358, 83);
            groupBox3.TabIndex = 10;
            groupBox3.TabStop = false;
            groupBox3.Text = "Description";
            descriptionLabel.AutoSize = true;
            descriptionLabel.Location = new System.Drawing.Point(7, 25);
            descriptionLabel.Name = "descriptionLabel";
            descriptionLabel.Size = new System.Drawing.Size(0, 13);
            descriptionLabel.TabIndex = 2;
            txtProtDesc.AutoSize = true;
            txtProtDesc.Location = new System.Drawing.Point(16, 25);
            txtProtDesc.Name = "txtProtDesc";
            txtProtDesc.Size = new System.Drawing.Size(0, 13);
            txtProtDesc.TabIndex = 1;
            txtProtDesc.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            dataGridViewTextBoxColumn1.FillWeight = 80F;
            dataGridViewTextBoxColumn1.HeaderText = "Name";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            dataGridViewTextBoxColumn1.Width = 190;
            dataGridViewTextBoxColumn2.FillWeight = 20F;
            dataGridViewTextBoxColumn2.HeaderText = "Lang";
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            dataGridViewTextBoxColumn2.ReadOnly = true;
            dataGridViewTextBoxColumn2.Width = 48;
            nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            nameColumn.FillWeight = 189.8477F;
            nameColumn.HeaderText = "Name";
            nameColumn.Name = "nameColumn";
            nameColumn.ReadOnly = true;
            nameColumn.Width = 200;
            pouTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            pouTypeColumn.FillWeight = 4.725106F;
            pouTypeColumn.HeaderText = "Type";
            pouTypeColumn.Name = "pouTypeColumn";
            pouTypeColumn.ReadOnly = true;
            pouTypeColumn.Width = 90;
            languageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            languageColumn.FillWeight = 5.427161F;
            languageColumn.HeaderText = "Language";
            languageColumn.Name = "languageColumn";
            languageColumn.ReadOnly = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.pouGrid);
            this.Controls.Add(this.newButton);
            this.Controls.Add(this.deleteButton);
            this.Name = "IsaGrafProgramsControl";
            this.Size = new System.Drawing.Size(386, 382);
            this.EnabledChanged += new System.EventHandler(this.IsaGrafProgramsControl_EnabledChanged);
            ((System.ComponentModel.ISupportInitialize)(pouGrid)).EndInit();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
