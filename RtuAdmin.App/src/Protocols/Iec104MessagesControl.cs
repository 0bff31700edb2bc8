/*
 * Edits the T1, T2 and T3 timeouts and the k and w APDU counts of an Iec104ProtocolConfig. A
 * constructor given a config copies its values into five up-down fields and sets their tooltips
 * from ProtParams entries 3 to 7. UpdateConfig copies the field values back into that same config
 * object. Without a config, the designer defaults stay in place: 15000, 10000, 20000, 12 and 8.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App.Common.Controls;

namespace RtuAdmin.App.Protocols
{
    public class Iec104MessagesControl : UserControl
    {
        private readonly Iec104ProtocolConfig _conf;
        private readonly IContainer components;
        private CustomNumericUpDown acknowledgementTimeoutUpDown;
        private CustomNumericUpDown connectionTimeoutUpDown;
        private Label label10;
        private Label label3;
        private Label label6;
        private Label label7;
        private Label label9;
        private CustomNumericUpDown testFrameTimeoutUpDown;
        private CustomNumericUpDown unacknowledgedReceivedAPDUsUpDown;
        private CustomNumericUpDown unacknowledgedTransmittedAPDUsUpDown;

        public Iec104MessagesControl()
        {
            _conf = null;
            InitializeComponent();
            CustomInitialize();
        }

        public Iec104MessagesControl(Iec104ProtocolConfig conf)
        {
            _conf = conf;
            // Creates the up-down fields that CustomInitialize then fills, so this order must be
            // kept.
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            if (_conf != null)
            {
                // The timeout fields allow 0 to 4294967295, which is the uint maximum, so the uint
                // cast covers their whole range. The APDU counts allow 0 to 65535 and are stored
                // as int.
                _conf.ConnectionTimeout = (uint) connectionTimeoutUpDown.Value;
                _conf.AcknowledgementTimeout = (uint) acknowledgementTimeoutUpDown.Value;
                _conf.TestFrameTimeout = (uint) testFrameTimeoutUpDown.Value;
                _conf.UnacknowledgedTransmittedAPDUs = (int) unacknowledgedTransmittedAPDUsUpDown.Value;
                _conf.UnacknowledgedReceivedAPDUs = (int) unacknowledgedReceivedAPDUsUpDown.Value;
            }
        }

        private void CustomInitialize()
        {
            if (_conf != null)
            {
                connectionTimeoutUpDown.Value = _conf.ConnectionTimeout;
                // Each tooltip is paired with its field only by its ProtParams index, 3 through 7
                // in order.
                SetToolTip(connectionTimeoutUpDown, _conf.ProtParams[3].Description);
                acknowledgementTimeoutUpDown.Value = _conf.AcknowledgementTimeout;
                SetToolTip(acknowledgementTimeoutUpDown, _conf.ProtParams[4].Description);
                testFrameTimeoutUpDown.Value = _conf.TestFrameTimeout;
                SetToolTip(testFrameTimeoutUpDown, _conf.ProtParams[5].Description);
                unacknowledgedTransmittedAPDUsUpDown.Value = _conf.UnacknowledgedTransmittedAPDUs;
                SetToolTip(unacknowledgedTransmittedAPDUsUpDown, _conf.ProtParams[6].Description);
                unacknowledgedReceivedAPDUsUpDown.Value = _conf.UnacknowledgedReceivedAPDUs;
                SetToolTip(unacknowledgedReceivedAPDUsUpDown, _conf.ProtParams[7].Description);
            }
        }

        private void SetToolTip(Control ctrl, String tip)
        {
            // Every child of the composite up-down gets its own ToolTip with the same text, so
            // hovering over any part of it shows the tip.
            foreach (Control c in ctrl.Controls)
            {
                ToolTip t = new ToolTip();
                t.SetToolTip(c, tip);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out two sections, timeouts at the top and buffer settings from y=186. Each section
        /// is headed by a label followed by a 2-pixel sunken label that serves as a divider. The
        /// timeouts step by 100 and the counts by 1.
        /// </summary>
        protected void InitializeComponent()
        {
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.connectionTimeoutUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.acknowledgementTimeoutUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.testFrameTimeoutUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.unacknowledgedReceivedAPDUsUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.unacknowledgedTransmittedAPDUsUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label7.Location = new System.Drawing.Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 13);
            this.label7.TabIndex = 38;
            this.label7.Text = "Message Timeouts";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label6
            // 
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Location = new System.Drawing.Point(67, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(310, 2);
            this.label6.TabIndex = 37;
            // 
            // connectionTimeoutUpDown
            // 
            this.connectionTimeoutUpDown.ErrorColor = System.Drawing.Color.Red;
            this.connectionTimeoutUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.connectionTimeoutUpDown.Increment = 100D;
            this.connectionTimeoutUpDown.Label = "Connection Timeout (T1):";
            this.connectionTimeoutUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.connectionTimeoutUpDown.LabelWidth = 127;
            this.connectionTimeoutUpDown.Location = new System.Drawing.Point(20, 38);
            this.connectionTimeoutUpDown.Maximum = 4.294967295E+09D;
            this.connectionTimeoutUpDown.Minimum = 0D;
            this.connectionTimeoutUpDown.Name = "connectionTimeoutUpDown";
            this.connectionTimeoutUpDown.Size = new System.Drawing.Size(130, 36);
            this.connectionTimeoutUpDown.TabIndex = 6;
            this.connectionTimeoutUpDown.UpDownWidth = 90;
            this.connectionTimeoutUpDown.Value = 15000D;
            // 
            // acknowledgementTimeoutUpDown
            // 
            this.acknowledgementTimeoutUpDown.ErrorColor = System.Drawing.Color.Red;
            this.acknowledgementTimeoutUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.acknowledgementTimeoutUpDown.Increment = 100D;
            this.acknowledgementTimeoutUpDown.Label = "Acknowledgement Timeout (T2):";
            this.acknowledgementTimeoutUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.acknowledgementTimeoutUpDown.LabelWidth = 161;
            this.acknowledgementTimeoutUpDown.Location = new System.Drawing.Point(20, 84);
            this.acknowledgementTimeoutUpDown.Maximum = 4.294967295E+09D;
            this.acknowledgementTimeoutUpDown.Minimum = 0D;
            this.acknowledgementTimeoutUpDown.Name = "acknowledgementTimeoutUpDown";
            this.acknowledgementTimeoutUpDown.Size = new System.Drawing.Size(164, 36);
            this.acknowledgementTimeoutUpDown.TabIndex = 7;
            this.acknowledgementTimeoutUpDown.UpDownWidth = 90;
            this.acknowledgementTimeoutUpDown.Value = 10000D;
            // 
            // testFrameTimeoutUpDown
            // 
            this.testFrameTimeoutUpDown.ErrorColor = System.Drawing.Color.Red;
            this.testFrameTimeoutUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.testFrameTimeoutUpDown.Increment = 100D;
            this.testFrameTimeoutUpDown.Label = "Test Frame Timeout (T3):";
            this.testFrameTimeoutUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.testFrameTimeoutUpDown.LabelWidth = 126;
            this.testFrameTimeoutUpDown.Location = new System.Drawing.Point(20, 130);
            this.testFrameTimeoutUpDown.Maximum = 4.294967295E+09D;
            this.testFrameTimeoutUpDown.Minimum = 0D;
            this.testFrameTimeoutUpDown.Name = "testFrameTimeoutUpDown";
            this.testFrameTimeoutUpDown.Size = new System.Drawing.Size(129, 36);
            this.testFrameTimeoutUpDown.TabIndex = 70;
            this.testFrameTimeoutUpDown.UpDownWidth = 90;
            this.testFrameTimeoutUpDown.Value = 20000D;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.Red;
            this.label3.Location = new System.Drawing.Point(130, 234);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 13);
            this.label3.TabIndex = 76;
            // 
            // unacknowledgedReceivedAPDUsUpDown
            // 
            this.unacknowledgedReceivedAPDUsUpDown.ErrorColor = System.Drawing.Color.Red;
            this.unacknowledgedReceivedAPDUsUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.unacknowledgedReceivedAPDUsUpDown.Increment = 1D;
            this.unacknowledgedReceivedAPDUsUpDown.Label = "Unacknowledged Received APDUs (w):";
            this.unacknowledgedReceivedAPDUsUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.unacknowledgedReceivedAPDUsUpDown.LabelWidth = 198;
            this.unacknowledgedReceivedAPDUsUpDown.Location = new System.Drawing.Point(20, 260);
            this.unacknowledgedReceivedAPDUsUpDown.Maximum = 65535D;
            this.unacknowledgedReceivedAPDUsUpDown.Minimum = 0D;
            this.unacknowledgedReceivedAPDUsUpDown.Name = "unacknowledgedReceivedAPDUsUpDown";
            this.unacknowledgedReceivedAPDUsUpDown.Size = new System.Drawing.Size(201, 36);
            this.unacknowledgedReceivedAPDUsUpDown.TabIndex = 72;
            this.unacknowledgedReceivedAPDUsUpDown.UpDownWidth = 90;
            this.unacknowledgedReceivedAPDUsUpDown.Value = 8D;
            // 
            // unacknowledgedTransmittedAPDUsUpDown
            // 
            this.unacknowledgedTransmittedAPDUsUpDown.ErrorColor = System.Drawing.Color.Red;
            this.unacknowledgedTransmittedAPDUsUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.unacknowledgedTransmittedAPDUsUpDown.Increment = 1D;
            this.unacknowledgedTransmittedAPDUsUpDown.Label = "Unacknowledged Transmitted APDUs (k):";
            this.unacknowledgedTransmittedAPDUsUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.unacknowledgedTransmittedAPDUsUpDown.LabelWidth = 205;
            this.unacknowledgedTransmittedAPDUsUpDown.Location = new System.Drawing.Point(20, 214);
            this.unacknowledgedTransmittedAPDUsUpDown.Maximum = 65535D;
            this.unacknowledgedTransmittedAPDUsUpDown.Minimum = 0D;
            this.unacknowledgedTransmittedAPDUsUpDown.Name = "unacknowledgedTransmittedAPDUsUpDown";
            this.unacknowledgedTransmittedAPDUsUpDown.Size = new System.Drawing.Size(208, 36);
            this.unacknowledgedTransmittedAPDUsUpDown.TabIndex = 71;
            this.unacknowledgedTransmittedAPDUsUpDown.UpDownWidth = 90;
            this.unacknowledgedTransmittedAPDUsUpDown.Value = 12D;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label9.Location = new System.Drawing.Point(10, 186);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(122, 13);
            this.label9.TabIndex = 74;
            this.label9.Text = "Message Buffer Settings";
            this.label9.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label10
            // 
            this.label10.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label10.Location = new System.Drawing.Point(67, 192);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(310, 2);
            this.label10.TabIndex = 73;
            // 
            // Iec104MessagesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(248)))));
            this.Controls.Add(this.label3);
            this.Controls.Add(this.unacknowledgedReceivedAPDUsUpDown);
            this.Controls.Add(this.unacknowledgedTransmittedAPDUsUpDown);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.testFrameTimeoutUpDown);
            this.Controls.Add(this.acknowledgementTimeoutUpDown);
            this.Controls.Add(this.connectionTimeoutUpDown);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Name = "Iec104MessagesControl";
            this.Size = new System.Drawing.Size(385, 380);
            this.Tag = "Messages";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
