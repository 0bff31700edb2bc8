/*
 * Edits KFProtocolConfig.UpdateRegisterBlockFlags through two radio buttons and a 16-row check
 * table. The top bit (int.MinValue) means update all blocks, and bits 0 to 15 each mark one block,
 * one per row. CustomInitialize decodes the flags into the controls after InitializeComponent has
 * built them, and UpdateConfig encodes the controls back. Edits reach the config only when
 * UpdateConfig is called.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolConfigKFControl : UserControl
    {
        private readonly KFProtocolConfig _conf;
        private System.Windows.Forms.DataGridViewCheckBoxColumn CheckColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RegisterBlockColumn;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.DataGridView registerBlockTable;
        private System.Windows.Forms.Panel unsolicitedEventPanel;
        private System.Windows.Forms.RadioButton updateAll;
        private System.Windows.Forms.RadioButton updateSelected;
        private System.ComponentModel.IContainer components;

        public ProtocolConfigKFControl(KFProtocolConfig conf)
        {
            _conf = conf;
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            // Starting from only the top bit or from zero discards the old flags; each checked row
            // then ORs in its bit, and rows checked under update-all are kept too. For example,
            // update selected with rows 0 and 2 checked gives 1 | 4 = 5.
            _conf.UpdateRegisterBlockFlags = updateAll.Checked ? int.MinValue : 0;
            int val = 1;
            // Assumes exactly 16 rows; users cannot add or delete rows, so the count built by
            // CustomInitialize holds.
            for (int i = 0; i < 16; ++i)
            {
                var row = registerBlockTable.Rows[i];
                var cell = row.Cells[0] as DataGridViewCheckBoxCell;
                // The cast needs a bool, and CustomInitialize gives every check cell one.
                if ((bool)cell.Value)
                {
                    _conf.UpdateRegisterBlockFlags |= val;
                }
                val <<= 1;
            }
        }

        private void CustomInitialize()
        {
            // Selection colours are set to the normal ones, so the selected row is not
            // highlighted.
            registerBlockTable.DefaultCellStyle.SelectionBackColor = registerBlockTable.DefaultCellStyle.BackColor;
            registerBlockTable.DefaultCellStyle.SelectionForeColor = registerBlockTable.DefaultCellStyle.ForeColor;
            // Setting Checked raises the CheckedChanged handlers, which enable or disable the
            // table to match the stored top bit.
            updateAll.Checked = (_conf.UpdateRegisterBlockFlags & int.MinValue) != 0;
            updateSelected.Checked = (_conf.UpdateRegisterBlockFlags & int.MinValue) == 0;
            int val = 1;
            for (int i = 0; i < 16; ++i)
            {
                var crCell = new DataGridViewCheckBoxCell();
                crCell.Value = (_conf.UpdateRegisterBlockFlags & val) != 0 ? true : false;
                var rbcell = new DataGridViewTextBoxCell();
                // Each row names a block of 64 registers; row 1, for example, reads prefix R65 to
                // prefix R128.
                rbcell.Value = ToolboxApplication.Brand.BaseProtocolPrefix + "R" + (i * 64 + 1) + " to " + ToolboxApplication.Brand.BaseProtocolPrefix + "R" + (i * 64 + 64);
                var r = new DataGridViewRow();
                r.Cells.Add(crCell);
                r.Cells.Add(rbcell);
                registerBlockTable.Rows.Add(r);
                val <<= 1;
            }
        }
        /// <summary>
        /// Greys the block names when disabled and makes the selection text follow, so the selected
        /// row does not stay black.
        /// </summary>
        private void EnableDisableTable(bool enabled)
        {
            registerBlockTable.Enabled = enabled;
            RegisterBlockColumn.DefaultCellStyle.ForeColor = enabled ? Color.Black : Color.Gray;
            registerBlockTable.DefaultCellStyle.SelectionForeColor = RegisterBlockColumn.DefaultCellStyle.ForeColor;
        }

        /// <summary>
        /// Both handlers fire when the pair toggles, and both compute the same state: the table is
        /// usable only while update all is off.
        /// </summary>
        private void updateAll_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableDisableTable(!updateAll.Checked);
        }

        private void updateSelected_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableDisableTable(updateSelected.Checked);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected void InitializeComponent()
        {
            label7 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            unsolicitedEventPanel = new System.Windows.Forms.Panel();
            registerBlockTable = new System.Windows.Forms.DataGridView();
            CheckColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            RegisterBlockColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            updateSelected = new System.Windows.Forms.RadioButton();
            updateAll = new System.Windows.Forms.RadioButton();
            unsolicitedEventPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(registerBlockTable)).BeginInit();
            SuspendLayout();
            //
            // label7
            //
            label7.AutoSize = true;
            label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            label7.Location = new System.Drawing.Point(0, 0);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(115, 13);
            label7.TabIndex = 66;
            label7.Text = "Register Block settings";
            label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // label6
            //
            label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            label6.Location = new System.Drawing.Point(77, 6);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(290, 2);
            label6.TabIndex = 65;
            //
            // unsolicitedEventPanel
            //
            unsolicitedEventPanel.Controls.Add(registerBlockTable);
            unsolicitedEventPanel.Controls.Add(updateSelected);
            unsolicitedEventPanel.Controls.Add(updateAll);
            unsolicitedEventPanel.Controls.Add(label7);
            unsolicitedEventPanel.Controls.Add(label6);
            unsolicitedEventPanel.Location = new System.Drawing.Point(10, 10);
            unsolicitedEventPanel.Name = "unsolicitedEventPanel";
            unsolicitedEventPanel.Size = new System.Drawing.Size(370, 403);
            unsolicitedEventPanel.TabIndex = 75;
            //
            // registerBlockTable
            //
            registerBlockTable.AllowUserToAddRows = false;
            registerBlockTable.AllowUserToDeleteRows = false;
            registerBlockTable.AllowUserToResizeColumns = false;
            registerBlockTable.AllowUserToResizeRows = false;
            registerBlockTable.BackgroundColor = System.Drawing.SystemColors.Window;
            registerBlockTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            registerBlockTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { CheckColumn,
                RegisterBlockColumn});
            registerBlockTable.GridColor = System.Drawing.SystemColors.ControlLightLight;
            registerBlockTable.Location = new System.Drawing.Point(14, 82);
            registerBlockTable.MultiSelect = false;
            registerBlockTable.Name = "registerBlockTable";
            registerBlockTable.RowHeadersVisible = false;
            registerBlockTable.RowTemplate.Height = 44;
            registerBlockTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            registerBlockTable.Size = new System.Drawing.Size(337, 245);
            registerBlockTable.TabIndex = 78;
            //
            // CheckColumn
            //
            CheckColumn.HeaderText = "";
            CheckColumn.Name = "CheckColumn";
            CheckColumn.Width = 24;
            //
            // RegisterBlockColumn
            //
            RegisterBlockColumn.HeaderText = "Register Block";
            RegisterBlockColumn.Name = "RegisterBlockColumn";
            RegisterBlockColumn.ReadOnly = true;
            RegisterBlockColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            RegisterBlockColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            RegisterBlockColumn.Width = 293;
            //
            // updateSelected
            //
            updateSelected.AutoSize = true;
            updateSelected.Location = new System.Drawing.Point(12, 49);
            updateSelected.Name = "updateSelected";
            updateSelected.Size = new System.Drawing.Size(174, 17);
            updateSelected.TabIndex = 77;
            updateSelected.TabStop = true;
            updateSelected.Text = "Update selected register blocks";
            updateSelected.UseVisualStyleBackColor = true;
            updateSelected.CheckedChanged += updateSelected_CheckedChanged;
            //
            // updateAll
            //
            updateAll.AutoSize = true;
            updateAll.Location = new System.Drawing.Point(12, 26);
            updateAll.Name = "updateAll";
            updateAll.Size = new System.Drawing.Size(144, 17);
            updateAll.TabIndex = 76;
            updateAll.TabStop = true;
            updateAll.Text = "Update all register blocks";
            updateAll.UseVisualStyleBackColor = true;
            updateAll.CheckedChanged += new System.EventHandler(updateAll_CheckedChanged);
            //
            // ProtocolConfigKFControl
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(250, 249, 248);
            Controls.Add(unsolicitedEventPanel);
            Name = "ProtocolConfigKFControl";
            Size = new System.Drawing.Size(385, 380);
            Tag = "Events";
            unsolicitedEventPanel.ResumeLayout(false);
            unsolicitedEventPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(registerBlockTable)).EndInit();
            ResumeLayout(false);
        }
    }
}
