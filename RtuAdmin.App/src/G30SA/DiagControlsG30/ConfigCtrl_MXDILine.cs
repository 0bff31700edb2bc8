/*
 * A WinForms row that configures one digital input channel: its type (normal, frequency, counter
 * or quad counter), debounce, invert and SoE. Two rows can be paired through OtherLine. Choosing
 * quad on one row disables its partner and clears the partner's SoE, and a disabled even row then
 * reports the partner's settings. Set ChanNum after construction, because it prunes the quad
 * option.
 */
using System;
using System.Windows.Forms;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class ConfigCtrl_MXDILine : UserControl
    {
        /// <summary>
        /// These are positions in typeCombo's items as added in InitializeComponent. Quad is last,
        /// so RemoveAt(QUADINDEX) drops only that item.
        /// </summary>
        public static int COUNTERINDEX = 2;
        public static int FREQINDEX = 1;
        public static int NORMALINDEX = 0;
        public static int QUADINDEX = 3;

        #region Private data

        /// <summary>
        /// This is the partner row, assigned by the caller. While it stays null, choosing quad
        /// affects no other row.
        /// </summary>
        public ConfigCtrl_MXDILine OtherLine;
        protected int _chanNum;

        #endregion

        public ConfigCtrl_MXDILine()
        {
            InitializeComponent();
            typeCombo.SelectedIndex = NORMALINDEX;
            OtherLine = null;
        }

        public int ChanNum
        {
            get => _chanNum;
            set
            {
                // Zero or negative values are ignored, keeping the old number and label.
                if (value > 0)
                {
                    _chanNum = value;
                    chanLabel.Text = "Ch " + _chanNum;
                    // Even channels and channel 1 lose the quad option. The Count check stops a
                    // second set from removing another item: ChanNum=4 leaves 3 items, and setting
                    // it again still leaves 3.
                    if (IsEven || (_chanNum == 1))
                    {
                        if (typeCombo.Items.Count > 3)
                        {
                            typeCombo.Items.RemoveAt(QUADINDEX);
                        }
                    }
                }
            }
        }

        public bool Counter
        {
            get
            {
                // A disabled even row counts as a slave and returns its partner's value.
                if (IsQuadSlave)
                {
                    return OtherLine.Counter;
                }
                return typeCombo.SelectedIndex == COUNTERINDEX;
            }
            set
            {
                // Passing false leaves the selection unchanged.
                if (value)
                {
                    typeCombo.SelectedIndex = COUNTERINDEX;
                }
            }
        }

        public int Debounce
        {
            get => IsQuadSlave ? OtherLine.Debounce : (int) debounceNumeric.Value;
            set => debounceNumeric.Value = value;
        }

        public bool Freq
        {
            get => typeCombo.SelectedIndex == FREQINDEX;
            set
            {
                if (value)
                {
                    typeCombo.SelectedIndex = FREQINDEX;
                }
            }
        }

        public bool Invert
        {
            get => IsQuadSlave ? OtherLine.Invert : invertCheck.Checked;
            set => invertCheck.Checked = value;
        }

        public bool Quad
        {
            get => IsQuadSlave ? OtherLine.Quad : typeCombo.SelectedIndex == QUADINDEX;
            set
            {
                if (value)
                {
                    // This guard is needed because ChanNum may already have removed the quad item.
                    if (QUADINDEX < typeCombo.Items.Count)
                    {
                        typeCombo.SelectedIndex = QUADINDEX;
                    }
                }
            }
        }

        public bool SoE
        {
            get => IsQuadSlave ? OtherLine.SoE : soeCheck.Checked;
            set => soeCheck.Checked = value;
        }

        private bool IsEven => (_chanNum%2) == 0;
        private bool IsQuadSlave => IsEven && !Enabled;


        private void typeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool bQuad = (typeCombo.SelectedIndex == QUADINDEX);
            if (OtherLine != null)
            {
                // Leaving quad re-enables the partner row.
                OtherLine.Enabled = !bQuad;
                if (bQuad)
                {
                    OtherLine.SoE = false;
                }
            }
            bool bNormal = (typeCombo.SelectedIndex == NORMALINDEX);
            // SoE is only offered for the Normal type.
            soeCheck.Enabled = bNormal;
            if (!bNormal)
            {
                SoE = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The debounce control's range tops out at 16000, which is also its default. Setting
        /// Debounce above that makes NumericUpDown throw ArgumentOutOfRangeException.
        /// </summary>
        protected void InitializeComponent()
        {
            this.chanLabel = new System.Windows.Forms.Label();
            this.debounceNumeric = new System.Windows.Forms.NumericUpDown();
            this.invertCheck = new System.Windows.Forms.CheckBox();
            this.soeCheck = new System.Windows.Forms.CheckBox();
            this.typeCombo = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize) (this.debounceNumeric)).BeginInit();
            this.SuspendLayout();
            // 
            // chanLabel
            // 
            this.chanLabel.AutoSize = true;
            this.chanLabel.Location = new System.Drawing.Point(2, 4);
            this.chanLabel.Name = "chanLabel";
            this.chanLabel.Size = new System.Drawing.Size(29, 13);
            this.chanLabel.TabIndex = 5;
            this.chanLabel.Text = "Ch 1";
            // 
            // debounceNumeric
            // 
            this.debounceNumeric.Location = new System.Drawing.Point(177, 1);
            this.debounceNumeric.Maximum = new decimal(new int[] {
            16000,
            0,
            0,
            0});
            this.debounceNumeric.Name = "debounceNumeric";
            this.debounceNumeric.Size = new System.Drawing.Size(60, 20);
            this.debounceNumeric.TabIndex = 4;
            this.debounceNumeric.Value = new decimal(new int[] {
            16000,
            0,
            0,
            0});
            // 
            // invertCheck
            // 
            this.invertCheck.AutoSize = true;
            this.invertCheck.Location = new System.Drawing.Point(315, 3);
            this.invertCheck.Name = "invertCheck";
            this.invertCheck.Size = new System.Drawing.Size(15, 14);
            this.invertCheck.TabIndex = 0;
            this.invertCheck.UseVisualStyleBackColor = true;
            // 
            // soeCheck
            // 
            this.soeCheck.AutoSize = true;
            this.soeCheck.Location = new System.Drawing.Point(270, 3);
            this.soeCheck.Name = "soeCheck";
            this.soeCheck.Size = new System.Drawing.Size(15, 14);
            this.soeCheck.TabIndex = 1;
            this.soeCheck.UseVisualStyleBackColor = true;
            // 
            // typeCombo
            // 
            this.typeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeCombo.FormattingEnabled = true;
            this.typeCombo.Items.AddRange(new object[] {
            "Normal",
            "Frequency",
            "Counter",
            "Quad Counter"});
            this.typeCombo.Location = new System.Drawing.Point(50, 0);
            this.typeCombo.Name = "typeCombo";
            this.typeCombo.Size = new System.Drawing.Size(100, 21);
            this.typeCombo.TabIndex = 6;
            this.typeCombo.SelectedIndexChanged += new System.EventHandler(this.typeCombo_SelectedIndexChanged);
            // 
            // ConfigCtrl_MXDILine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.typeCombo);
            this.Controls.Add(this.soeCheck);
            this.Controls.Add(this.invertCheck);
            this.Controls.Add(this.debounceNumeric);
            this.Controls.Add(this.chanLabel);
            this.Name = "ConfigCtrl_MXDILine";
            this.Size = new System.Drawing.Size(360, 21);
            ((System.ComponentModel.ISupportInitialize) (this.debounceNumeric)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label chanLabel;
        private NumericUpDown debounceNumeric;
        private CheckBox invertCheck;
        private CheckBox soeCheck;
        private ComboBox typeCombo;
        #region Private data

        private System.ComponentModel.IContainer components;

        #endregion
    }
}
