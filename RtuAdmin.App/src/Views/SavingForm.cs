/*
 * Shows save progress for a project: the constructor sets the project caption and sizes the bar
 * from the RTU count, and callers then name the current RTU with SetRtuName and advance the bar
 * with Step.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Views
{
    public class SavingForm : Form
    {
        private readonly IContainer components;

        private ProgressBar progressBar;
        private Label projectLabel;
        private Label rtuLabel;

        public SavingForm(string projectName, int numRtus)
        {
            // This must run before the property setters below, since they write into controls that
            // InitializeComponent creates.
            InitializeComponent();
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

            NumRtus = numRtus;
            ProjectName = projectName;
        }

        public int NumRtus
        {
            set
            {
                // The bar spans twice the RTU count, e.g. 3 RTUs gives a Maximum of 6 steps.
                progressBar.Maximum = value*2;
                progressBar.Minimum = 0;
                progressBar.Step = 1;
                progressBar.Value = 0;
            }
        }

        public string ProjectName
        {
            set
            {
                projectLabel.Text = "Saving '" + value + "'";
            }
        }

        public void SetRtuName(string name)
        {
            rtuLabel.Text = "'" + name + "'";
        }

        public void Step()
        {
            // Once the bar is full, further Step calls do nothing.
            if (progressBar.Value < progressBar.Maximum)
                progressBar.PerformStep();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        protected void InitializeComponent()
        {
            projectLabel = new Label();
            rtuLabel = new Label();
            progressBar = new ProgressBar();
            SuspendLayout();
            // 
            // projectLabel
            // 
            projectLabel.AutoSize = true;
            projectLabel.Location = new Point(13, 13);
            projectLabel.Name = "projectLabel";
            projectLabel.Size = new Size(104, 13);
            projectLabel.TabIndex = 0;
            projectLabel.Text = "Saving 'Test Project'";
            // 
            // rtuLabel
            // 
            rtuLabel.AutoSize = true;
            rtuLabel.Location = new Point(13, 30);
            rtuLabel.Name = "rtuLabel";
            rtuLabel.Size = new Size(0, 13);
            rtuLabel.TabIndex = 1;
            // 
            // progressBar
            // 
            progressBar.Location = new Point(13, 47);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(267, 23);
            progressBar.Style = ProgressBarStyle.Continuous;
            progressBar.TabIndex = 2;
            // 
            // SavingForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(292, 90);
            ControlBox = false;
            Controls.Add(progressBar);
            Controls.Add(rtuLabel);
            Controls.Add(projectLabel);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "SavingForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Saving";
            TopMost = true;

            ResumeLayout(false);
            PerformLayout();
        }
    }
}
