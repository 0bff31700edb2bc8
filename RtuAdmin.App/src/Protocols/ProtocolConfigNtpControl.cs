/*
 * Edits the NTP update interval: the constructor loads the config's Interval into a numeric box,
 * and UpdateConfig writes it back, so edits reach the config only when a caller invokes
 * UpdateConfig.
 */
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolConfigNtpControl : UserControl
    {
        private readonly NtpProtocolConfig _conf;
        private System.ComponentModel.IContainer components;
        private Label intervalLabel;
        private NumericUpDown intervalNumeric;
        private Label label6;
        private Label label7;
        private Label userAdviceLabel;

        public ProtocolConfigNtpControl(NtpProtocolConfig conf)
        {
            _conf = conf;
            InitializeComponent();
            // Must follow InitializeComponent, because it writes into intervalNumeric, which that
            // method creates.
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            // The box is limited to 1 through 999999 and shows no decimal places, so the cast to
            // int keeps the whole value.
            _conf.Interval = (int) intervalNumeric.Value;
        }

        private void CustomInitialize()
        {
            UiUtils.SetValue(intervalNumeric, _conf.Interval);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label7 = new Label();
            label6 = new Label();
            intervalLabel = new Label();
            intervalNumeric = new NumericUpDown();
            userAdviceLabel = new Label();
            ((System.ComponentModel.ISupportInitialize) (intervalNumeric)).BeginInit();
            SuspendLayout();
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            label7.Location = new System.Drawing.Point(10, 10);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(90, 13);
            label7.TabIndex = 31;
            label7.Text = "Protocols settings";
            label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label6
            // 
            label6.BorderStyle = BorderStyle.Fixed3D;
            label6.Location = new System.Drawing.Point(44, 16);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(330, 2);
            label6.TabIndex = 30;
            // 
            // intervalLabel
            // 
            intervalLabel.AutoSize = true;
            intervalLabel.Location = new System.Drawing.Point(20, 86);
            intervalLabel.Name = "intervalLabel";
            intervalLabel.Size = new System.Drawing.Size(131, 13);
            intervalLabel.TabIndex = 34;
            intervalLabel.Text = "Update interval (seconds):";
            // 
            // intervalNumeric
            // 
            intervalNumeric.Location = new System.Drawing.Point(23, 102);
            intervalNumeric.Maximum = new decimal(new int[] {999999, 0, 0, 0});
            intervalNumeric.Minimum = new decimal(new int[] {1, 0, 0, 0});
            intervalNumeric.Name = "intervalNumeric";
            intervalNumeric.Size = new System.Drawing.Size(90, 20);
            intervalNumeric.TabIndex = 35;
            intervalNumeric.Value = new decimal(new int[] {1, 0, 0, 0});
            // 
            // userAdviceLabel
            // 
            userAdviceLabel.AutoSize = true;
            userAdviceLabel.Location = new System.Drawing.Point(20, 182);
            userAdviceLabel.Name = "userAdviceLabel";
            userAdviceLabel.Size = new System.Drawing.Size(274, 78);
            userAdviceLabel.TabIndex = 36;
            userAdviceLabel.Text =
                "To complete the configuration of Network Time Protocol:\n\n1) Enable Network Time Protocol on a port." +
                "\n\n2) Create a route to the network time server with the\nNetwork Time Protocol enabled.";
            // 
            // ProtocolConfigNtpControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(userAdviceLabel);
            Controls.Add(intervalNumeric);
            Controls.Add(intervalLabel);
            Controls.Add(label7);
            Controls.Add(label6);
            Name = "ProtocolConfigNtpControl";
            Size = new System.Drawing.Size(385, 380);
            ((System.ComponentModel.ISupportInitialize) (intervalNumeric)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
