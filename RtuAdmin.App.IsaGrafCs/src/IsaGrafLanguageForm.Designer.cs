namespace RtuAdmin.App.IsaGrafCs
{
    public partial class IsaGrafLanguageForm
    {
        private System.Windows.Forms.RadioButton FBDRadio;
        private System.Windows.Forms.RadioButton FCRadio;
        private System.Windows.Forms.RadioButton ILRadio;
        private System.Windows.Forms.RadioButton LDRadio;
        private System.Windows.Forms.GroupBox LanguageGroup;
        private System.Windows.Forms.RadioButton SFCRadio;
        private System.Windows.Forms.RadioButton STRadio;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            FBDRadio = new System.Windows.Forms.RadioButton();
            LDRadio = new System.Windows.Forms.RadioButton();
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            FCRadio = new System.Windows.Forms.RadioButton();
            ILRadio = new System.Windows.Forms.RadioButton();
            LanguageGroup = new System.Windows.Forms.GroupBox();
            STRadio = new System.Windows.Forms.RadioButton();
            SFCRadio = new System.Windows.Forms.RadioButton();
            LanguageGroup.SuspendLayout();
            SuspendLayout();
            // 
            // FBDRadio
            // 
            FBDRadio.Location = new System.Drawing.Point(12, 99);
            FBDRadio.Name = "FBDRadio";
            FBDRadio.Size = new System.Drawing.Size(200, 20);
            FBDRadio.TabIndex = 4;
            FBDRadio.Tag = "5";
            FBDRadio.Text = "FBD - Function Block Diagram";
            FBDRadio.CheckedChanged += FBDRadio_CheckedChanged;
            // 
            // LDRadio
            // 
            LDRadio.Location = new System.Drawing.Point(12, 79);
            LDRadio.Name = "LDRadio";
            LDRadio.Size = new System.Drawing.Size(200, 20);
            LDRadio.TabIndex = 3;
            LDRadio.Tag = "4";
            LDRadio.Text = "LD - Ladder Diagram";
            LDRadio.CheckedChanged += LDRadio_CheckedChanged;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(144, 177);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 5;
            cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Enabled = false;
            okButton.Location = new System.Drawing.Point(21, 178);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 6;
            okButton.Text = "OK";
            // 
            // FCRadio
            // 
            FCRadio.Location = new System.Drawing.Point(12, 119);
            FCRadio.Name = "FCRadio";
            FCRadio.Size = new System.Drawing.Size(200, 20);
            FCRadio.TabIndex = 5;
            FCRadio.Tag = "7";
            FCRadio.Text = "FC - Flow Chart";
            FCRadio.CheckedChanged += FCRadio_CheckedChanged;
            // 
            // ILRadio
            // 
            ILRadio.Location = new System.Drawing.Point(12, 59);
            ILRadio.Name = "ILRadio";
            ILRadio.Size = new System.Drawing.Size(200, 20);
            ILRadio.TabIndex = 2;
            ILRadio.Tag = "3";
            ILRadio.Text = "IL - Instruction List";
            ILRadio.CheckedChanged += ILRadio_CheckedChanged;
            // 
            // LanguageGroup
            // 
            LanguageGroup.Controls.Add(FCRadio);
            LanguageGroup.Controls.Add(FBDRadio);
            LanguageGroup.Controls.Add(LDRadio);
            LanguageGroup.Controls.Add(ILRadio);
            LanguageGroup.Controls.Add(STRadio);
            LanguageGroup.Controls.Add(SFCRadio);
            LanguageGroup.Location = new System.Drawing.Point(12, 12);
            LanguageGroup.Name = "LanguageGroup";
            LanguageGroup.Size = new System.Drawing.Size(218, 151);
            LanguageGroup.TabIndex = 4;
            LanguageGroup.TabStop = false;
            LanguageGroup.Text = "What Language is this Program?";
            // 
            // STRadio
            // 
            STRadio.Location = new System.Drawing.Point(12, 39);
            STRadio.Name = "STRadio";
            STRadio.Size = new System.Drawing.Size(200, 20);
            STRadio.TabIndex = 1;
            STRadio.Tag = "2";
            STRadio.Text = "ST - Structured Text";
            STRadio.CheckedChanged += STRadio_CheckedChanged;
            // 
            // SFCRadio
            // 
            SFCRadio.Location = new System.Drawing.Point(12, 19);
            SFCRadio.Name = "SFCRadio";
            SFCRadio.Size = new System.Drawing.Size(200, 20);
            SFCRadio.TabIndex = 0;
            SFCRadio.Tag = "1";
            SFCRadio.Text = "SFC - Sequential Function Chart";
            SFCRadio.CheckedChanged += SFCRadio_CheckedChanged;
            // 
            // IsaGrafLanguageForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(242, 223);
            ControlBox = false;
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(LanguageGroup);
            Name = "IsaGrafLanguageForm";
            Text = "IsaGrafLanguageForm";
            LanguageGroup.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
