namespace RtuAdmin.App.Views.Ports
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public partial class PortDescriptionPanel
    {
        private ComboBox cmbModule;
        private ComboBox cmbPortNo;
        private ComboBox cmbPortType;
        private IContainer components;
        private Label label11;
        private Label label8;
        private Label label9;
        private ToolTip toolTip;
        private Label txtPortDesc;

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
            this.components = new System.ComponentModel.Container();
            this.cmbModule = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.cmbPortNo = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cmbPortType = new System.Windows.Forms.ComboBox();
            this.txtPortDesc = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // cmbModule
            // 
            this.cmbModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbModule.FormattingEnabled = true;
            this.cmbModule.Location = new System.Drawing.Point(25, 48);
            this.cmbModule.Name = "cmbModule";
            this.cmbModule.Size = new System.Drawing.Size(220, 21);
            this.cmbModule.Sorted = true;
            this.cmbModule.TabIndex = 40;
            this.cmbModule.SelectedIndexChanged += new System.EventHandler(this.CmbModuleSelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(22, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(45, 13);
            this.label8.TabIndex = 47;
            this.label8.Text = "Module:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(22, 126);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(47, 13);
            this.label11.TabIndex = 45;
            this.label11.Text = "&Number:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cmbPortNo
            // 
            this.cmbPortNo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPortNo.FormattingEnabled = true;
            this.cmbPortNo.Location = new System.Drawing.Point(25, 140);
            this.cmbPortNo.Name = "cmbPortNo";
            this.cmbPortNo.Size = new System.Drawing.Size(110, 21);
            this.cmbPortNo.TabIndex = 42;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(22, 78);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(34, 13);
            this.label9.TabIndex = 44;
            this.label9.Text = "&Type:";
            // 
            // cmbPortType
            // 
            this.cmbPortType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPortType.FormattingEnabled = true;
            this.cmbPortType.Location = new System.Drawing.Point(25, 94);
            this.cmbPortType.Name = "cmbPortType";
            this.cmbPortType.Size = new System.Drawing.Size(220, 21);
            this.cmbPortType.Sorted = true;
            this.cmbPortType.TabIndex = 41;
            this.cmbPortType.SelectedIndexChanged += new System.EventHandler(this.CmbPortTypeSelectedIndexChanged);
            // 
            // txtPortDesc
            // 
            this.txtPortDesc.AutoSize = true;
            this.txtPortDesc.Location = new System.Drawing.Point(22, 218);
            this.txtPortDesc.Name = "txtPortDesc";
            this.txtPortDesc.Size = new System.Drawing.Size(47, 13);
            this.txtPortDesc.TabIndex = 0;
            this.txtPortDesc.Text = "Ethernet";
            // 
            // PortDescriptionPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtPortDesc);
            this.Controls.Add(this.cmbModule);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.cmbPortNo);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.cmbPortType);
            this.MaximumSize = new System.Drawing.Size(386, 382);
            this.Name = "PortDescriptionPanel";
            this.Size = new System.Drawing.Size(290, 382);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
