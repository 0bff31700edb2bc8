/*
 * Shows and edits DNP archiving settings in a WinForms user control: a check box turns archiving
 * on, a numeric box holds the retention days, and a grid shows one row per point. The grid is
 * bound to the private list _items, so the grid, the three array getters and the Params getter all
 * read the same rows, and SetSymbols replaces them. The Params setter applies the on flag, then
 * the rows, then the days, while the Params getter builds a fresh SingleDnpArchivingParams from
 * the current state. TheWord relabels the title and the check box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// Edits the archiving settings: an on/off flag, the retention days, and one grid row per DNP
    /// point. Params reads and writes all of them together.
    /// </summary>
    public class DnpArchivingControl : UserControl
    {
        private readonly IContainer components;
        private DataGridViewCheckBoxColumn activeCol;
        private DataGridViewComboBoxColumn calculationCol;
        protected ComboBox cmbModType;
        protected ComboBox cmpModSlot;
        protected ComboBox comboBox1;
        protected ComboBox comboBox2;
        private DataGridView dataGridView;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private CheckBox enableCheck;
        private Panel enableGroup;
        protected GroupBox groupBox1;
        protected GroupBox groupBox2;
        protected Label label1;
        private Label label10;
        protected Label label2;
        protected Label label3;
        protected Label label4;
        protected Label label5;
        protected Label label6;
        private Label label7;
        protected Label label8;
        protected Label label9;
        protected Label moduleSettingsLabel;
        private DataGridViewTextBoxColumn nameCol;
        private NumericUpDown numDaysUpDown;
        protected Label slotLabel;
        protected Label titleLabel;
        protected Label txtModDesc;

        /// <summary>
        /// This list backs the grid, and its order sets the row index i used by the array getters.
        /// It stays one instance and is refilled in place.
        /// </summary>
        private readonly List<DnpArchivingTableItem> _items = new List<DnpArchivingTableItem>();
        /// <summary>
        /// This matches the designer's title text until TheWord is set. Setting it changes only the
        /// two labels, not any archiving value.
        /// </summary>
        private string _theWord = "Hourly";

        public DnpArchivingControl()
        {
            InitializeComponent();

            // Without this, the grid would add a column for every public property of
            // DnpArchivingTableItem. Only the three designer columns, bound by DataPropertyName,
            // are wanted.
            dataGridView.AutoGenerateColumns = false;

            // The designer has already filled these items. Clearing first stops the options from
            // appearing twice.
            calculationCol.Items.Clear();
            calculationCol.Items.AddRange(DnpArchivingTableItem.CalcOptions);


            // The grid starts with this one row. SetSymbols, or the Params setter with non-null
            // Names, replaces it.
            var item = new DnpArchivingTableItem(true, "Fred", 2);
            _items.Add(item);
            dataGridView.DataSource = _items;
        }

        /// <summary>
        /// ActiveValues, CalcOptions and Names are parallel arrays in row order, so index i refers
        /// to the same row in each. An empty list gives empty arrays.
        /// </summary>
        public bool[] ActiveValues
        {
            get
            {
                // Each row's flag goes into a new array, so changing the returned array leaves the
                // rows as they are.
                var items = new bool[_items.Count];
                for (var i = 0; i < items.Length; i++)
                {
                    items[i] = _items[i].Active;
                }
                return items;
            }
        }

        /// <summary>
        /// CheckedChanged fires only when the value changes, so the panel is also set here
        /// directly. DoArchiving leaves it to the event.
        /// </summary>
        public bool ArchivingEnabled
        {
            get { return enableCheck.Checked; }
            set
            {
                enableCheck.Checked = value;
                enableGroup.Enabled = value;
            }
        }

        public int[] CalcOptions
        {
            get
            {
                var items = new int[_items.Count];
                for (var i = 0; i < items.Length; i++)
                {
                    items[i] = _items[i].CalculationOption;
                }
                return items;
            }
        }

        public int Days
        {
            // The designer sets the range to 1 to 10000 with a start value of 7, so the getter
            // returns a whole number in that range.
            get { return (int) numDaysUpDown.Value; }
            // NumericUpDown throws if the value is outside 1..10000.
            set { numDaysUpDown.Value = value; }
        }

        /// <summary>
        /// DoArchiving shares enableCheck with ArchivingEnabled. For example, if the box is already
        /// checked but the panel is disabled, setting DoArchiving to true raises no event and
        /// leaves the panel disabled.
        /// </summary>
        public bool DoArchiving
        {
            get { return enableCheck.Checked; }
            set { enableCheck.Checked = value; }
        }

        public string[] Names
        {
            get
            {
                var items = new string[_items.Count];
                for (var i = 0; i < items.Length; i++)
                {
                    items[i] = _items[i].Name;
                }
                return items;
            }
        }

        public SingleDnpArchivingParams Params
        {
            get
            {
                // Each call returns a new object built from the current rows. The three arrays all
                // come from the same _items list, so their lengths match.
                var p = new SingleDnpArchivingParams();
                p.On = DoArchiving;
                p.Actives.SetArray(ActiveValues);
                p.Days = Days;
                p.Names = Names;
                p.CalcOptions.SetArray(CalcOptions);
                return p;
            }
            set
            {
                ArchivingEnabled = value.On;
                // A null Names keeps the current rows. ActiveItems and CalcOptionItems must be at
                // least as long as Names. If Days throws, On and the rows are already applied.
                if (value.Names != null)
                {
                    var size = value.Names.Length;
                    var dnpSettings = new DnpArchivingTableItem[size];
                    for (var i = 0; i < dnpSettings.Length; i++)
                    {
                        // Row i takes ActiveItems[i], Names[i] and CalcOptionItems[i]. With three
                        // names, rows 0 to 2 are built, and any extra entries in the other two
                        // arrays are ignored.
                        dnpSettings[i] = new DnpArchivingTableItem(value.ActiveItems[i], value.Names[i], value.CalcOptionItems[i]);
                    }
                    SetSymbols(dnpSettings);
                }
                Days = value.Days;
            }
        }

        public string TheWord
        {
            get { return _theWord; }
            // For example, "Daily" gives "Daily Archiving" and "Enable daily archiving". A null
            // value throws at ToLower.
            set
            {
                _theWord = value;
                titleLabel.Text = _theWord + " Archiving";
                enableCheck.Text = "Enable " + _theWord.ToLower() + " archiving";
            }
        }

        /// <summary>
        /// Refills the same list so the grid's DataSource reference stays valid.
        /// </summary>
        public void SetSymbols(DnpArchivingTableItem[] items)
        {
            // A plain List raises no change events, so setting DataSource to null and back makes
            // the grid rebuild its rows from the refilled list.
            _items.Clear();
            _items.AddRange(items);
            dataGridView.DataSource = null;
            dataGridView.DataSource = _items;
        }

        private void enableCheck_CheckedChanged(object sender, EventArgs e)
        {
            // The days box and the grid are enabled or disabled together, whether the user toggles
            // the box or a setter changes it.
            enableGroup.Enabled = enableCheck.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Child controls are released by base.Dispose, and components is disposed only
                // when it is not null.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only enableCheck, enableGroup, titleLabel and label8 are added to this control. The grid
        /// columns activeCol, nameCol and calculationCol bind to properties named Active, Name and
        /// Calculation. Users can't add or delete rows, so the row count changes only through
        /// SetSymbols.
        /// </summary>
        private void InitializeComponent()
        {
            moduleSettingsLabel = new Label();
            cmpModSlot = new ComboBox();
            cmbModType = new ComboBox();
            groupBox2 = new GroupBox();
            txtModDesc = new Label();
            label6 = new Label();
            label9 = new Label();
            slotLabel = new Label();
            label1 = new Label();
            comboBox1 = new ComboBox();
            comboBox2 = new ComboBox();
            groupBox1 = new GroupBox();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            titleLabel = new Label();
            label8 = new Label();
            enableCheck = new CheckBox();
            enableGroup = new Panel();
            dataGridView = new DataGridView();
            activeCol = new DataGridViewCheckBoxColumn();
            nameCol = new DataGridViewTextBoxColumn();
            calculationCol = new DataGridViewComboBoxColumn();
            label10 = new Label();
            numDaysUpDown = new NumericUpDown();
            label7 = new Label();
            dataGridViewCheckBoxColumn1 = new DataGridViewCheckBoxColumn();
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            dataGridViewComboBoxColumn1 = new DataGridViewComboBoxColumn();
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            enableGroup.SuspendLayout();
            ((ISupportInitialize) dataGridView).BeginInit();
            ((ISupportInitialize) numDaysUpDown).BeginInit();
            SuspendLayout();

            moduleSettingsLabel.AutoSize = true;
            moduleSettingsLabel.ForeColor = SystemColors.ActiveCaption;
            moduleSettingsLabel.Location = new Point(10, 10);
            moduleSettingsLabel.Name = "moduleSettingsLabel";
            moduleSettingsLabel.Size = new Size(83, 13);
            moduleSettingsLabel.TabIndex = 21;
            moduleSettingsLabel.Text = "Module Settings";

            cmpModSlot.DropDownStyle = ComboBoxStyle.DropDownList;
            cmpModSlot.FormattingEnabled = true;
            cmpModSlot.Location = new Point(23, 90);
            cmpModSlot.Name = "cmpModSlot";
            cmpModSlot.Size = new Size(110, 21);
            cmpModSlot.TabIndex = 34;

            cmbModType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbModType.FormattingEnabled = true;
            cmbModType.Location = new Point(23, 46);
            cmbModType.Name = "cmbModType";
            cmbModType.Size = new Size(210, 21);
            cmbModType.Sorted = true;
            cmbModType.TabIndex = 33;

            groupBox2.Controls.Add(txtModDesc);
            groupBox2.Location = new Point(23, 128);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(341, 51);
            groupBox2.TabIndex = 32;
            groupBox2.TabStop = false;
            groupBox2.Text = "Description";

            txtModDesc.AutoSize = true;
            txtModDesc.Location = new Point(14, 22);
            txtModDesc.Name = "txtModDesc";
            txtModDesc.Size = new Size(152, 13);
            txtModDesc.TabIndex = 0;
            txtModDesc.Text = "8 channel analog input module";

            label6.BorderStyle = BorderStyle.Fixed3D;
            label6.Location = new Point(85, 16);
            label6.Name = "label6";
            label6.Size = new Size(290, 2);
            label6.TabIndex = 20;

            label9.AutoSize = true;
            label9.Location = new Point(20, 30);
            label9.Name = "label9";
            label9.Size = new Size(34, 13);
            label9.TabIndex = 22;
            label9.Text = "&Type:";

            slotLabel.AutoSize = true;
            slotLabel.Location = new Point(20, 76);
            slotLabel.Name = "slotLabel";
            slotLabel.Size = new Size(28, 13);
            slotLabel.TabIndex = 24;
            slotLabel.Text = "&Slot:";
            slotLabel.TextAlign = ContentAlignment.TopCenter;

            label1.AutoSize = true;
            label1.ForeColor = SystemColors.ActiveCaption;
            label1.Location = new Point(10, 10);
            label1.Name = "label1";
            label1.Size = new Size(83, 13);
            label1.TabIndex = 21;
            label1.Text = "Module Settings";

            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Location = new Point(23, 90);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new Size(110, 21);
            comboBox1.TabIndex = 34;

            comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox2.FormattingEnabled = true;
            comboBox2.Location = new Point(23, 46);
            comboBox2.Name = "comboBox2";
            comboBox2.Size = new Size(210, 21);
            comboBox2.Sorted = true;
            comboBox2.TabIndex = 33;

            groupBox1.Controls.Add(label2);
            groupBox1.Location = new Point(23, 128);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(341, 51);
            groupBox1.TabIndex = 32;
            groupBox1.TabStop = false;
            groupBox1.Text = "Description";

            label2.AutoSize = true;
            label2.Location = new Point(14, 22);
            label2.Name = "label2";
            label2.Size = new Size(152, 13);
            label2.TabIndex = 0;
            label2.Text = "8 channel analog input module";

            label3.BorderStyle = BorderStyle.Fixed3D;
            label3.Location = new Point(85, 16);
            label3.Name = "label3";
            label3.Size = new Size(290, 2);
            label3.TabIndex = 20;

            label4.AutoSize = true;
            label4.Location = new Point(20, 30);
            label4.Name = "label4";
            label4.Size = new Size(34, 13);
            label4.TabIndex = 22;
            label4.Text = "&Type:";

            label5.AutoSize = true;
            label5.Location = new Point(20, 76);
            label5.Name = "label5";
            label5.Size = new Size(28, 13);
            label5.TabIndex = 24;
            label5.Text = "&Slot:";
            label5.TextAlign = ContentAlignment.TopCenter;

            titleLabel.AutoSize = true;
            titleLabel.ForeColor = SystemColors.ActiveCaption;
            titleLabel.Location = new Point(10, 10);
            titleLabel.Name = "titleLabel";
            titleLabel.Size = new Size(84, 13);
            titleLabel.TabIndex = 23;
            titleLabel.Text = "Hourly Archiving";

            label8.BorderStyle = BorderStyle.Fixed3D;
            label8.Location = new Point(80, 17);
            label8.Name = "label8";
            label8.Size = new Size(290, 2);
            label8.TabIndex = 22;

            enableCheck.AutoSize = true;
            enableCheck.ForeColor = SystemColors.ControlText;
            enableCheck.Location = new Point(20, 40);
            enableCheck.Name = "enableCheck";
            enableCheck.Size = new Size(139, 17);
            enableCheck.TabIndex = 24;
            enableCheck.Text = "Enable Hourly Archiving";
            enableCheck.UseVisualStyleBackColor = true;
            enableCheck.CheckedChanged += enableCheck_CheckedChanged;

            enableGroup.Controls.Add(dataGridView);
            enableGroup.Controls.Add(label10);
            enableGroup.Controls.Add(numDaysUpDown);
            enableGroup.Controls.Add(label7);
            enableGroup.Location = new Point(12, 60);
            enableGroup.Name = "enableGroup";
            enableGroup.Size = new Size(362, 305);
            enableGroup.TabIndex = 25;

            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.BackgroundColor = Color.White;
            dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Columns.AddRange(new DataGridViewColumn[] { activeCol, nameCol, calculationCol });
            dataGridView.EditMode = DataGridViewEditMode.EditOnEnter;
            dataGridView.Location = new Point(11, 64);
            dataGridView.MultiSelect = false;
            dataGridView.Name = "dataGridView";
            dataGridView.RowHeadersVisible = false;
            dataGridView.ScrollBars = ScrollBars.Vertical;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.Size = new Size(328, 227);
            dataGridView.TabIndex = 5;

            activeCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            activeCol.DataPropertyName = "Active";
            activeCol.HeaderText = "";
            activeCol.Name = "activeCol";
            activeCol.Width = 32;

            nameCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            nameCol.DataPropertyName = "Name";
            nameCol.HeaderText = "Name";
            nameCol.Name = "nameCol";
            nameCol.ReadOnly = true;
            nameCol.Width = 140;

            calculationCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            calculationCol.DataPropertyName = "Calculation";
            calculationCol.HeaderText = "Calculation";
            calculationCol.Items.AddRange(new object[] { "No calculation", "Value integration", "Last value" });
            calculationCol.Name = "calculationCol";

            label10.AutoSize = true;
            label10.Location = new Point(8, 48);
            label10.Name = "label10";
            label10.Size = new Size(133, 13);
            label10.TabIndex = 3;
            label10.Text = "DNP I/O points to archive:";

            numDaysUpDown.Location = new Point(177, 10);
            numDaysUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numDaysUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numDaysUpDown.Name = "numDaysUpDown";
            numDaysUpDown.Size = new Size(60, 20);
            numDaysUpDown.TabIndex = 1;
            numDaysUpDown.Value = new decimal(new int[] { 7, 0, 0, 0 });

            label7.AutoSize = true;
            label7.Location = new Point(8, 12);
            label7.Name = "label7";
            label7.Size = new Size(163, 13);
            label7.TabIndex = 0;
            label7.Text = "Number of days to retain archive:";

            dataGridViewCheckBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dataGridViewCheckBoxColumn1.DataPropertyName = "Active";
            dataGridViewCheckBoxColumn1.HeaderText = "";
            dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            dataGridViewCheckBoxColumn1.Width = 32;

            dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            dataGridViewTextBoxColumn1.HeaderText = "Name";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            dataGridViewTextBoxColumn1.Width = 140;

            dataGridViewComboBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewComboBoxColumn1.DataPropertyName = "Calculation";
            dataGridViewComboBoxColumn1.HeaderText = "Calculation";
            dataGridViewComboBoxColumn1.Items.AddRange(new object[] { "No calculation", "Value integration", "Last value" });
            dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(enableCheck);
            Controls.Add(enableGroup);
            Controls.Add(titleLabel);
            Controls.Add(label8);
            Name = "DnpArchivingControl";
            Size = new Size(386, 382);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            enableGroup.ResumeLayout(false);
            enableGroup.PerformLayout();
            ((ISupportInitialize) dataGridView).EndInit();
            ((ISupportInitialize) numDaysUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
