/*
 * A WinForms user control for editing modem settings: an external-modem switch, an initialisation
 * string, and three timeouts labelled in seconds. Each public property reads or writes its child
 * control directly. The checkbox's CheckedChanged handler enables the settings panel, which starts
 * disabled.
 */
using System;
using System.Windows.Forms;

namespace RtuAdmin.App
{
  public class ModemConfigControl : UserControl
  {
    private readonly System.ComponentModel.IContainer components;
    private Label dialTimeoutLabel;
    private NumericUpDown dialTimeoutUpDown;
    private GroupBox groupBox1;
    private NumericUpDown hangupAfterUpDown;
    private NumericUpDown inactivityUpDown;
    private Button initDefaultButton;
    private TextBox initStringBox;
    private Label initStringLabel;
    private Label label4;
    private Label label5;
    private CheckBox modemCheck;
    private Panel settingsPanel;

    public ModemConfigControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The int is assigned to NumericUpDown.Value, so a value outside 0 to 10000 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public int DialTimeout
    {
      get { return (int) dialTimeoutUpDown.Value; }
      set { dialTimeoutUpDown.Value = value; }
    }

    public int HangupAfter
    {
      get { return (int) hangupAfterUpDown.Value; }
      set { hangupAfterUpDown.Value = value; }
    }

    public bool HasModem
    {
      get { return modemCheck.Checked; }
      set { modemCheck.Checked = value; }
    }

    public string InitString
    {
      get { return initStringBox.Text; }
      set { initStringBox.Text = value; }
    }

    public int OnlineInactivity
    {
      get { return (int) inactivityUpDown.Value; }
      set { inactivityUpDown.Value = value; }
    }

    /// <summary>
    /// Checking the box fires CheckedChanged, which enables the panel. The checkbox is then hidden
    /// and the panel moved up 30 pixels into its space. A second call moves it up again.
    /// </summary>
    public void MakeFixedModemPort()
    {
      HasModem = true;
      modemCheck.Visible = false;
      settingsPanel.Location = new System.Drawing.Point(settingsPanel.Location.X, settingsPanel.Location.Y - 30);
    }

    private void initDefaultButton_Click(object sender, EventArgs e)
    {
      // Restores the string the designer sets at startup.
      InitString = "AT&FTE0V0S0=2&W";
    }

