/*
 * Lists the RTUs routed through the processor of a given RTU, taken from the project's network
 * list table. The constructor builds the column layout of _statisticTable once. All or Retrieve
 * stores the matching network rows in _routingRows. CreateDisplayRows then rebuilds the table with
 * one row per stored RTUID. Refresh rebuilds from the stored rows without querying again. Only the
 * RTUID value is copied into each row.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using RtuAdmin.App.Utilities;

    /// <summary>
    /// Dialog showing communication statistics for the RTUs routed through a processor
    /// </summary>
    public class DetailedStatisticsForm : Form
    {
        /// <summary>
        /// _RTU
        /// </summary>
        private readonly Rtu _rtu;

        /// <summary>
        /// _routing rows
        /// </summary>
        private DataRow[] _routingRows;

        /// <summary>
        /// _statistic table
        /// </summary>
        private readonly DataTable _statisticTable = new DataTable("Stats");

        private readonly IContainer components;
        /// <summary>
        /// Fill sizing makes this column take whatever grid width the fixed-width columns leave
        /// over.
        /// </summary>
        private DataGridViewTextBoxColumn Percent;
        private Button allButton;
        private Button closeButton;
        private DataGridViewTextBoxColumn failureColumn;
        private Label label1;
        private Label label11;
        private Button okButton;
        private Panel panel1;
        private DataGridViewTextBoxColumn portColumn;
        private Button refreshButton;
        private Button retrieveButton;
        private DataGridViewTextBoxColumn rtuidColumn;
        /// <summary>
        /// Its AllowedChars limit input to digits, spaces and commas, which are exactly the
        /// characters GetRequestedRoutingRows splits and parses.
        /// </summary>
        private LimitedTextBox rtusBox;
        private DataGridView statGrid;
        private DataGridViewTextBoxColumn successColumn;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private DataGridViewTextBoxColumn totalColumn;

        /// <summary>
        /// Initializes a new instance of the DetailedStatisticsForm class
        /// </summary>
        public DetailedStatisticsForm()
        {

            InitializeComponent();
            // Runs once per instance. A second call would try to add columns whose names already
            // exist, and DataTable would throw.
            InitStatisticsDatabase();
            // Set after InitializeComponent, so the executable's associated icon replaces the
            // resource icon assigned there.
            Icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
        }

        /// <summary>
        /// Specialized constructor
        /// </summary>
        /// <param name="rtu">RTU</param>
        public DetailedStatisticsForm(Rtu rtu)
        {

            InitializeComponent();
            InitStatisticsDatabase();
            // The All and Retrieve handlers read _rtu.Project and _rtu.ProcessorId, and only this
            // constructor sets _rtu.
            _rtu = rtu;
            Icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
        }

        #region Methods

        /// <summary>
        /// Creates Display Rows
        /// </summary>
        private void CreateDisplayRows()
        {
            // Refresh stays disabled until All or Retrieve has filled _routingRows, because this
            // method iterates that array.
            refreshButton.Enabled = true;
            // Each fetch replaces the previous rows rather than appending to them.
            _statisticTable.Rows.Clear();
            
            // Rows keep the order of _routingRows. That is RTUID order after All, and the order
            // typed in the text box after Retrieve.
            foreach (DataRow dr in _routingRows)
            {
                var newRow = _statisticTable.NewRow();
                // The other columns of the new row (Via, Port, Total, Success, Errors, Percent)
                // are left as DBNull.
                newRow["RTUID"] = dr["RTUID"];
                _statisticTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Inits Statistics Database
        /// </summary>
        private void InitStatisticsDatabase()
        {
            // The grid columns bind to these names through DataPropertyName, so renaming one here
            // means renaming it there as well.
            _statisticTable.Columns.Add("RTUID", typeof(int));
            // Every column except RTUID is typed as string, so any figures placed in them are
            // stored as text.
            _statisticTable.Columns.Add("Via", typeof(string));
            _statisticTable.Columns.Add("Port", typeof(string));
            _statisticTable.Columns.Add("Total", typeof(string));
            _statisticTable.Columns.Add("Success", typeof(string));
            _statisticTable.Columns.Add("Errors", typeof(string));
            _statisticTable.Columns.Add("Percent", typeof(string));
        }

        /// <summary>
        /// All button _click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void allButton_Click(object sender, EventArgs e)
        {
            // Ignores the text box and takes every current row routed through this processor.
            _routingRows = GetAllRoutingRows();
            CreateDisplayRows();
        }

        /// <summary>
        /// Refresh button click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        void refreshButton_Click(object sender, EventArgs e)
        {
            CreateDisplayRows();
        }

        /// <summary>
        ///  Retrieve button _click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void retrieveButton_Click(object sender, EventArgs e)
        {
            // For example, "2,9" where only RTU 9 routes through this processor yields a single
            // row.
            _routingRows = GetRequestedRoutingRows();
            CreateDisplayRows();
        }

        /// <summary>
        /// Gets All Routing Rows
        /// </summary>
        /// <returns>array of data rows</returns>
        protected DataRow[] GetAllRoutingRows()
        {
            // Only current rows are returned, so rows deleted but not yet accepted drop out.
            // Results are sorted by RTUID.
            return _rtu.Project.Database.TblNetworkList.Select("ProcessorID=" + _rtu.ProcessorId, "RTUID", DataViewRowState.CurrentRows);
        }

        /// <summary>
        /// Gets Requested Routing Rows
        /// </summary>
        /// <returns>array of data rows</returns>
        protected DataRow[] GetRequestedRoutingRows()
        {
            string rstr = rtusBox.Text;
            // Consecutive separators give empty tokens that TryParse rejects, so "3, 7" splits to
            // "3", "", "7" and yields RTUs 3 and 7.
            string[] ids = rstr.Split(" ,".ToCharArray());
            // One slot per token is an upper bound on matches; count tracks how many slots are
            // filled.
            DataRow[] rows = new DataRow[ids.Length];
            // count also gives the index of the next free slot in rows.
            int count = 0;
            for (int i = 0; i < ids.Length; i++)
            {
                int rtuId;
                // Empty tokens and values outside the int range, such as "99999999999", fail to
                // parse and are skipped.
                if (!int.TryParse(ids[i], out rtuId))
                {
                    continue;
                }
                // The table is queried once per numeric token. rtuId comes from int.TryParse, so
                // only a plain integer is added to the filter text.
                DataRow[] foundRows = _rtu.Project.Database.TblNetworkList.Select("ProcessorID=" + _rtu.ProcessorId + " AND RTUID=" + rtuId, "RTUID", DataViewRowState.CurrentRows);
                // Only the first match per ID is kept, and IDs not routed through this processor
                // are dropped. A repeated ID such as "5,5" gives two rows.
                if (foundRows.Length > 0)
                {
                    rows[count] = foundRows[0];
                    count++;
                }
            }
            // Copies just the filled slots, so the returned array has no null entries.
            DataRow[] frows = new DataRow[count];
            // With no matches, count is 0 and an empty array is returned. CreateDisplayRows then
            // just clears the table.
            for (int i = 0; i < count; i++)
            {
                frows[i] = rows[i];
            }
            return frows;
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when disposing managed resources, not on a finalizer
            // pass.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// statGrid is anchored on all four sides, so it resizes with its tab page. okButton is the
        /// AcceptButton and has DialogResult.OK, so Enter closes the dialog with OK. TopMost and
        /// CenterParent keep the dialog above its owner and centred on it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DetailedStatisticsForm));
            this.rtusBox = new LimitedTextBox();
            this.label1 = new Label();
            this.panel1 = new Panel();
            this.allButton = new Button();
            this.retrieveButton = new Button();
            this.statGrid = new DataGridView();
            this.closeButton = new Button();
            this.refreshButton = new Button();
            this.tabControl1 = new TabControl();
            this.tabPage2 = new TabPage();
            this.okButton = new Button();
            this.label11 = new Label();
            this.rtuidColumn = new DataGridViewTextBoxColumn();
            this.portColumn = new DataGridViewTextBoxColumn();
            this.totalColumn = new DataGridViewTextBoxColumn();
            this.successColumn = new DataGridViewTextBoxColumn();
            this.failureColumn = new DataGridViewTextBoxColumn();
            this.Percent = new DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.statGrid)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtusBox
            // 
            this.rtusBox.AllowedChars = "0123456789 ,";
            this.rtusBox.Location = new Point(44, 3);
            this.rtusBox.Name = "rtusBox";
            this.rtusBox.Size = new Size(132, 20);
            this.rtusBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(38, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "RTUs:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.allButton);
            this.panel1.Controls.Add(this.retrieveButton);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.rtusBox);
            this.panel1.Location = new Point(14, 36);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(350, 30);
            this.panel1.TabIndex = 2;
            // 
            // allButton
            // 
            this.allButton.Location = new Point(263, 1);
            this.allButton.Name = "allButton";
            this.allButton.Size = new Size(75, 23);
            this.allButton.TabIndex = 3;
            this.allButton.Text = "All";
            this.allButton.UseVisualStyleBackColor = true;
            this.allButton.Click += new EventHandler(this.allButton_Click);
            // 
            // retrieveButton
            // 
            this.retrieveButton.Location = new Point(182, 1);
            this.retrieveButton.Name = "retrieveButton";
            this.retrieveButton.Size = new Size(75, 23);
            this.retrieveButton.TabIndex = 2;
            this.retrieveButton.Text = "Retrieve";
            this.retrieveButton.UseVisualStyleBackColor = true;
            this.retrieveButton.Click += new EventHandler(this.retrieveButton_Click);
            // 
            // statGrid
            // 
            this.statGrid.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.statGrid.BackgroundColor = SystemColors.ActiveCaptionText;
            this.statGrid.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.statGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.statGrid.Columns.AddRange(new DataGridViewColumn[] {
                this.rtuidColumn,
                this.portColumn,
                this.totalColumn,
                this.successColumn,
                this.failureColumn,
                this.Percent});
            this.statGrid.Location = new Point(14, 72);
            this.statGrid.Name = "statGrid";
            this.statGrid.RowHeadersVisible = false;
            this.statGrid.Size = new Size(360, 269);
            this.statGrid.TabIndex = 3;
            // 
            // closeButton
            // 
            this.closeButton.Location = new Point(545, 381);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.TabIndex = 4;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // refreshButton
            // 
            this.refreshButton.Enabled = false;
            this.refreshButton.Location = new Point(264, 347);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new Size(110, 23);
            this.refreshButton.TabIndex = 39;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new EventHandler(this.refreshButton_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new Point(10, 10);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(394, 408);
            this.tabControl1.TabIndex = 7;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.refreshButton);
            this.tabPage2.Controls.Add(this.statGrid);
            this.tabPage2.Controls.Add(this.panel1);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(386, 382);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "General";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(328, 424);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = SystemColors.Highlight;
            this.label11.Location = new Point(7, 10);
            this.label11.Name = "label11";
            this.label11.Size = new Size(52, 13);
            this.label11.TabIndex = 40;
            this.label11.Text = "Statistics:";
            // 
            // rtuidColumn
            // 
            this.rtuidColumn.DataPropertyName = "RTUID";
            this.rtuidColumn.HeaderText = "RTU";
            this.rtuidColumn.Name = "rtuidColumn";
            this.rtuidColumn.ReadOnly = true;
            this.rtuidColumn.Width = 40;
            // 
            // portColumn
            // 
            this.portColumn.DataPropertyName = "Port";
            this.portColumn.HeaderText = "Port/Via";
            this.portColumn.Name = "portColumn";
            this.portColumn.ReadOnly = true;
            this.portColumn.Width = 132;
            // 
            // totalColumn
            // 
            this.totalColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.totalColumn.DataPropertyName = "Total";
            this.totalColumn.HeaderText = "Total";
            this.totalColumn.Name = "totalColumn";
            this.totalColumn.ReadOnly = true;
            this.totalColumn.Width = 50;
            // 
            // successColumn
            // 
            this.successColumn.DataPropertyName = "Success";
            this.successColumn.HeaderText = "Success";
            this.successColumn.Name = "successColumn";
            this.successColumn.ReadOnly = true;
            this.successColumn.Width = 50;
            // 
            // failureColumn
            // 
            this.failureColumn.DataPropertyName = "Errors";
            this.failureColumn.HeaderText = "Failure";
            this.failureColumn.Name = "failureColumn";
            this.failureColumn.ReadOnly = true;
            this.failureColumn.Width = 50;
            // 
            // Percent
            // 
            this.Percent.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Percent.DataPropertyName = "Percent";
            this.Percent.HeaderText = "%";
            this.Percent.Name = "Percent";
            this.Percent.ReadOnly = true;
            // 
            // DetailedStatisticsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(412, 456);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.closeButton);
            this.HelpButton = false;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DetailedStatisticsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "RTU Statistics";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.statGrid)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
