using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace RtuAdmin.App.Views
{
    public partial class AdvancedRedundancyDialog
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        ///     Clean up any resources being used.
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

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.generalTab = new TabPage();
            this.label3 = new Label();
            this.label4 = new Label();
            this.eventCyclesNumeric = new NumericUpDown();
            this.symbolCyclesNumeric = new NumericUpDown();
            this.label2 = new Label();
            this.label1 = new Label();
            this.ignoreDnpCheck = new CheckBox();
            this.ignoreModbusCheck = new CheckBox();
            this.tabControl.SuspendLayout();
            this.generalTab.SuspendLayout();
            ((ISupportInitialize) (this.eventCyclesNumeric)).BeginInit();
            ((ISupportInitialize) (this.symbolCyclesNumeric)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.generalTab);
            // 
            // okButton
            // 
            this.okButton.Click += this.okButton_Click;
            // 
            // generalTab
            // 
            this.generalTab.Controls.Add(this.label3);
            this.generalTab.Controls.Add(this.label4);
            this.generalTab.Controls.Add(this.eventCyclesNumeric);
            this.generalTab.Controls.Add(this.symbolCyclesNumeric);
            this.generalTab.Controls.Add(this.label2);
            this.generalTab.Controls.Add(this.label1);
            this.generalTab.Controls.Add(this.ignoreDnpCheck);
            this.generalTab.Controls.Add(this.ignoreModbusCheck);
            this.generalTab.Location = new System.Drawing.Point(4, 22);
            this.generalTab.Name = "generalTab";
            this.generalTab.Size = new System.Drawing.Size(386, 382);
            this.generalTab.TabIndex = 0;
            this.generalTab.Text = "General";
            this.generalTab.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label3.Location = new System.Drawing.Point(10, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(146, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Redundancy Synchronisation";
            // 
            // label4
            // 
            this.label4.BorderStyle = BorderStyle.Fixed3D;
            this.label4.Location = new System.Drawing.Point(44, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(330, 2);
            this.label4.TabIndex = 14;
            // 
            // eventCyclesNumeric
            // 
            this.eventCyclesNumeric.Location = new System.Drawing.Point(23, 102);
            this.eventCyclesNumeric.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.eventCyclesNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.eventCyclesNumeric.Name = "eventCyclesNumeric";
            this.eventCyclesNumeric.Size = new System.Drawing.Size(90, 20);
            this.eventCyclesNumeric.TabIndex = 18;
            this.eventCyclesNumeric.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // symbolCyclesNumeric
            // 
            this.symbolCyclesNumeric.Location = new System.Drawing.Point(23, 56);
            this.symbolCyclesNumeric.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.symbolCyclesNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.symbolCyclesNumeric.Name = "symbolCyclesNumeric";
            this.symbolCyclesNumeric.Size = new System.Drawing.Size(90, 20);
            this.symbolCyclesNumeric.TabIndex = 16;
            this.symbolCyclesNumeric.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 86);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(191, 13);
            this.label2.TabIndex = 17;
            this.label2.Text = "Cycles between event synchronisation:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(196, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Cycles between symbol synchronisation:";
            // 
            // ignoreDnpCheck
            // 
            this.ignoreDnpCheck.AutoSize = true;
            this.ignoreDnpCheck.Location = new System.Drawing.Point(23, 158);
            this.ignoreDnpCheck.Name = "ignoreDnpCheck";
            this.ignoreDnpCheck.Size = new System.Drawing.Size(128, 17);
            this.ignoreDnpCheck.TabIndex = 20;
            this.ignoreDnpCheck.Text = "Ignore DNP3 symbols";
            this.ignoreDnpCheck.UseVisualStyleBackColor = true;
            // 
            // ignoreModbusCheck
            // 
            this.ignoreModbusCheck.AutoSize = true;
            this.ignoreModbusCheck.Location = new System.Drawing.Point(23, 132);
            this.ignoreModbusCheck.Name = "ignoreModbusCheck";
            this.ignoreModbusCheck.Size = new System.Drawing.Size(140, 17);
            this.ignoreModbusCheck.TabIndex = 19;
            this.ignoreModbusCheck.Text = "Ignore Modbus symbols ";
            this.ignoreModbusCheck.UseVisualStyleBackColor = true;
            // 
            // AdvancedRedundancyDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(414, 458);
            this.Name = "AdvancedRedundancyDialog";
            this.Text = "Advanced Redundancy Settings";
            this.tabControl.ResumeLayout(false);
            this.generalTab.ResumeLayout(false);
            this.generalTab.PerformLayout();
            ((ISupportInitialize) (this.eventCyclesNumeric)).EndInit();
            ((ISupportInitialize) (this.symbolCyclesNumeric)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private TabPage generalTab;
        private NumericUpDown symbolCyclesNumeric;
        private Label label2;
        private Label label1;
        private Label label3;
        private Label label4;
        private NumericUpDown eventCyclesNumeric;
        private CheckBox ignoreModbusCheck;
        private CheckBox ignoreDnpCheck;
    }
}
