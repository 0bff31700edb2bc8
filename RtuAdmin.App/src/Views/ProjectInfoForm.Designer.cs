namespace RtuAdmin.App.Views
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using RtuAdmin.App.Framework.Security.RBAC;

    /// <summary>
    /// Project information dialog.
    /// </summary>
    public class ProjectInfoForm : BasePropertyDialog
    {
        private readonly IAccessControl _accessController;
        private ProjectInfoControl projectInfoControl1;

        private readonly IContainer components;
        private TabPage tabPage1;

        public ProjectInfoForm(IAccessControl accessController)
                : base(accessController)
        {
            _accessController = accessController;
            this.InitializeComponent();
            this.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

            this.ShowCancel = false;

            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Click += this.okButton_Click;
        }

        protected override Button OkButton
        {
            get { return this.okButton; }
        }

        internal void LoadFile(string infoPath)
        {
            projectInfoControl1.LoadFile(infoPath);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
            base.Dispose();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.projectInfoControl1 = new RtuAdmin.App.Views.ProjectInfoControl();
            this.tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage1);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.projectInfoControl1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(386, 382);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // projectInfoControl1
            // 
            this.projectInfoControl1.BackColor = System.Drawing.Color.Transparent;
            this.projectInfoControl1.Location = new System.Drawing.Point(10, 10);
            this.projectInfoControl1.Name = "projectInfoControl1";
            this.projectInfoControl1.Size = new System.Drawing.Size(346, 279);
            this.projectInfoControl1.TabIndex = 0;
            // 
            // ProjectInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(414, 458);
            this.Name = "ProjectInfoForm";
            this.ShowIcon = false;
            this.Text = "Uploaded RTU";
            this.tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
