namespace RtuAdmin.App.Protocols
{
    partial class DnpSlaveEventControl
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
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.enableUnsolicitedCheck = new System.Windows.Forms.CheckBox();
            this.reportingGroup = new System.Windows.Forms.GroupBox();
            this.class3ReportingCheck = new System.Windows.Forms.CheckBox();
            this.class2ReportingCheck = new System.Windows.Forms.CheckBox();
            this.class1ReportingCheck = new System.Windows.Forms.CheckBox();
            this.unsolicitedPanel = new System.Windows.Forms.Panel();
            this.addressesTextBox = new RtuAdmin.App.Utilities.MultiNumberTextBox();
            this.unsolicitedEventPanel = new System.Windows.Forms.Panel();
            this.limitEventQueuingCheck = new System.Windows.Forms.CheckBox();
            this.eventBufferPanel = new System.Windows.Forms.Panel();
            this.updateStaticValuesCheck = new System.Windows.Forms.CheckBox();
            this.eventBufferNumeric = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.reportingGroup.SuspendLayout();
            this.unsolicitedPanel.SuspendLayout();
            this.unsolicitedEventPanel.SuspendLayout();
            this.eventBufferPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventBufferNumeric)).BeginInit();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label7.Location = new System.Drawing.Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(128, 13);
            this.label7.TabIndex = 66;
            this.label7.Text = "Unsolicited event settings";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label6
            // 
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Location = new System.Drawing.Point(87, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(290, 2);
            this.label6.TabIndex = 65;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(20, 40);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(126, 13);
            this.label10.TabIndex = 63;
            this.label10.Text = "DNP3 Master Addresses:";
            // 
            // enableUnsolicitedCheck
            // 
            this.enableUnsolicitedCheck.AutoSize = true;
            this.enableUnsolicitedCheck.Location = new System.Drawing.Point(23, 110);
            this.enableUnsolicitedCheck.Name = "enableUnsolicitedCheck";
            this.enableUnsolicitedCheck.Size = new System.Drawing.Size(156, 17);
            this.enableUnsolicitedCheck.TabIndex = 71;
            this.enableUnsolicitedCheck.Text = "Enable unsolicited reporting";
            this.enableUnsolicitedCheck.UseVisualStyleBackColor = true;
            this.enableUnsolicitedCheck.CheckedChanged += new System.EventHandler(this.enableUnsolicitedCheck_CheckedChanged);
            // 
            // reportingGroup
            // 
            this.reportingGroup.Controls.Add(this.class3ReportingCheck);
            this.reportingGroup.Controls.Add(this.class2ReportingCheck);
            this.reportingGroup.Controls.Add(this.class1ReportingCheck);
            this.reportingGroup.Location = new System.Drawing.Point(0, 8);
            this.reportingGroup.Name = "reportingGroup";
            this.reportingGroup.Size = new System.Drawing.Size(337, 90);
            this.reportingGroup.TabIndex = 73;
            this.reportingGroup.TabStop = false;
            this.reportingGroup.Text = "Unsolicited reporting permitted:";
            // 
            // class3ReportingCheck
            // 
            this.class3ReportingCheck.AutoSize = true;
            this.class3ReportingCheck.Checked = true;
            this.class3ReportingCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.class3ReportingCheck.Location = new System.Drawing.Point(19, 65);
            this.class3ReportingCheck.Name = "class3ReportingCheck";
            this.class3ReportingCheck.Size = new System.Drawing.Size(60, 17);
            this.class3ReportingCheck.TabIndex = 2;
            this.class3ReportingCheck.Text = "Class 3";
            this.class3ReportingCheck.UseVisualStyleBackColor = true;
            // 
            // class2ReportingCheck
            // 
            this.class2ReportingCheck.AutoSize = true;
            this.class2ReportingCheck.Checked = true;
            this.class2ReportingCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.class2ReportingCheck.Location = new System.Drawing.Point(19, 42);
            this.class2ReportingCheck.Name = "class2ReportingCheck";
            this.class2ReportingCheck.Size = new System.Drawing.Size(60, 17);
            this.class2ReportingCheck.TabIndex = 1;
            this.class2ReportingCheck.Text = "Class 2";
            this.class2ReportingCheck.UseVisualStyleBackColor = true;
            // 
            // class1ReportingCheck
            // 
            this.class1ReportingCheck.AutoSize = true;
            this.class1ReportingCheck.Checked = true;
            this.class1ReportingCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.class1ReportingCheck.Location = new System.Drawing.Point(19, 19);
            this.class1ReportingCheck.Name = "class1ReportingCheck";
            this.class1ReportingCheck.Size = new System.Drawing.Size(60, 17);
            this.class1ReportingCheck.TabIndex = 0;
            this.class1ReportingCheck.Text = "Class 1";
            this.class1ReportingCheck.UseVisualStyleBackColor = true;
            // 
            // unsolicitedPanel
            // 
            this.unsolicitedPanel.Controls.Add(this.reportingGroup);
            this.unsolicitedPanel.Location = new System.Drawing.Point(20, 133);
            this.unsolicitedPanel.Name = "unsolicitedPanel";
            this.unsolicitedPanel.Size = new System.Drawing.Size(345, 98);
            this.unsolicitedPanel.TabIndex = 74;
            // 
            // addressesTextBox
            // 
            this.addressesTextBox.AllowDash = false;
            this.addressesTextBox.Location = new System.Drawing.Point(23, 56);
            this.addressesTextBox.MaxNums = ((uint)(16u));
            this.addressesTextBox.Name = "addressesTextBox";
            this.addressesTextBox.Size = new System.Drawing.Size(200, 20);
            this.addressesTextBox.TabIndex = 74;
            this.addressesTextBox.Text = "1";
            // 
            // unsolicitedEventPanel
            // 
            this.unsolicitedEventPanel.Controls.Add(this.limitEventQueuingCheck);
            this.unsolicitedEventPanel.Controls.Add(this.addressesTextBox);
            this.unsolicitedEventPanel.Controls.Add(this.label10);
            this.unsolicitedEventPanel.Controls.Add(this.label7);
            this.unsolicitedEventPanel.Controls.Add(this.unsolicitedPanel);
            this.unsolicitedEventPanel.Controls.Add(this.label6);
            this.unsolicitedEventPanel.Controls.Add(this.enableUnsolicitedCheck);
            this.unsolicitedEventPanel.Location = new System.Drawing.Point(0, 0);
            this.unsolicitedEventPanel.Name = "unsolicitedEventPanel";
            this.unsolicitedEventPanel.Size = new System.Drawing.Size(370, 238);
            this.unsolicitedEventPanel.TabIndex = 75;
            // 
            // limitEventQueuingCheck
            // 
            this.limitEventQueuingCheck.AutoSize = true;
            this.limitEventQueuingCheck.Location = new System.Drawing.Point(23, 87);
            this.limitEventQueuingCheck.Name = "limitEventQueuingCheck";
            this.limitEventQueuingCheck.Size = new System.Drawing.Size(317, 17);
            this.limitEventQueuingCheck.TabIndex = 75;
            this.limitEventQueuingCheck.Text = "Limit event reporting to only DNP3 master addresses specified";
            this.limitEventQueuingCheck.UseVisualStyleBackColor = true;
            // 
            // eventBufferPanel
            // 
            this.eventBufferPanel.Controls.Add(this.updateStaticValuesCheck);
            this.eventBufferPanel.Controls.Add(this.eventBufferNumeric);
            this.eventBufferPanel.Controls.Add(this.label3);
            this.eventBufferPanel.Controls.Add(this.label1);
            this.eventBufferPanel.Controls.Add(this.label2);
            this.eventBufferPanel.Location = new System.Drawing.Point(0, 244);
            this.eventBufferPanel.Name = "eventBufferPanel";
            this.eventBufferPanel.Size = new System.Drawing.Size(372, 107);
            this.eventBufferPanel.TabIndex = 76;
            // 
            // updateStaticValuesCheck
            // 
            this.updateStaticValuesCheck.AutoSize = true;
            this.updateStaticValuesCheck.Checked = true;
            this.updateStaticValuesCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.updateStaticValuesCheck.Location = new System.Drawing.Point(26, 84);
            this.updateStaticValuesCheck.Name = "updateStaticValuesCheck";
            this.updateStaticValuesCheck.Size = new System.Drawing.Size(206, 17);
            this.updateStaticValuesCheck.TabIndex = 3;
            this.updateStaticValuesCheck.Text = "Update static points with event values";
            this.updateStaticValuesCheck.UseVisualStyleBackColor = true;
            // 
            // eventBufferNumeric
            // 
            this.eventBufferNumeric.Location = new System.Drawing.Point(26, 46);
            this.eventBufferNumeric.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.eventBufferNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.eventBufferNumeric.Name = "eventBufferNumeric";
            this.eventBufferNumeric.Size = new System.Drawing.Size(120, 20);
            this.eventBufferNumeric.TabIndex = 70;
            this.eventBufferNumeric.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 13);
            this.label3.TabIndex = 69;
            this.label3.Text = "Event buffer:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label1.Location = new System.Drawing.Point(10, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 68;
            this.label1.Text = "Event settings";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(77, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(290, 2);
            this.label2.TabIndex = 67;
            // 
            // DnpSlaveEventControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(248)))));
            this.Controls.Add(this.eventBufferPanel);
            this.Controls.Add(this.unsolicitedEventPanel);
            this.Name = "DnpSlaveEventControl";
            this.Size = new System.Drawing.Size(385, 380);
            this.Tag = "Events";
            this.reportingGroup.ResumeLayout(false);
            this.reportingGroup.PerformLayout();
            this.unsolicitedPanel.ResumeLayout(false);
            this.unsolicitedEventPanel.ResumeLayout(false);
            this.unsolicitedEventPanel.PerformLayout();
            this.eventBufferPanel.ResumeLayout(false);
            this.eventBufferPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventBufferNumeric)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label10;
        private RtuAdmin.App.Utilities.MultiNumberTextBox addressesTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown eventBufferNumeric;
        private System.Windows.Forms.CheckBox enableUnsolicitedCheck;
        private System.Windows.Forms.GroupBox reportingGroup;
        private System.Windows.Forms.CheckBox class3ReportingCheck;
        private System.Windows.Forms.CheckBox class2ReportingCheck;
        private System.Windows.Forms.CheckBox class1ReportingCheck;
        private System.Windows.Forms.Panel unsolicitedPanel;
        private System.Windows.Forms.Panel unsolicitedEventPanel;
        private System.Windows.Forms.Panel eventBufferPanel;
        private System.Windows.Forms.CheckBox updateStaticValuesCheck;
        private System.Windows.Forms.CheckBox limitEventQueuingCheck;
    }
}
