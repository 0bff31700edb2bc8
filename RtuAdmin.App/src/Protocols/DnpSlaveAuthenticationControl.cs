/*
 * Windows Forms page that edits the authentication settings of a protocol configuration object.
 * The constructor builds the controls, then copies the object's current values into them.
 * UpdateConfig writes the edited values back to the object. The checkbox enables or disables the
 * panel that holds the key and timeout fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Protocols
{
	public class DnpSlaveAuthenticationControl : UserControl
	{
		private readonly DnpSlaveProtocolConfig _conf;
		private readonly IContainer components;

		private HexKeyBox authKeyBox;

		private Label authKeyLabel;

		private Panel authPanel;

		private NumericUpDown keyTimeoutNumeric;

		private Label label1;

		private Label label2;

		private Label label6;

		private Label label7;

		private NumericUpDown replyTimeoutNumeric;

		private CheckBox requireAuthCheck;

		public DnpSlaveAuthenticationControl(DnpSlaveProtocolConfig conf)
		{
			_conf = conf;
			InitializeComponent();
			// CustomInitialize has to run after InitializeComponent, because it reads and sets the
			// controls created there.
			CustomInitialize();
		}

		public void UpdateConfig()
		{
			_conf.RequireAuthentication = requireAuthCheck.Checked;
			_conf.AuthUpdateKey = authKeyBox.Text;
			// The casts drop any fraction. Each value is already limited by the control's range: 0
			// to 99999 for the key timeout and 2 to 600 for the reply timeout.
			_conf.SessionKeyTimeout = (int) keyTimeoutNumeric.Value;
			_conf.ReplyTimeout = (int) replyTimeoutNumeric.Value;
		}

		private void CustomInitialize()
		{
			requireAuthCheck.Checked = _conf.RequireAuthentication;
			SetToolTip(requireAuthCheck, _conf.ProtParams[29].Description);
			authKeyBox.Text = _conf.AuthUpdateKey;
			// Setting Value outside Minimum or Maximum throws ArgumentOutOfRangeException. For
			// example, a stored reply timeout of 1 would throw here.
			keyTimeoutNumeric.Value = _conf.SessionKeyTimeout;
			replyTimeoutNumeric.Value = _conf.ReplyTimeout;
			SetToolTip(authKeyBox, _conf.ProtParams[30].Description);
			// This line is needed when the stored flag is false. In that case Checked does not
			// change, CheckedChanged never fires, and the panel would otherwise stay enabled.
			authPanel.Enabled = requireAuthCheck.Checked;
		}

		private void SetToolTip(Control ctrl, string tip)
		{
			// Tips attach only to the child controls of ctrl, not to ctrl itself. If ctrl has no
			// children, nothing is set.
			foreach (Control subCtrl in ctrl.Controls)
			{
				var toolTip1 = new ToolTip();
				toolTip1.SetToolTip(subCtrl, tip);
			}
		}

		private void requireAuthCheck_CheckedChanged(object sender, EventArgs e)
		{
			authPanel.Enabled = requireAuthCheck.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			label7 = new Label();
			label6 = new Label();
			requireAuthCheck = new CheckBox();
			authKeyLabel = new Label();
			authKeyBox = new HexKeyBox();
			label1 = new Label();
			keyTimeoutNumeric = new NumericUpDown();
			label2 = new Label();
			replyTimeoutNumeric = new NumericUpDown();
			authPanel = new Panel();
			keyTimeoutNumeric.BeginInit();
			replyTimeoutNumeric.BeginInit();
			authPanel.SuspendLayout();
			SuspendLayout();
			label7.AutoSize = true;
			label7.ForeColor = SystemColors.ActiveCaption;
			label7.Location = new Point(10, 10);
			label7.Name = "label7";
			label7.Size = new Size(114, 13);
			label7.TabIndex = 60;
			label7.Text = "Authentication settings";
			label7.TextAlign = ContentAlignment.TopCenter;
			label6.BorderStyle = BorderStyle.Fixed3D;
			label6.Location = new Point(87, 16);
			label6.Name = "label6";
			label6.Size = new Size(290, 2);
			label6.TabIndex = 59;
			requireAuthCheck.AutoSize = true;
			requireAuthCheck.Location = new Point(20, 40);
			requireAuthCheck.Name = "requireAuthCheck";
			requireAuthCheck.Size = new Size(227, 17);
			requireAuthCheck.TabIndex = 61;
			requireAuthCheck.Text = "Require authentication for critical functions";
			requireAuthCheck.UseVisualStyleBackColor = true;
			requireAuthCheck.CheckedChanged += requireAuthCheck_CheckedChanged;
			authKeyLabel.AutoSize = true;
			authKeyLabel.Location = new Point(0, 0);
			authKeyLabel.Name = "authKeyLabel";
			authKeyLabel.Size = new Size(62, 13);
			authKeyLabel.TabIndex = 62;
			authKeyLabel.Text = "Update key";
			authKeyBox.BackColor = SystemColors.Window;
			authKeyBox.BoxWidth = 20;
			authKeyBox.Location = new Point(3, 16);
			authKeyBox.Name = "authKeyBox";
			authKeyBox.NumBoxes = 16;
			authKeyBox.Separator = " ";
			authKeyBox.Size = new Size(326, 24);
			authKeyBox.TabIndex = 62;
			label1.AutoSize = true;
			label1.Location = new Point(0, 46);
			label1.Name = "label1";
			label1.Size = new Size(146, 13);
			label1.TabIndex = 65;
			label1.Text = "Session key timeout (minutes)";
			keyTimeoutNumeric.Location = new Point(3, 62);
			NumericUpDown num = keyTimeoutNumeric;
			int[] bits = new int[4];
			bits[0] = 99999;
			num.Maximum = new decimal(bits);
			keyTimeoutNumeric.Name = "keyTimeoutNumeric";
			keyTimeoutNumeric.Size = new Size(90, 20);
			keyTimeoutNumeric.TabIndex = 63;
			NumericUpDown num2 = keyTimeoutNumeric;
			int[] bits2 = new int[4];
			bits2[0] = 30;
			num2.Value = new decimal(bits2);
			label2.AutoSize = true;
			label2.Location = new Point(0, 92);
			label2.Name = "label2";
			label2.Size = new Size(186, 13);
			label2.TabIndex = 67;
			label2.Text = "Authentication reply timeout (seconds)";
			replyTimeoutNumeric.Location = new Point(3, 108);
			NumericUpDown num3 = replyTimeoutNumeric;
			int[] bits3 = new int[4];
			bits3[0] = 600;
			num3.Maximum = new decimal(bits3);
			NumericUpDown num4 = replyTimeoutNumeric;
			int[] bits4 = new int[4];
			bits4[0] = 2;
			num4.Minimum = new decimal(bits4);
			replyTimeoutNumeric.Name = "replyTimeoutNumeric";
			replyTimeoutNumeric.Size = new Size(90, 20);
			replyTimeoutNumeric.TabIndex = 64;
			NumericUpDown num5 = replyTimeoutNumeric;
			int[] bits5 = new int[4];
			bits5[0] = 2;
			num5.Value = new decimal(bits5);
			authPanel.Controls.Add(authKeyLabel);
			authPanel.Controls.Add(replyTimeoutNumeric);
			authPanel.Controls.Add(authKeyBox);
			authPanel.Controls.Add(label2);
			authPanel.Controls.Add(label1);
			authPanel.Controls.Add(keyTimeoutNumeric);
			authPanel.Location = new Point(17, 66);
			authPanel.Name = "authPanel";
			authPanel.Size = new Size(365, 180);
			authPanel.TabIndex = 68;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.FromArgb(250, 249, 248);
			Controls.Add(authPanel);
			Controls.Add(requireAuthCheck);
			Controls.Add(label7);
			Controls.Add(label6);
			Name = "DnpSlaveAuthenticationControl";
			Size = new Size(385, 380);
			Tag = "Authentication";
			keyTimeoutNumeric.EndInit();
			replyTimeoutNumeric.EndInit();
			authPanel.ResumeLayout(false);
			authPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
