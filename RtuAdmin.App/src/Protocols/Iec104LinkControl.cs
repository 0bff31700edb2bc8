/*
 * Edits the master and ASDU address settings of an Iec104ProtocolConfig in a WinForms panel.
 * Constructing it with a config loads both values into up-down fields and adds tooltips.
 * UpdateConfig writes the fields back into that shared config object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Common.Controls;

namespace RtuAdmin.App.Protocols
{
    public class Iec104LinkControl : UserControl
    {
        private readonly Iec104ProtocolConfig _conf;
        private readonly IContainer components;
        private CustomNumericUpDown asduAddress;
        private CustomNumericUpDown masterAddress;
        private Label label6;
        private Label label7;

        /// <summary>
        /// Leaves _conf null, so both fields keep their designer default of 1 and UpdateConfig
        /// changes nothing.
        /// </summary>
        public Iec104LinkControl()
        {
            _conf = null;
            InitializeComponent();
            CustomInitialize();
        }

        public Iec104LinkControl(Iec104ProtocolConfig conf)
        {
            _conf = conf;
            // Must run before CustomInitialize, which reads the up-down fields created here.
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            if (_conf != null)
            {
                // Both fields are bounded to 1..65535 by the designer settings, a range that fits
                // in int.
                _conf.MasterAddress = (int) masterAddress.Value;
                _conf.AsduAddress = (int) asduAddress.Value;
            }
        }

        private void CustomInitialize()
        {
            if (_conf != null)
            {
                masterAddress.Value = _conf.MasterAddress;
                // Tooltip texts are taken from fixed positions 1 and 2 of ProtParams, so
                // reordering that list mismatches them.
                SetToolTip(masterAddress, _conf.ProtParams[1].Description);
                asduAddress.Value = _conf.AsduAddress;
                SetToolTip(asduAddress, _conf.ProtParams[2].Description);                
            }
        }

        private void SetToolTip(Control ctrl, String tip)
        {
            // The tip is attached to each child of ctrl, not to ctrl itself; a control without
            // children gets no tooltip.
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

        protected void InitializeComponent()
        {
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.asduAddress = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.masterAddress = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label7.Location = new System.Drawing.Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(66, 13);
            this.label7.TabIndex = 38;
            this.label7.Text = "Link settings";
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
            // asduAddress
            // 
            this.asduAddress.ErrorColor = System.Drawing.Color.Red;
            this.asduAddress.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.asduAddress.Increment = 1D;
            this.asduAddress.Label = "ASDU Address:";
            this.asduAddress.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.asduAddress.LabelWidth = 81;
            this.asduAddress.Location = new System.Drawing.Point(20, 84);
            this.asduAddress.Maximum = 65535D;
            this.asduAddress.Minimum = 1D;
            this.asduAddress.Name = "asduAddress";
            this.asduAddress.Size = new System.Drawing.Size(104, 36);
            this.asduAddress.TabIndex = 63;
            this.asduAddress.UpDownWidth = 90;
            this.asduAddress.Value = 1D;
            // 
            // masterAddress
            // 
            this.masterAddress.ErrorColor = System.Drawing.Color.Red;
            this.masterAddress.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.masterAddress.Increment = 1D;
            this.masterAddress.Label = "Master Address:";
            this.masterAddress.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.masterAddress.LabelWidth = 83;
            this.masterAddress.Location = new System.Drawing.Point(20, 38);
            this.masterAddress.Maximum = 65535D;
            this.masterAddress.Minimum = 1D;
            this.masterAddress.Name = "masterAddress";
            this.masterAddress.Size = new System.Drawing.Size(153, 36);
            this.masterAddress.TabIndex = 59;
            this.masterAddress.UpDownWidth = 90;
            this.masterAddress.Value = 1D;
            // 
            // Iec104LinkControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(248)))));
            this.Controls.Add(this.asduAddress);
            this.Controls.Add(this.masterAddress);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Name = "Iec104LinkControl";
            this.Size = new System.Drawing.Size(385, 380);
            this.Tag = "Link";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
