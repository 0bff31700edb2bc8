/*
 * Shows a list of ExcelSymbolError entries in a read-only grid that fills the control, with Row,
 * Variable, Field and Message columns. These columns are bound by property name to RowField,
 * VariableField, ErrorField and MessageField. The list arrives through the Errors setter, from the
 * constructor or later.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Excel;

namespace RtuAdmin.App.Excel
{
    public class ExcelErrorControl : UserControl
    {
        private List<ExcelSymbolError> _errs;
        private readonly IContainer components = null;
        private DataGridViewTextBoxColumn FieldCol;
        private DataGridViewTextBoxColumn MessageCol;
        private DataGridViewTextBoxColumn RowNumCol;
        private DataGridViewTextBoxColumn VariableNameCol;
        private DataGridView dataGridView;

        #region Constructors

        public ExcelErrorControl()
        {
            /////////////////////////////////
            // Do not remove.
            // Required for Windows Form Designer support.
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent must run first, because the Errors setter writes to dataGridView,
        /// which stays null until it is created there.
        /// </summary>
        public ExcelErrorControl(List<ExcelSymbolError> errs)
        {
            /////////////////////////////////
            // Do not remove.
            // Required for Windows Form Designer support.
            InitializeComponent();

            Errors = errs;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Write-only: with no getter, the bound list can't be read back through this property.
        /// </summary>
        public List<ExcelSymbolError> Errors
        {
            set
            {
                _errs = value;
                // Binding replaces whatever rows the grid showed before.
                dataGridView.DataSource = _errs;
                Refresh();
            }
        }

        #endregion

        #region Framework Overrides        

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        // This method is required for Windows Form Designer support.
        // Do not change the method contents inside the source code editor.
        private void InitializeComponent()
        {
            dataGridView = new DataGridView();
            RowNumCol = new DataGridViewTextBoxColumn();
            VariableNameCol = new DataGridViewTextBoxColumn();
            FieldCol = new DataGridViewTextBoxColumn();
            MessageCol = new DataGridViewTextBoxColumn();
            ((ISupportInitialize) dataGridView).BeginInit();
            SuspendLayout();
            //
            // dataGridView
            //
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.BackgroundColor = SystemColors.Window;
            dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Columns.AddRange(new DataGridViewColumn[]
            {RowNumCol, VariableNameCol, FieldCol, MessageCol});
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.Location = new System.Drawing.Point(0, 0);
            dataGridView.Name = "dataGridView";
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersVisible = false;
            dataGridView.Size = new System.Drawing.Size(563, 206);
            dataGridView.TabIndex = 0;
            //
            // RowNumCol
            //
            RowNumCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            RowNumCol.DataPropertyName = "RowField";
            RowNumCol.HeaderText = "Row";
            RowNumCol.Name = "RowNumCol";
            RowNumCol.ReadOnly = true;
            RowNumCol.Width = 40;
            //
            // VariableNameCol
            //
            VariableNameCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            VariableNameCol.DataPropertyName = "VariableField";
            VariableNameCol.HeaderText = "Variable";
            VariableNameCol.Name = "VariableNameCol";
            VariableNameCol.ReadOnly = true;
            VariableNameCol.Width = 120;
            //
            // FieldCol
            //
            FieldCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            FieldCol.DataPropertyName = "ErrorField";
            FieldCol.HeaderText = "Field";
            FieldCol.Name = "FieldCol";
            FieldCol.ReadOnly = true;
            FieldCol.Width = 160;
            //
            // MessageCol
            //
            MessageCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            MessageCol.DataPropertyName = "MessageField";
            MessageCol.HeaderText = "Message";
            MessageCol.Name = "MessageCol";
            MessageCol.ReadOnly = true;
            //
            // ExcelErrorControl
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(dataGridView);
            Name = "ExcelErrorControl";
            Size = new System.Drawing.Size(563, 206);
            ((ISupportInitialize) dataGridView).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
