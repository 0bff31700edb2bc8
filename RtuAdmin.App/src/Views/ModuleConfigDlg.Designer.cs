namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Module config dialog designer.
    /// </summary>
    public partial class ModuleConfigDlg
    {
        protected System.Windows.Forms.ImageList ConnImgList;
        protected System.Windows.Forms.DataGridViewImageColumn Image;
        protected System.Windows.Forms.DataGridViewTextBoxColumn PortData;
        protected System.Windows.Forms.DataGridViewTextBoxColumn PortNo;
        protected System.Windows.Forms.DataGridViewTextBoxColumn PortType;

        protected System.Windows.Forms.TabPage GeneralTab;
        protected System.Windows.Forms.TabPage PortsTab;
        protected System.Windows.Forms.DataGridView PortsView;
        protected System.Windows.Forms.Button btnAddPort;
        protected System.Windows.Forms.Button btnEditPort;
        protected System.Windows.Forms.Button btnRemovePort;
        protected System.Windows.Forms.Button cancelButton;
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.GroupBox groupBox2;
        protected IoScaling.IoScalingModuleControl ioScalingModuleControl;
        protected System.Windows.Forms.TabPage ioScalingTab;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Label label6;
        protected System.Windows.Forms.Label label9;
        protected System.Windows.Forms.Label moduleDescriptionLabel;
        protected System.Windows.Forms.Label moduleSettingsLabel;
        protected System.Windows.Forms.ComboBox moduleSlotCombo;
        protected System.Windows.Forms.ComboBox moduleTypeCombo;
        protected System.Windows.Forms.Button okButton;
        protected System.Windows.Forms.Label slotLabel;
        protected System.Windows.Forms.TabControl tabControl1;
        protected System.Windows.Forms.Label txtPortDesc;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (ModuleConfigDlg));
            tabControl1 = new System.Windows.Forms.TabControl();
            GeneralTab = new System.Windows.Forms.TabPage();
            moduleSlotCombo = new System.Windows.Forms.ComboBox();
            moduleTypeCombo = new System.Windows.Forms.ComboBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            moduleDescriptionLabel = new System.Windows.Forms.Label();
            moduleSettingsLabel = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            label9 = new System.Windows.Forms.Label();
            slotLabel = new System.Windows.Forms.Label();
            PortsTab = new System.Windows.Forms.TabPage();
            PortsView = new System.Windows.Forms.DataGridView();
            Image = new System.Windows.Forms.DataGridViewImageColumn();
            PortType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            PortNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            PortData = new System.Windows.Forms.DataGridViewTextBoxColumn();
            btnRemovePort = new System.Windows.Forms.Button();
            btnAddPort = new System.Windows.Forms.Button();
            groupBox1 = new System.Windows.Forms.GroupBox();
            txtPortDesc = new System.Windows.Forms.Label();
            btnEditPort = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            ioScalingTab = new System.Windows.Forms.TabPage();
            ioScalingModuleControl = new IoScaling.IoScalingModuleControl();
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            ConnImgList = new System.Windows.Forms.ImageList(components);
            tabControl1.SuspendLayout();
            GeneralTab.SuspendLayout();
            groupBox2.SuspendLayout();
            PortsTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (PortsView)).BeginInit();
            groupBox1.SuspendLayout();
            ioScalingTab.SuspendLayout();
            SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(GeneralTab);
            tabControl1.Controls.Add(PortsTab);
            tabControl1.Controls.Add(ioScalingTab);
            tabControl1.Location = new System.Drawing.Point(10, 10);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(394, 408);
            tabControl1.TabIndex = 4;
            // 
            // GeneralTab
            // 
            GeneralTab.Controls.Add(moduleSlotCombo);
            GeneralTab.Controls.Add(moduleTypeCombo);
            GeneralTab.Controls.Add(groupBox2);
            GeneralTab.Controls.Add(moduleSettingsLabel);
            GeneralTab.Controls.Add(label6);
            GeneralTab.Controls.Add(label9);
            GeneralTab.Controls.Add(slotLabel);
            GeneralTab.Location = new System.Drawing.Point(4, 22);
            GeneralTab.Name = "GeneralTab";
            GeneralTab.Padding = new System.Windows.Forms.Padding(3);
            GeneralTab.Size = new System.Drawing.Size(386, 382);
            GeneralTab.TabIndex = 0;
            GeneralTab.Text = "General";
            GeneralTab.UseVisualStyleBackColor = true;
            // 
            // moduleSlotCombo
            // 
            moduleSlotCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            moduleSlotCombo.FormattingEnabled = true;
            moduleSlotCombo.Location = new System.Drawing.Point(23, 90);
            moduleSlotCombo.Name = "moduleSlotCombo";
            moduleSlotCombo.Size = new System.Drawing.Size(110, 21);
            moduleSlotCombo.TabIndex = 1;
            // 
            // moduleTypeCombo
            // 
            moduleTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            moduleTypeCombo.FormattingEnabled = true;
            moduleTypeCombo.Location = new System.Drawing.Point(23, 46);
            moduleTypeCombo.Name = "moduleTypeCombo";
            moduleTypeCombo.Size = new System.Drawing.Size(210, 21);
            moduleTypeCombo.Sorted = true;
            moduleTypeCombo.TabIndex = 0;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(moduleDescriptionLabel);
            groupBox2.Location = new System.Drawing.Point(23, 128);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(341, 51);
            groupBox2.TabIndex = 32;
            groupBox2.TabStop = false;
            groupBox2.Text = "Description";
            // 
            // moduleDescriptionLabel
            // 
            moduleDescriptionLabel.AutoSize = true;
            moduleDescriptionLabel.Location = new System.Drawing.Point(14, 22);
            moduleDescriptionLabel.Name = "moduleDescriptionLabel";
            moduleDescriptionLabel.Size = new System.Drawing.Size(152, 13);
            moduleDescriptionLabel.TabIndex = 0;
            moduleDescriptionLabel.Text = "8 channel analog input module";
            // 
            // moduleSettingsLabel
            // 
            moduleSettingsLabel.AutoSize = true;
            moduleSettingsLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            moduleSettingsLabel.Location = new System.Drawing.Point(10, 10);
            moduleSettingsLabel.Name = "moduleSettingsLabel";
            moduleSettingsLabel.Size = new System.Drawing.Size(83, 13);
            moduleSettingsLabel.TabIndex = 21;
            moduleSettingsLabel.Text = "Module Settings";
            // 
            // label6
            // 
            label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            label6.Location = new System.Drawing.Point(85, 16);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(290, 2);
            label6.TabIndex = 20;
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
            // slotLabel
            // 
            slotLabel.AutoSize = true;
            slotLabel.Location = new System.Drawing.Point(20, 76);
            slotLabel.Name = "slotLabel";
            slotLabel.Size = new System.Drawing.Size(28, 13);
            slotLabel.TabIndex = 24;
            slotLabel.Text = "&Slot:";
            slotLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PortsTab
            // 
            PortsTab.Controls.Add(PortsView);
            PortsTab.Controls.Add(btnRemovePort);
            PortsTab.Controls.Add(btnAddPort);
            PortsTab.Controls.Add(groupBox1);
            PortsTab.Controls.Add(btnEditPort);
            PortsTab.Controls.Add(label2);
            PortsTab.Location = new System.Drawing.Point(4, 22);
            PortsTab.Margin = new System.Windows.Forms.Padding(10);
            PortsTab.Name = "PortsTab";
            PortsTab.Padding = new System.Windows.Forms.Padding(10);
            PortsTab.Size = new System.Drawing.Size(386, 382);
            PortsTab.TabIndex = 1;
            PortsTab.Text = "Ports";
            PortsTab.UseVisualStyleBackColor = true;
            // 
            // PortsView
            // 
            PortsView.AllowUserToAddRows = false;
            PortsView.AllowUserToDeleteRows = false;
            PortsView.AllowUserToResizeColumns = false;
            PortsView.AllowUserToResizeRows = false;
            PortsView.BackgroundColor = System.Drawing.SystemColors.Window;
            PortsView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            PortsView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]
            {
                Image,
                PortType,
                PortNo,
                PortData
            });
            PortsView.GridColor = System.Drawing.SystemColors.ControlLightLight;
            PortsView.Location = new System.Drawing.Point(14, 26);
            PortsView.MultiSelect = false;
            PortsView.Name = "PortsView";
            PortsView.RowHeadersVisible = false;
            PortsView.RowTemplate.Height = 44;
            PortsView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            PortsView.Size = new System.Drawing.Size(358, 213);
            PortsView.TabIndex = 0;
            // 
            // Image
            // 
            Image.HeaderText = "";
            Image.Name = "Image";
            Image.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            Image.Width = 155;
            // 
            // PortType
            // 
            PortType.HeaderText = "Type";
            PortType.Name = "PortType";
            PortType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            PortType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PortNo
            // 
            PortNo.HeaderText = "Number";
            PortNo.Name = "PortNumber";
            // 
            // PortData
            // 
            PortData.HeaderText = "PortData";
            PortData.Name = "PortData";
            PortData.Visible = false;
            // 
            // btnRemovePort
            // 
            btnRemovePort.Location = new System.Drawing.Point(138, 256);
            btnRemovePort.Name = "btnRemovePort";
            btnRemovePort.Size = new System.Drawing.Size(110, 23);
            btnRemovePort.TabIndex = 2;
            btnRemovePort.Text = "Remove";
            btnRemovePort.UseVisualStyleBackColor = true;
            // 
            // btnAddPort
            // 
            btnAddPort.Location = new System.Drawing.Point(14, 256);
            btnAddPort.Name = "btnAddPort";
            btnAddPort.Size = new System.Drawing.Size(110, 23);
            btnAddPort.TabIndex = 1;
            btnAddPort.Text = "Add...";
            btnAddPort.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(txtPortDesc);
            groupBox1.Location = new System.Drawing.Point(13, 286);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(360, 83);
            groupBox1.TabIndex = 3;
            groupBox1.TabStop = false;
            groupBox1.Text = "Description";
            // 
            // txtPortDesc
            // 
            txtPortDesc.AutoSize = true;
            txtPortDesc.Location = new System.Drawing.Point(16, 25);
            txtPortDesc.Name = "txtPortDesc";
            txtPortDesc.Size = new System.Drawing.Size(35, 13);
            txtPortDesc.TabIndex = 0;
            txtPortDesc.Text = "label1";
            // 
            // btnEditPort
            // 
            btnEditPort.Location = new System.Drawing.Point(262, 256);
            btnEditPort.Name = "btnEditPort";
            btnEditPort.Size = new System.Drawing.Size(110, 23);
            btnEditPort.TabIndex = 3;
            btnEditPort.Text = "Edit...";
            btnEditPort.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(13, 10);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(34, 13);
            label2.TabIndex = 0;
            label2.Text = "Ports:";
            // 
            // ioScalingTab
            // 
            ioScalingTab.Controls.Add(ioScalingModuleControl);
            ioScalingTab.Location = new System.Drawing.Point(4, 22);
            ioScalingTab.Name = "ioScalingTab";
            ioScalingTab.Size = new System.Drawing.Size(386, 382);
            ioScalingTab.TabIndex = 2;
            ioScalingTab.Text = "Scaling";
            ioScalingTab.UseVisualStyleBackColor = true;
            // 
            // ioScalingModuleControl
            // 
            ioScalingModuleControl.Location = new System.Drawing.Point(0, 0);
            ioScalingModuleControl.Name = "ioScalingModuleControl";
            ioScalingModuleControl.Size = new System.Drawing.Size(386, 382);
            ioScalingModuleControl.TabIndex = 0;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(329, 424);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.Location = new System.Drawing.Point(248, 424);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 2;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            // 
            // ConnImgList
            // 
            ConnImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("ConnImgList.ImageStream")));
            ConnImgList.TransparentColor = System.Drawing.SystemColors.Control;
            ConnImgList.Images.SetKeyName(0, "project.ico");
            ConnImgList.Images.SetKeyName(1, "project.ico");
            ConnImgList.Images.SetKeyName(2, "project.ico");
            ConnImgList.Images.SetKeyName(3, "project.ico");
            ConnImgList.Images.SetKeyName(4, "project.ico");
            ConnImgList.Images.SetKeyName(5, "project.ico");
            ConnImgList.Images.SetKeyName(6, "project.ico");
            ConnImgList.Images.SetKeyName(7, "project.ico");
            ConnImgList.Images.SetKeyName(8, "project.ico");
            ConnImgList.Images.SetKeyName(9, "project.ico");
            ConnImgList.Images.SetKeyName(10, "project.ico");
            // 
            // ModuleConfigDlg
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(404, 452);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(tabControl1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ModuleConfigDlg";
            Padding = new System.Windows.Forms.Padding(10);
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Module Properties";
            tabControl1.ResumeLayout(false);
            GeneralTab.ResumeLayout(false);
            GeneralTab.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            PortsTab.ResumeLayout(false);
            PortsTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (PortsView)).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ioScalingTab.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
