/*
 * Edits one HTTP listen port, stored as a string in the HttpProtocolConfig passed in, and enables
 * the caller's OK button only while that port is within 1–65535. Edits stay in the spinner until
 * the owner calls UpdateConfig.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolConfigHttpControl : UserControl
    {
        readonly HttpProtocolConfig _conf;
        Button _okButton;
        private readonly IContainer components;
        private Label label6;
        private Label label7;
        private Panel unsolicitedEventPanel;
        private NumericUpDown listenPortPulseUpDown;
        private Label label1;

        public ProtocolConfigHttpControl(HttpProtocolConfig conf, Button OkButton)
        {
            _conf = conf;
            _okButton = OkButton;
            // Must run before CustomInitialize, which sets the spinner's Value.
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            _conf.HttpListenPort = listenPortPulseUpDown.Value.ToString("G");
        }

        private void CustomInitialize()
        {
            // The stored string must be a number from 1 to 65535, or Convert or the Value setter
            // throws.
            listenPortPulseUpDown.Value = Convert.ToDecimal(_conf.HttpListenPort);
        }

        private void CheckTimeValues()
        {
            int result;
            string  listenPort =listenPortPulseUpDown.Text;
            // Reads Text, the digits typed so far, not the committed Value: "70000" parses but
            // fails the range check, and "" fails TryParse, so both disable OK.
            var canParse = int.TryParse(listenPort, out result);
            if (canParse && listenPortPulseUpDown.Text.Length > 0)
            {
                _okButton.Enabled = Convert.ToDecimal(listenPort) >= 1 && Convert.ToDecimal(listenPort) <= 65535;
            }
            else
            {
                _okButton.Enabled = false;
            }
        }

        private void shortPulseUpDown_ValueChanged(object sender, EventArgs e)
        {
            _okButton.Enabled = listenPortPulseUpDown.Value >= 1;
        }

        private void shortPulseUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            CheckTimeValues();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected void InitializeComponent()
        {
            label7 = new Label();
            label6 = new Label();
            unsolicitedEventPanel = new Panel();
            label1 = new Label();
            listenPortPulseUpDown = new NumericUpDown();
            unsolicitedEventPanel.SuspendLayout();
            ((ISupportInitialize)(listenPortPulseUpDown)).BeginInit();
            SuspendLayout();
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.ForeColor = SystemColors.ActiveCaption;
            label7.Location = new Point(0, 0);
            label7.Name = "label7";
            label7.Size = new Size(118, 13);
            label7.TabIndex = 66;
            label7.Text = "Communication settings";
            label7.TextAlign = ContentAlignment.TopCenter;
            // 
            // label6
            // 
            label6.BorderStyle = BorderStyle.Fixed3D;
            label6.Location = new Point(77, 6);
            label6.Name = "label6";
            label6.Size = new Size(290, 2);
            label6.TabIndex = 65;
            // 
            // unsolicitedEventPanel
            // 
            unsolicitedEventPanel.Controls.Add(label1);
            unsolicitedEventPanel.Controls.Add(listenPortPulseUpDown);
            unsolicitedEventPanel.Controls.Add(label7);
            unsolicitedEventPanel.Controls.Add(label6);
            unsolicitedEventPanel.Location = new Point(10, 10);
            unsolicitedEventPanel.Name = "unsolicitedEventPanel";
            unsolicitedEventPanel.Size = new Size(370, 403);
            unsolicitedEventPanel.TabIndex = 75;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 81);
            label1.Name = "label1";
            label1.Size = new Size(123, 13);
            label1.TabIndex = 72;
            label1.Text = "TCP listener port number";
            // 
            // listenPortPulseUpDown
            // 
            listenPortPulseUpDown.Location = new Point(15, 98);
            listenPortPulseUpDown.Maximum = new decimal(new int[] {65535, 0, 0, 0});
            listenPortPulseUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            listenPortPulseUpDown.Name = "listenPortPulseUpDown";
            listenPortPulseUpDown.Size = new Size(120, 20);
            listenPortPulseUpDown.TabIndex = 70;
            listenPortPulseUpDown.Value = new decimal(new int[] { 80, 0, 0, 0 });
            listenPortPulseUpDown.ValueChanged += shortPulseUpDown_ValueChanged;
            listenPortPulseUpDown.KeyUp += shortPulseUpDown_KeyUp;
            // 
            // ProtocolConfigHttpControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(250, 249, 248);
            Controls.Add(unsolicitedEventPanel);
            Name = "ProtocolConfigHttpControl";
            Size = new Size(385, 380);
            Tag = "Events";
            unsolicitedEventPanel.ResumeLayout(false);
            unsolicitedEventPanel.PerformLayout();
            ((ISupportInitialize)(listenPortPulseUpDown)).EndInit();
            ResumeLayout(false);
        }
    }
}
