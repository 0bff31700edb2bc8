/*
 * Edits the public and private SNMP community names: the constructor fills two text boxes from the
 * config, UpdateConfig copies their text back, and a shared KeyDown/KeyPress pair filters what is
 * typed into both boxes.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolConfigSNMPDaemonControl : UserControl
    {
        private readonly SnmpDaemonSlaveProtocolConfig _conf;
        /// <summary>
        /// text_KeyDown sets this flag and text_KeyPress reads it for the same keystroke, since
        /// KeyDown fires first.
        /// </summary>
        private bool _goodKey = false;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label6;
        private Label label7;
        private TextBox privateCommunityField;
        private TextBox publicCommunityField;
        private Label publicCommunityLabel;

        public ProtocolConfigSNMPDaemonControl(SnmpDaemonSlaveProtocolConfig conf)
        {
            _conf = conf;
            InitializeComponent();
            // Runs after InitializeComponent, so the config's names replace the designer's default
            // "public" and "private" text.
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            _conf.CommunityPublic = publicCommunityField.Text;
            _conf.CommunityPrivate = privateCommunityField.Text;
        }

        private void CustomInitialize()
        {
            publicCommunityField.Text = _conf.CommunityPublic;
            privateCommunityField.Text = _conf.CommunityPrivate;
        }

        private void text_KeyDown(object sender, KeyEventArgs e)
        {
            // Only letters A-Z, digits, backspace and delete are allowed as input.
            bool isLetterAZ = ((int) e.KeyCode >= 65 && (int) e.KeyCode <= 90);
            // Letter keys pass even with Shift held. Digit keys, top-row codes 48–57 or keypad
            // codes 96–105, pass only with no modifier, so Shift+2 is refused.
            bool isNumber = ((((int) e.KeyCode >= 48 && (int) e.KeyCode <= 57) ||
                               ((int) e.KeyCode >= 96 && (int) e.KeyCode <= 105)) &&
                              e.Modifiers == Keys.None);
            bool isBack = (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete);
            _goodKey = isLetterAZ || isNumber || isBack;
        }

        private void text_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the event handled keeps the character out of the box. Keys that raise no
            // KeyPress, such as arrows, are not filtered here.
            if (!_goodKey)
            {
                e.Handled = true;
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

        private void InitializeComponent()
        {
            label7 = new Label();
            label6 = new Label();
            publicCommunityLabel = new Label();
            publicCommunityField = new TextBox();
            privateCommunityField = new TextBox();
            label1 = new Label();
            SuspendLayout();
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            label7.Location = new System.Drawing.Point(10, 10);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(90, 13);
            label7.TabIndex = 29;
            label7.Text = "Protocols settings";
            label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label6
            // 
            label6.BorderStyle = BorderStyle.Fixed3D;
            label6.Location = new System.Drawing.Point(87, 16);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(290, 2);
            label6.TabIndex = 28;
            // 
            // publicCommunityLabel
            // 
            publicCommunityLabel.AutoSize = true;
            publicCommunityLabel.Location = new System.Drawing.Point(20, 36);
            publicCommunityLabel.Name = "publicCommunityLabel";
            publicCommunityLabel.Size = new System.Drawing.Size(121, 13);
            publicCommunityLabel.TabIndex = 30;
            publicCommunityLabel.Text = "Public community name:";
            // 
            // publicCommunityField
            // 
            publicCommunityField.Location = new System.Drawing.Point(23, 53);
            publicCommunityField.Name = "publicCommunityField";
            publicCommunityField.Size = new System.Drawing.Size(200, 20);
            publicCommunityField.TabIndex = 31;
            publicCommunityField.Text = "public";
            publicCommunityField.KeyDown += new KeyEventHandler(text_KeyDown);
            publicCommunityField.KeyPress += new KeyPressEventHandler(text_KeyPress);
            // 
            // privateCommunityField
            // 
            privateCommunityField.Location = new System.Drawing.Point(23, 98);
            privateCommunityField.Name = "privateCommunityField";
            privateCommunityField.Size = new System.Drawing.Size(200, 20);
            privateCommunityField.TabIndex = 33;
            privateCommunityField.Text = "private";
            privateCommunityField.KeyDown += new KeyEventHandler(text_KeyDown);
            privateCommunityField.KeyPress += new KeyPressEventHandler(text_KeyPress);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(20, 82);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(125, 13);
            label1.TabIndex = 32;
            label1.Text = "Private community name:";
            // 
            // ProtocolConfigSNMPDaemonControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(250, 249, 248);
            Controls.Add(privateCommunityField);
            Controls.Add(label1);
            Controls.Add(publicCommunityField);
            Controls.Add(publicCommunityLabel);
            Controls.Add(label7);
            Controls.Add(label6);
            Name = "ProtocolConfigSNMPDaemonControl";
            Size = new System.Drawing.Size(385, 380);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
