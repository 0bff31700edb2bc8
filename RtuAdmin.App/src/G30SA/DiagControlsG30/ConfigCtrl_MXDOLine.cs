/*
 * A row editor for one digital output channel, with a channel label, a mode drop-down, on and off
 * pulse spinners and two failsafe check boxes. The properties read and write the child controls
 * directly, so the constructor must run InitializeComponent before any property is used. Picking
 * "Pulse" enables the spinners, and ticking the failsafe box enables the failsafe value box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class ConfigCtrl_MXDOLine : UserControl
    {
        private int _chanNum;
        private readonly IContainer components;
        private Label chanLabel;
        private CheckBox failsafeCheck;
        private CheckBox failsafeValueCheck;
        private GroupBox groupBox1;
        private ComboBox modeCombo;
        private NumericUpDown pulseOffNumeric;
        private NumericUpDown pulseOnNumeric;

        public ConfigCtrl_MXDOLine()
        {
            InitializeComponent();
        }

        public int ChanNum
        {
            get { return _chanNum; }
            set
            {
                _chanNum = value;
                chanLabel.Text = "Ch " + _chanNum;
            }
        }

        public bool Failsafe
        {
            get { return failsafeCheck.Checked; }
            set
            {
                failsafeCheck.Checked = value;
                // CheckedChanged does not fire when the value is unchanged, so the enabled state
                // is synced here as well.
                failsafeValueCheck.Enabled = failsafeCheck.Checked;
            }
        }

        public bool FailsafeValue
        {
            get { return failsafeValueCheck.Checked; }
            set { failsafeValueCheck.Checked = value; }
        }

        public char OutputMode
        {
            get
            {
                // Returns the first letter of the selected item, so "Pulse" gives 'P'. With no
                // selection it returns 'N', the same as "Normal".
                if (modeCombo.SelectedItem != null && modeCombo.SelectedItem.ToString().Length > 0)
                {
                    return modeCombo.SelectedItem.ToString()[0];
                }
                return 'N';
            }
            set
            {
                // Selects the item whose first letter matches; an unmatched character leaves the
                // current selection as it is.
                foreach (object obj in modeCombo.Items)
                {
                    if (obj.ToString()[0] == value)
                    {
                        modeCombo.SelectedItem = obj;
                    }
                }
            }
        }

        public int PulseOff
        {
            get { return (int)pulseOffNumeric.Value; }
            // NumericUpDown throws if the value is outside Minimum..Maximum, which is 0 to 16000
            // here; the same holds for PulseOn.
            set { pulseOffNumeric.Value = value; }
        }

        public int PulseOn
        {
            get { return (int)pulseOnNumeric.Value; }
            set { pulseOnNumeric.Value = value; }
        }

        private void failsafeCheck_CheckedChanged(object sender, EventArgs e)
        {
            failsafeValueCheck.Enabled = failsafeCheck.Checked;
        }

        private void modeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            pulseOffNumeric.Enabled = (OutputMode == 'P');
            pulseOnNumeric.Enabled = (OutputMode == 'P');
        }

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
            chanLabel = new Label();
            failsafeCheck = new CheckBox();
            failsafeValueCheck = new CheckBox();
            pulseOffNumeric = new NumericUpDown();
            groupBox1 = new GroupBox();
            pulseOnNumeric = new NumericUpDown();
            modeCombo = new ComboBox();
            ((ISupportInitialize)pulseOffNumeric).BeginInit();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)pulseOnNumeric).BeginInit();
            SuspendLayout();
            chanLabel.AutoSize = true;
            chanLabel.Location = new System.Drawing.Point(2, 4);
            chanLabel.Name = "chanLabel";
            chanLabel.Size = new System.Drawing.Size(29, 13);
            chanLabel.TabIndex = 0;
            chanLabel.Text = "Ch 1";
            failsafeCheck.AutoSize = true;
            failsafeCheck.Location = new System.Drawing.Point(8, 10);
            failsafeCheck.Name = "failsafeCheck";
            failsafeCheck.Size = new System.Drawing.Size(15, 14);
            failsafeCheck.TabIndex = 1;
            failsafeCheck.UseVisualStyleBackColor = true;
            failsafeCheck.CheckedChanged += new EventHandler(failsafeCheck_CheckedChanged);
            failsafeValueCheck.AutoSize = true;
            failsafeValueCheck.Location = new System.Drawing.Point(40, 10);
            failsafeValueCheck.Name = "failsafeValueCheck";
            failsafeValueCheck.Size = new System.Drawing.Size(15, 14);
            failsafeValueCheck.TabIndex = 2;
            failsafeValueCheck.UseVisualStyleBackColor = true;
            pulseOffNumeric.Location = new System.Drawing.Point(207, 0);
            NumericUpDown pulseOffMaximumTarget = pulseOffNumeric;
            int[] pulseOffMaximumBits = new int[4];
            pulseOffMaximumBits[0] = 16000;
            pulseOffMaximumTarget.Maximum = new decimal(pulseOffMaximumBits);
            pulseOffNumeric.Name = "pulseOffNumeric";
            pulseOffNumeric.Size = new System.Drawing.Size(60, 20);
            pulseOffNumeric.TabIndex = 5;
            NumericUpDown pulseOffValueTarget = pulseOffNumeric;
            int[] pulseOffValueBits = new int[4];
            pulseOffValueBits[0] = 16000;
            pulseOffValueTarget.Value = new decimal(pulseOffValueBits);
            groupBox1.Controls.Add(failsafeCheck);
            groupBox1.Controls.Add(failsafeValueCheck);
            groupBox1.Location = new System.Drawing.Point(286, -6);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(60, 27);
            groupBox1.TabIndex = 6;
            groupBox1.TabStop = false;
            pulseOnNumeric.Location = new System.Drawing.Point(141, 0);
            NumericUpDown pulseOnMaximumTarget = pulseOnNumeric;
            int[] pulseOnMaximumBits = new int[4];
            pulseOnMaximumBits[0] = 16000;
            pulseOnMaximumTarget.Maximum = new decimal(pulseOnMaximumBits);
            pulseOnNumeric.Name = "pulseOnNumeric";
            pulseOnNumeric.Size = new System.Drawing.Size(60, 20);
            pulseOnNumeric.TabIndex = 4;
            NumericUpDown pulseOnValueTarget = pulseOnNumeric;
            int[] pulseOnValueBits = new int[4];
            pulseOnValueBits[0] = 16000;
            pulseOnValueTarget.Value = new decimal(pulseOnValueBits);
            modeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            modeCombo.FormattingEnabled = true;
            modeCombo.Items.AddRange(new object[]
            {
                "Normal",
                "Frequency",
                "Pulse"
            });
            modeCombo.Location = new System.Drawing.Point(50, 0);
            modeCombo.Name = "modeCombo";
            modeCombo.Size = new System.Drawing.Size(80, 21);
            modeCombo.TabIndex = 3;
            modeCombo.SelectedIndexChanged += new EventHandler(modeCombo_SelectedIndexChanged);
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pulseOffNumeric);
            Controls.Add(pulseOnNumeric);
            Controls.Add(modeCombo);
            Controls.Add(chanLabel);
            Controls.Add(groupBox1);
            DoubleBuffered = true;
            Name = "ConfigCtrl_MXDOLine";
            Size = new System.Drawing.Size(360, 21);
            ((ISupportInitialize)pulseOffNumeric).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)pulseOnNumeric).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
