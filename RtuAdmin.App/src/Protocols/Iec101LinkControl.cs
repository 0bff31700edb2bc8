/*
 * A WinForms panel that edits an Iec101ProtocolConfig's master and ASDU addresses and its four
 * link framing codes. Both constructors build the child controls first and then call
 * CustomInitialize. With a config, CustomInitialize copies the config's values into the editors
 * and adds tooltips; without one, it selects default items by their text. Edits reach the config
 * only when the owner calls UpdateConfig, which writes into the same config object that was passed
 * in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Common.Controls;
using RtuAdmin.Framework;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
	/// <summary>
	/// Edits the addresses and link framing options of an Iec101ProtocolConfig. Each combo box's
	/// SelectedIndex is the value that gets stored.
	/// </summary>
	public class Iec101LinkControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Null after the parameterless constructor; both CustomInitialize and UpdateConfig then
        /// skip every config access.
        /// </summary>
        private readonly Iec101ProtocolConfig _conf;
        private readonly System.ComponentModel.IContainer components = null;

        public Iec101LinkControl()
		{
            _conf = null;
			InitializeComponent();
            CustomInitialize();
		}

        /// <summary>
        /// conf is not checked, so passing null gives the same result as the parameterless
        /// constructor.
        /// </summary>
        public Iec101LinkControl(Iec101ProtocolConfig conf)
        {
            _conf = conf;
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            if (_conf != null)
            {
                // Value is a double, and Convert.ToInt32 rounds it to the nearest integer, with
                // ties going to even. The range of 1 to 65535 set in InitializeComponent always
                // fits in an int.
                _conf.MasterAddress = Convert.ToInt32(masterAddress.Value);
                _conf.AsduAddress = Convert.ToInt32(asduAddress.Value);
                // Indices follow the item order set in InitializeComponent. For example, LinkMode
                // 0 is Balanced and 1 is Unbalanced, and LinkAddressSize 0 is None, 1 is one byte
                // and 2 is two bytes. Reordering the items changes the saved codes.
                _conf.LinkMode = linkModeCombo.SelectedIndex;
                _conf.LinkConfirmMode = linkConfirmModeCombo.SelectedIndex;
                _conf.LinkAddressSize = linkAddressSizeCombo.SelectedIndex;
                // A combo with nothing selected reports SelectedIndex -1, and that -1 would be
                // stored as the code.
                _conf.CauseOfTransmissionSize = causeOfTransmissionSizeCombo.SelectedIndex;
            }
        }

        private void CustomInitialize()
        {
            if (_conf != null)
            {
                masterAddress.Value = _conf.MasterAddress;
                // Tooltip texts come from ProtParams positions 1 to 6, in this order.
                SetToolTip(masterAddress, _conf.ProtParams[1].Description);

                asduAddress.Value = _conf.AsduAddress;
                SetToolTip(asduAddress, _conf.ProtParams[2].Description);

                // A SelectedIndex outside -1 to item count minus one throws
                // ArgumentOutOfRangeException, so stored codes must fit the lists.
                linkModeCombo.SelectedIndex = _conf.LinkMode;
                SetToolTip(linkModeCombo, _conf.ProtParams[3].Description);

                linkConfirmModeCombo.SelectedIndex = _conf.LinkConfirmMode;
                SetToolTip(linkConfirmModeCombo, _conf.ProtParams[4].Description);

                linkAddressSizeCombo.SelectedIndex = _conf.LinkAddressSize;
                SetToolTip(linkAddressSizeCombo, _conf.ProtParams[5].Description);

                causeOfTransmissionSizeCombo.SelectedIndex = _conf.CauseOfTransmissionSize;
                SetToolTip(causeOfTransmissionSizeCombo, _conf.ProtParams[6].Description);
                // Return here so the text defaults below apply only when there is no config.
                return;
            }

            // Defaults are picked by text and must match the item strings exactly. "2 bytes" is
            // index 2 for link address size but index 1 for cause of transmission.
            linkModeCombo.SelectedItem = "Unbalanced";
            linkConfirmModeCombo.SelectedItem = "Always";
            linkAddressSizeCombo.SelectedItem = "2 bytes";
            causeOfTransmissionSizeCombo.SelectedItem = "2 bytes";
        }

        /// <summary>
        /// The tip is put on each child of ctrl, not on ctrl itself.
        /// </summary>
        private void SetToolTip(Control ctrl, string tip)
        {
            foreach (Control c in ctrl.Controls)
            {
                // Each child gets its own ToolTip instance.
                ToolTip tt = new ToolTip();
                tt.SetToolTip(c, tip);
            }
        }

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose call releases components; base.Dispose runs in both cases
			// and also disposes the child controls in Controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Creates the labels, combos and up-downs and gives both address editors a range of 1 to
        /// 65535 with a start value of 1. It also fixes each combo's item list, whose order defines
        /// the stored codes. It must run before CustomInitialize, which reads and sets these
        /// controls.
        /// </summary>
        protected void InitializeComponent()
		{
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.linkModeCombo = new System.Windows.Forms.ComboBox();
            this.linkConfirmModeCombo = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.causeOfTransmissionSizeCombo = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.linkAddressSizeCombo = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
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
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(20, 130);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(60, 13);
            this.label8.TabIndex = 49;
            this.label8.Text = "Link Mode:";
            // 
            // linkModeCombo
            // 
            this.linkModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.linkModeCombo.FormattingEnabled = true;
            this.linkModeCombo.Items.AddRange(new object[] {
            "Balanced",
            "Unbalanced"});
            this.linkModeCombo.Location = new System.Drawing.Point(23, 146);
            this.linkModeCombo.Name = "linkModeCombo";
            this.linkModeCombo.Size = new System.Drawing.Size(180, 21);
            this.linkModeCombo.TabIndex = 5;
            // 
            // linkConfirmModeCombo
            // 
            this.linkConfirmModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.linkConfirmModeCombo.FormattingEnabled = true;
            this.linkConfirmModeCombo.Items.AddRange(new object[] {
            "Never",
            "Only for multi-frame message fragments",
            "Always"});
            this.linkConfirmModeCombo.Location = new System.Drawing.Point(23, 192);
            this.linkConfirmModeCombo.Name = "linkConfirmModeCombo";
            this.linkConfirmModeCombo.Size = new System.Drawing.Size(180, 21);
            this.linkConfirmModeCombo.TabIndex = 64;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(20, 176);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(98, 13);
            this.label9.TabIndex = 65;
            this.label9.Text = "Link Confirm Mode:";
            // 
            // causeOfTransmissionSizeCombo
            // 
            this.causeOfTransmissionSizeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.causeOfTransmissionSizeCombo.FormattingEnabled = true;
            this.causeOfTransmissionSizeCombo.Items.AddRange(new object[] {
            "1 byte",
            "2 bytes"});
            this.causeOfTransmissionSizeCombo.Location = new System.Drawing.Point(23, 284);
            this.causeOfTransmissionSizeCombo.Name = "causeOfTransmissionSizeCombo";
            this.causeOfTransmissionSizeCombo.Size = new System.Drawing.Size(180, 21);
            this.causeOfTransmissionSizeCombo.TabIndex = 68;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(20, 268);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(145, 13);
            this.label11.TabIndex = 69;
            this.label11.Text = "Cause of Transmission (Size):";
            // 
            // linkAddressSizeCombo
            // 
            this.linkAddressSizeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.linkAddressSizeCombo.FormattingEnabled = true;
            this.linkAddressSizeCombo.Items.AddRange(new object[] {
            "None",
            "1 byte",
            "2 bytes"});
            this.linkAddressSizeCombo.Location = new System.Drawing.Point(23, 238);
            this.linkAddressSizeCombo.Name = "linkAddressSizeCombo";
            this.linkAddressSizeCombo.Size = new System.Drawing.Size(180, 21);
            this.linkAddressSizeCombo.TabIndex = 66;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(20, 222);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(100, 13);
            this.label12.TabIndex = 67;
            this.label12.Text = "Link Address (Size):";
            // 
            // asduAddress
            // 
            this.asduAddress.ErrorColor = System.Drawing.Color.Red;
            this.asduAddress.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.asduAddress.Increment = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.asduAddress.Label = "ASDU Address:";
            this.asduAddress.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.asduAddress.LabelWidth = 83;
            this.asduAddress.Location = new System.Drawing.Point(20, 84);
            this.asduAddress.Maximum = (double)new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.asduAddress.Minimum = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.asduAddress.Name = "asduAddress";
            this.asduAddress.Size = new System.Drawing.Size(153, 36);
            this.asduAddress.TabIndex = 62;
            this.asduAddress.UpDownWidth = 90;
            this.asduAddress.Value = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // masterAddress
            // 
            this.masterAddress.ErrorColor = System.Drawing.Color.Red;
            this.masterAddress.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.masterAddress.Increment = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.masterAddress.Label = "Master Address:";
            this.masterAddress.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.masterAddress.LabelWidth = 83;
            this.masterAddress.Location = new System.Drawing.Point(20, 38);
            this.masterAddress.Maximum = (double)new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.masterAddress.Minimum = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.masterAddress.Name = "masterAddress";
            this.masterAddress.Size = new System.Drawing.Size(153, 36);
            this.masterAddress.TabIndex = 59;
            this.masterAddress.UpDownWidth = 90;
            this.masterAddress.Value = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // Iec101LinkControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(248)))));
            this.Controls.Add(this.causeOfTransmissionSizeCombo);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.linkAddressSizeCombo);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.linkConfirmModeCombo);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.asduAddress);
            this.Controls.Add(this.masterAddress);
            this.Controls.Add(this.linkModeCombo);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Name = "Iec101LinkControl";
            this.Size = new System.Drawing.Size(385, 380);
            this.Tag = "Link";
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        /// <summary>
        /// DropDownList style blocks typed text, so the only possible selections are the listed
        /// items.
        /// </summary>
        private System.Windows.Forms.ComboBox linkModeCombo;
        private System.Windows.Forms.ComboBox linkConfirmModeCombo;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox causeOfTransmissionSizeCombo;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox linkAddressSizeCombo;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// The Value, Minimum and Maximum of these editors are doubles, which is why UpdateConfig
        /// converts them.
        /// </summary>
        private RtuAdmin.App.Common.Controls.CustomNumericUpDown asduAddress;
        private RtuAdmin.App.Common.Controls.CustomNumericUpDown masterAddress;
	}
}
