namespace RtuAdmin.App
{
    partial class RadioConfigControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.settingsPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pointCombo = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.dialTimeoutLabel = new System.Windows.Forms.Label();
            this.hoppingNumeric = new System.Windows.Forms.NumericUpDown();
            this.destinationNumeric = new System.Windows.Forms.NumericUpDown();
            this.vendorIdNumeric = new System.Windows.Forms.NumericUpDown();
            this.initStringBox = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.settingsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hoppingNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.destinationNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.vendorIdNumeric)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.settingsPanel);
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(361, 356);
            this.groupBox1.TabIndex = 36;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Radio Settings";
            // 
            // settingsPanel
            // 
            this.settingsPanel.Controls.Add(this.label1);
            this.settingsPanel.Controls.Add(this.pointCombo);
            this.settingsPanel.Controls.Add(this.label5);
            this.settingsPanel.Controls.Add(this.label4);
            this.settingsPanel.Controls.Add(this.dialTimeoutLabel);
            this.settingsPanel.Controls.Add(this.hoppingNumeric);
            this.settingsPanel.Controls.Add(this.destinationNumeric);
            this.settingsPanel.Controls.Add(this.vendorIdNumeric);
            this.settingsPanel.Controls.Add(this.initStringBox);
            this.settingsPanel.Location = new System.Drawing.Point(6, 19);
            this.settingsPanel.Name = "settingsPanel";
            this.settingsPanel.Size = new System.Drawing.Size(349, 268);
            this.settingsPanel.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Point to point mode:";
            // 
            // pointCombo
            // 
            this.pointCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pointCombo.FormattingEnabled = true;
            this.pointCombo.Items.AddRange(new object[] {
            "Point to Point",
            "Point to Multi-point"});
            this.pointCombo.Location = new System.Drawing.Point(17, 25);
            this.pointCombo.Name = "pointCombo";
            this.pointCombo.Size = new System.Drawing.Size(160, 21);
            this.pointCombo.TabIndex = 1;
            this.pointCombo.SelectedIndexChanged += new System.EventHandler(this.pointCombo_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 146);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(86, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Hopping pattern:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 100);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(103, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Destination address:";
            // 
            // dialTimeoutLabel
            // 
            this.dialTimeoutLabel.AutoSize = true;
            this.dialTimeoutLabel.Location = new System.Drawing.Point(14, 54);
            this.dialTimeoutLabel.Name = "dialTimeoutLabel";
            this.dialTimeoutLabel.Size = new System.Drawing.Size(55, 13);
            this.dialTimeoutLabel.TabIndex = 7;
            this.dialTimeoutLabel.Text = "Vendor ID";
            // 
            // hoppingNumeric
            // 
            this.hoppingNumeric.Location = new System.Drawing.Point(17, 162);
            this.hoppingNumeric.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.hoppingNumeric.Name = "hoppingNumeric";
            this.hoppingNumeric.Size = new System.Drawing.Size(60, 20);
            this.hoppingNumeric.TabIndex = 5;
            // 
            // destinationNumeric
            // 
            this.destinationNumeric.Location = new System.Drawing.Point(17, 116);
            this.destinationNumeric.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.destinationNumeric.Name = "destinationNumeric";
            this.destinationNumeric.Size = new System.Drawing.Size(60, 20);
            this.destinationNumeric.TabIndex = 4;
            this.destinationNumeric.Value = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            // 
            // vendorIdNumeric
            // 
            this.vendorIdNumeric.Location = new System.Drawing.Point(17, 70);
            this.vendorIdNumeric.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.vendorIdNumeric.Name = "vendorIdNumeric";
            this.vendorIdNumeric.Size = new System.Drawing.Size(60, 20);
            this.vendorIdNumeric.TabIndex = 3;
            this.vendorIdNumeric.Value = new decimal(new int[] {
            22,
            0,
            0,
            0});
            // 
            // initStringBox
            // 
            this.initStringBox.Location = new System.Drawing.Point(127, 245);
            this.initStringBox.MaxLength = 30;
            this.initStringBox.Name = "initStringBox";
            this.initStringBox.ReadOnly = true;
            this.initStringBox.Size = new System.Drawing.Size(219, 20);
            this.initStringBox.TabIndex = 2;
            this.initStringBox.Text = "AT&FTE0V0S0=2&W";
            this.initStringBox.Visible = false;
            // 
            // RadioConfigControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "RadioConfigControl";
            this.Size = new System.Drawing.Size(386, 382);
            this.groupBox1.ResumeLayout(false);
            this.settingsPanel.ResumeLayout(false);
            this.settingsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hoppingNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.destinationNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.vendorIdNumeric)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.NumericUpDown destinationNumeric;
        private System.Windows.Forms.Label dialTimeoutLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown hoppingNumeric;
        private System.Windows.Forms.TextBox initStringBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox pointCombo;
        private System.Windows.Forms.Panel settingsPanel;
        private System.Windows.Forms.NumericUpDown vendorIdNumeric;

    }
}
