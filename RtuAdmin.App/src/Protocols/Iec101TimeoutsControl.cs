/*
 * A WinForms panel that edits the link timeout, receive timeout and retry count of an
 * Iec101ProtocolConfig. InitializeComponent sets each editor's step, range and default value. If a
 * config is present, CustomInitialize then overwrites those values from the config and attaches
 * tooltips. UpdateConfig copies the values back, converting the timeouts to uint and the retry
 * count to int, and does nothing when there is no config.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Common.Controls;
using RtuAdmin.Framework;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
	/// <summary>
	/// Edits the link timeout, receive timeout and retry count of an Iec101ProtocolConfig. Without
	/// a config it shows the designer defaults of 2000 ms, 15000 ms and 3 retries.
	/// </summary>
	public class Iec101TimeoutsControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Null when the parameterless constructor was used.
        /// </summary>
        private readonly Iec101ProtocolConfig _conf;
        private readonly System.ComponentModel.IContainer components = null;

        public Iec101TimeoutsControl()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
            _conf = null;
            // Must run after InitializeComponent, which creates the up-down controls that
            // CustomInitialize fills.
            CustomInitialize();
		}

        public Iec101TimeoutsControl(Iec101ProtocolConfig conf)
        {
            // Setting _conf before InitializeComponent, unlike the parameterless constructor,
            // makes no difference, because only CustomInitialize reads it.
            _conf = conf;
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            if (_conf != null)
            {
                // The timeout maximum, decimal bits {-1,0,0,0}, is 4294967295 (uint.MaxValue), so
                // this conversion cannot overflow.
                _conf.LinkTimeout = Convert.ToUInt32(linkTimeoutUpDown.Value);
                // Convert.ToUInt32 rounds a fractional value to the nearest integer, with ties
                // going to even; for example, 2000.5 becomes 2000.
                _conf.ReceiveTimeout = Convert.ToUInt32(receiveTimeoutUpDown.Value);
                // The retries range of 0 to 65535 fits in an int. Zero is allowed here, while both
                // timeouts have a minimum of 1.
                _conf.Retries = Convert.ToInt32(retriesUpDown.Value);
            }
        }

        private void CustomInitialize()
        {
            if (_conf != null)
            {
                linkTimeoutUpDown.Value = _conf.LinkTimeout;
                // Tooltip texts are read from ProtParams by fixed position (7 to 9), so these
                // indices must match that list's order.
                SetToolTip(linkTimeoutUpDown, _conf.ProtParams[7].Description);

                receiveTimeoutUpDown.Value = _conf.ReceiveTimeout;
                SetToolTip(receiveTimeoutUpDown, _conf.ProtParams[8].Description);

                retriesUpDown.Value = _conf.Retries;
                SetToolTip(retriesUpDown, _conf.ProtParams[9].Description);
            }
        }

        /// <summary>
        /// The tip is put on each child of ctrl, not on ctrl itself. A control with no children
        /// gets no tip.
        /// </summary>
        private void SetToolTip(Control ctrl, string tip)
        {
            foreach (Control c in ctrl.Controls)
            {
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
			// components is released only on an explicit Dispose; base.Dispose also disposes the
			// child controls.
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
        /// Both timeouts step by 100 ms and allow values from 1 to uint.MaxValue. Retries steps by
        /// 1 and allows values from 0 to 65535.
        /// </summary>
        protected void InitializeComponent()
		{
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.linkTimeoutUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.retriesUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.receiveTimeoutUpDown = new RtuAdmin.App.Common.Controls.CustomNumericUpDown();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label7.Location = new System.Drawing.Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(84, 13);
            this.label7.TabIndex = 38;
            this.label7.Text = "Timeout settings";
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
            // linkTimeoutUpDown
            // 
            this.linkTimeoutUpDown.ErrorColor = System.Drawing.Color.Red;
            this.linkTimeoutUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.linkTimeoutUpDown.Increment = (double)new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.linkTimeoutUpDown.Label = "Link Timeout (ms):";
            this.linkTimeoutUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.linkTimeoutUpDown.LabelWidth = 83;
            this.linkTimeoutUpDown.Location = new System.Drawing.Point(20, 38);
            this.linkTimeoutUpDown.Maximum = (double)new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.linkTimeoutUpDown.Minimum = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.linkTimeoutUpDown.Name = "linkTimeoutUpDown";
            this.linkTimeoutUpDown.Size = new System.Drawing.Size(104, 36);
            this.linkTimeoutUpDown.TabIndex = 6;
            this.linkTimeoutUpDown.UpDownWidth = 90;
            this.linkTimeoutUpDown.Value = (double)new decimal(new int[] {
            2000,
            0,
            0,
            0});
            // 
            // retriesUpDown
            // 
            this.retriesUpDown.ErrorColor = System.Drawing.Color.Red;
            this.retriesUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.retriesUpDown.Increment = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.retriesUpDown.Label = "Retries:";
            this.retriesUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.retriesUpDown.LabelWidth = 83;
            this.retriesUpDown.Location = new System.Drawing.Point(20, 84);
            this.retriesUpDown.Maximum = (double)new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.retriesUpDown.Minimum = (double)new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.retriesUpDown.Name = "retriesUpDown";
            this.retriesUpDown.Size = new System.Drawing.Size(104, 36);
            this.retriesUpDown.TabIndex = 7;
            this.retriesUpDown.UpDownWidth = 90;
            this.retriesUpDown.Value = (double)new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // receiveTimeoutUpDown
            // 
            this.receiveTimeoutUpDown.ErrorColor = System.Drawing.Color.Red;
            this.receiveTimeoutUpDown.ErrorPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
            this.receiveTimeoutUpDown.Increment = (double)new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.receiveTimeoutUpDown.Label = "Receive Timeout (ms):";
            this.receiveTimeoutUpDown.LabelPosition = RtuAdmin.App.Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
            this.receiveTimeoutUpDown.LabelWidth = 113;
            this.receiveTimeoutUpDown.Location = new System.Drawing.Point(20, 130);
            this.receiveTimeoutUpDown.Maximum = (double)new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.receiveTimeoutUpDown.Minimum = (double)new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.receiveTimeoutUpDown.Name = "receiveTimeoutUpDown";
            this.receiveTimeoutUpDown.Size = new System.Drawing.Size(116, 36);
            this.receiveTimeoutUpDown.TabIndex = 70;
            this.receiveTimeoutUpDown.UpDownWidth = 90;
            this.receiveTimeoutUpDown.Value = (double)new decimal(new int[] {
            15000,
            0,
            0,
            0});
            // 
            // Iec101TimeoutsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(248)))));
            this.Controls.Add(this.receiveTimeoutUpDown);
            this.Controls.Add(this.retriesUpDown);
            this.Controls.Add(this.linkTimeoutUpDown);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Name = "Iec101TimeoutsControl";
            this.Size = new System.Drawing.Size(385, 380);
            this.Tag = "Timeouts";
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private RtuAdmin.App.Common.Controls.CustomNumericUpDown linkTimeoutUpDown;
        private RtuAdmin.App.Common.Controls.CustomNumericUpDown retriesUpDown;
        private RtuAdmin.App.Common.Controls.CustomNumericUpDown receiveTimeoutUpDown;
	}
}
