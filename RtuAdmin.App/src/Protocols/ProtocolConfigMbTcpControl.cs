/*
 * Edits the Modbus TCP slave listener port and master remote port of the MbTcpProtocolConfig
 * passed in, and enables or disables the caller's OK button as the user edits. Values are loaded
 * once, after the controls are built, and are written back only when the owner calls UpdateConfig.
 * Key presses check the typed text of both spinners, while a value change checks only the spinner
 * that changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolConfigMbTcpControl : UserControl
    {
        readonly MbTcpProtocolConfig _conf;
        private readonly Button _okButton;
        private readonly IContainer components;
        private Label label6;
        private Label label7;
        private Panel unsolicitedEventPanel;
        private NumericUpDown RemoteServerPortUpDown;
        private Label label1;
        private NumericUpDown ListenerPortUpDown;
        private Label label2;
        private Label label3;

        public ProtocolConfigMbTcpControl(MbTcpProtocolConfig conf, Button okButton)
        {
            _conf = conf;
            _okButton = okButton;
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            // The casts lose nothing because each spinner keeps its Value within 1–65535.
            _conf.RemoteServerPort = (int) RemoteServerPortUpDown.Value;
            _conf.ListenerPort = (int) ListenerPortUpDown.Value;
        }

        private void CustomInitialize()
        {
            // Replaces the designer default of 502; a stored port outside 1–65535 makes the Value
            // setter throw.
            RemoteServerPortUpDown.Value = Convert.ToDecimal(_conf.RemoteServerPort) ;
            ListenerPortUpDown.Value = Convert.ToDecimal(_conf.ListenerPort);
        }

        private void CheckPortValues()
        {
            string remotePort = RemoteServerPortUpDown.Text;
            string listenerPort = ListenerPortUpDown.Text;
            decimal remote;
            decimal listener;

            // Checks both boxes, so a key in one cannot enable OK while the other holds bad text.
            // Because && short-circuits, remote and listener are compared only after TryParse has
            // assigned them. For example, typing "0" in either box disables OK.
            _okButton.Enabled = ListenerPortUpDown.Text.Length > 0 && RemoteServerPortUpDown.Text.Length > 0 &&
                      decimal.TryParse(remotePort, out remote) && decimal.TryParse(listenerPort, out listener) &&
                      remote >= 1 && remote <= 65535 &&
                      listener >= 1 && listener <= 65535;
        }

        private void RemoteServerPortDown_ValueChanged(object sender, EventArgs e)
        {
            _okButton.Enabled = RemoteServerPortUpDown.Value >= 1 && RemoteServerPortUpDown.Value <= 65535 ;
        }

        private void ListenerPortUpDown_ValueChanged(object sender, EventArgs e)
        {
            _okButton.Enabled = ListenerPortUpDown.Value >= 1 && ListenerPortUpDown.Value <= 65535;
        }

        private void ListenerPortUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            CheckPortValues();
        }

        private void RemoteServerUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            CheckPortValues();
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
            label3 = new Label();
            label2 = new Label();
            label1 = new Label();
            ListenerPortUpDown = new NumericUpDown();
            RemoteServerPortUpDown = new NumericUpDown();
            unsolicitedEventPanel.SuspendLayout();
            ((ISupportInitialize) (ListenerPortUpDown)).BeginInit();
            ((ISupportInitialize) (RemoteServerPortUpDown)).BeginInit();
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
            unsolicitedEventPanel.Controls.Add(label3);
            unsolicitedEventPanel.Controls.Add(label2);
            unsolicitedEventPanel.Controls.Add(label1);
            unsolicitedEventPanel.Controls.Add(ListenerPortUpDown);
            unsolicitedEventPanel.Controls.Add(RemoteServerPortUpDown);
            unsolicitedEventPanel.Controls.Add(label7);
            unsolicitedEventPanel.Controls.Add(label6);
            unsolicitedEventPanel.Location = new Point(10, 10);
            unsolicitedEventPanel.Name = "unsolicitedEventPanel";
            unsolicitedEventPanel.Size = new Size(370, 403);
            unsolicitedEventPanel.TabIndex = 75;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(31, 217);
            label3.Name = "label3";
            label3.Size = new Size(247, 13);
            label3.TabIndex = 74;
            label3.Text = "TCP port numbers must be in the Range 1 - 65535.";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 136);
            label2.Name = "label2";
            label2.Size = new Size(277, 13);
            label2.TabIndex = 73;
            label2.Text = "TCP port number to transmit to when the RTU is a Master";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 81);
            label1.Name = "label1";
            label1.Size = new Size(263, 13);
            label1.TabIndex = 72;
            label1.Text = "TCP port number to listen on when the RTU is a Slave";
            // 
            // ListenerPortUpDown
            // 
            ListenerPortUpDown.Location = new Point(15, 97);
            ListenerPortUpDown.Maximum = new decimal(new int[] {65535, 0, 0, 0});
            ListenerPortUpDown.Minimum = new decimal(new int[] {1, 0, 0, 0});
            ListenerPortUpDown.Name = "ListenerPortUpDown";
            ListenerPortUpDown.Size = new Size(120, 20);
            ListenerPortUpDown.TabIndex = 71;
            ListenerPortUpDown.Value = new decimal(new int[] {502, 0, 0, 0});
            ListenerPortUpDown.ValueChanged += ListenerPortUpDown_ValueChanged;
            ListenerPortUpDown.KeyUp += ListenerPortUpDown_KeyUp;
            // 
            // RemoteServerPortUpDown
            // 
            RemoteServerPortUpDown.Location = new Point(15, 152);
            RemoteServerPortUpDown.Maximum = new decimal(new int[] {65535, 0, 0, 0});
            RemoteServerPortUpDown.Minimum = new decimal(new int[] {1, 0, 0, 0});
            RemoteServerPortUpDown.Name = "RemoteServerPortUpDown";
            RemoteServerPortUpDown.Size = new Size(120, 20);
            RemoteServerPortUpDown.TabIndex = 70;
            RemoteServerPortUpDown.Value = new decimal(new int[] {502, 0, 0, 0});
            RemoteServerPortUpDown.ValueChanged += RemoteServerPortDown_ValueChanged;
            RemoteServerPortUpDown.KeyUp += RemoteServerUpDown_KeyUp;
            // 
            // ProtocolConfigMbTcpControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(250, 249, 248);
            Controls.Add(unsolicitedEventPanel);
            Name = "ProtocolConfigMbTcpControl";
            Size = new Size(385, 380);
            Tag = "Events";
            unsolicitedEventPanel.ResumeLayout(false);
            unsolicitedEventPanel.PerformLayout();
            ((ISupportInitialize) (ListenerPortUpDown)).EndInit();
            ((ISupportInitialize) (RemoteServerPortUpDown)).EndInit();
            ResumeLayout(false);
        }
    }
}