    private void modemCheck_CheckedChanged(object sender, EventArgs e)
    {
      // The settings stay editable only while the box is checked.
      settingsPanel.Enabled = modemCheck.Checked;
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
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.settingsPanel = new System.Windows.Forms.Panel();
      this.initDefaultButton = new System.Windows.Forms.Button();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.dialTimeoutLabel = new System.Windows.Forms.Label();
      this.hangupAfterUpDown = new System.Windows.Forms.NumericUpDown();
      this.inactivityUpDown = new System.Windows.Forms.NumericUpDown();
      this.dialTimeoutUpDown = new System.Windows.Forms.NumericUpDown();
      this.initStringLabel = new System.Windows.Forms.Label();
      this.initStringBox = new System.Windows.Forms.TextBox();
      this.modemCheck = new System.Windows.Forms.CheckBox();
      this.groupBox1.SuspendLayout();
      this.settingsPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.hangupAfterUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.inactivityUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dialTimeoutUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.settingsPanel);
      this.groupBox1.Controls.Add(this.modemCheck);
      this.groupBox1.Location = new System.Drawing.Point(10, 10);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(361, 356);
      this.groupBox1.TabIndex = 35;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Modem Settings";
      // 
      // settingsPanel
      // 
      this.settingsPanel.Controls.Add(this.initDefaultButton);
      this.settingsPanel.Controls.Add(this.label5);
      this.settingsPanel.Controls.Add(this.label4);
      this.settingsPanel.Controls.Add(this.dialTimeoutLabel);
      this.settingsPanel.Controls.Add(this.hangupAfterUpDown);
      this.settingsPanel.Controls.Add(this.inactivityUpDown);
      this.settingsPanel.Controls.Add(this.dialTimeoutUpDown);
      this.settingsPanel.Controls.Add(this.initStringLabel);
      this.settingsPanel.Controls.Add(this.initStringBox);
      this.settingsPanel.Enabled = false;
      this.settingsPanel.Location = new System.Drawing.Point(6, 50);
      this.settingsPanel.Name = "settingsPanel";
      this.settingsPanel.Size = new System.Drawing.Size(349, 237);
      this.settingsPanel.TabIndex = 1;
      // 
      // initDefaultButton
      // 
      this.initDefaultButton.Location = new System.Drawing.Point(223, 22);
      this.initDefaultButton.Name = "initDefaultButton";
      this.initDefaultButton.Size = new System.Drawing.Size(50, 23);
      this.initDefaultButton.TabIndex = 5;
      this.initDefaultButton.Text = "Default";
      this.initDefaultButton.UseVisualStyleBackColor = true;
      this.initDefaultButton.Click += new System.EventHandler(this.initDefaultButton_Click);
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(14, 146);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(134, 13);
      this.label5.TabIndex = 9;
      this.label5.Text = "Hangup timeout (seconds):";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(14, 100);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(138, 13);
      this.label4.TabIndex = 8;
      this.label4.Text = "Inactivity timeout (seconds):";
      // 
      // dialTimeoutLabel
      // 
      this.dialTimeoutLabel.AutoSize = true;
      this.dialTimeoutLabel.Location = new System.Drawing.Point(14, 54);
      this.dialTimeoutLabel.Name = "dialTimeoutLabel";
      this.dialTimeoutLabel.Size = new System.Drawing.Size(114, 13);
      this.dialTimeoutLabel.TabIndex = 7;
      this.dialTimeoutLabel.Text = "Dial timeout (seconds):";
      // 
      // hangupAfterUpDown
      // 
      this.hangupAfterUpDown.Location = new System.Drawing.Point(17, 162);
      this.hangupAfterUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.hangupAfterUpDown.Name = "hangupAfterUpDown";
      this.hangupAfterUpDown.Size = new System.Drawing.Size(60, 20);
      this.hangupAfterUpDown.TabIndex = 4;
      this.hangupAfterUpDown.Value = new decimal(new int[] {
            300,
            0,
            0,
            0});
      // 
      // inactivityUpDown
      // 
      this.inactivityUpDown.Location = new System.Drawing.Point(17, 116);
      this.inactivityUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.inactivityUpDown.Name = "inactivityUpDown";
      this.inactivityUpDown.Size = new System.Drawing.Size(60, 20);
      this.inactivityUpDown.TabIndex = 3;
      this.inactivityUpDown.Value = new decimal(new int[] {
            300,
            0,
            0,
            0});
      // 
      // dialTimeoutUpDown
      // 
      this.dialTimeoutUpDown.Location = new System.Drawing.Point(17, 70);
      this.dialTimeoutUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.dialTimeoutUpDown.Name = "dialTimeoutUpDown";
      this.dialTimeoutUpDown.Size = new System.Drawing.Size(60, 20);
      this.dialTimeoutUpDown.TabIndex = 2;
      this.dialTimeoutUpDown.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
      // 
      // initStringLabel
      // 
      this.initStringLabel.AutoSize = true;
      this.initStringLabel.Location = new System.Drawing.Point(14, 8);
      this.initStringLabel.Name = "initStringLabel";
      this.initStringLabel.Size = new System.Drawing.Size(92, 13);
      this.initStringLabel.TabIndex = 1;
      this.initStringLabel.Text = "Initialisation string:";
      // 
      // initStringBox
      // 
      this.initStringBox.Location = new System.Drawing.Point(17, 24);
      this.initStringBox.MaxLength = 30;
      this.initStringBox.Name = "initStringBox";
      this.initStringBox.Size = new System.Drawing.Size(200, 20);
      this.initStringBox.TabIndex = 1;
      this.initStringBox.Text = "AT&FTE0V0S0=2&W";
      // 
      // modemCheck
      // 
      this.modemCheck.AutoSize = true;
      this.modemCheck.Location = new System.Drawing.Point(23, 30);
      this.modemCheck.Name = "modemCheck";
      this.modemCheck.Size = new System.Drawing.Size(174, 17);
      this.modemCheck.TabIndex = 0;
      this.modemCheck.Text = "Enable external modem support";
      this.modemCheck.UseVisualStyleBackColor = true;
      this.modemCheck.CheckedChanged += new System.EventHandler(this.modemCheck_CheckedChanged);
      // 
      // ModemConfigControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBox1);
      this.Name = "ModemConfigControl";
      this.Size = new System.Drawing.Size(386, 382);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.settingsPanel.ResumeLayout(false);
      this.settingsPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.hangupAfterUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.inactivityUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dialTimeoutUpDown)).EndInit();
      this.ResumeLayout(false);

    }
  }
}
