/*
 * Lets the user edit an EventLogFilter in place. CustomInitialize copies the filter's max number,
 * RTU, type, priority and its start and finish times (seconds after 1970-01-01) into the controls.
 * The Range Start and Range Finish buttons join the calendar's selected day with the time picker's
 * clock into the two range fields. OK checks that start is not after finish, then writes every
 * value back. Cancel and closing the dialog leave the filter unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.Kingfisher;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.EventLog
{
	/// <summary>
	/// Dialog for editing the event log filter.
	/// </summary>
	public class EventLogFilterDlg : Form
	{
        private readonly IOwningWindow _parentView;
	    private readonly EventLogFilter _elFilter;
        /// <summary>
        /// Hold the chosen range between button clicks and OK; they are seeded from the filter by
        /// CustomInitialize.
        /// </summary>
        private DateTime _dtFinishRange;
        private DateTime _dtStartRange;
        private Button btnClearCurrent;
        private Button btnRangeFinish;
        private Button btnRangeStart;
        private Button btnUpdate;
        private Button cancelButton;
        private readonly IContainer components;
        private DateTimePicker dtTime;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox6;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Button okButton;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private NumericUpDown txtMaxNumber;
        private NumericUpDown txtPriority;
        private NumericUpDown txtRTU;
        private TextBox txtRangeFinish;
        private TextBox txtRangeStart;
        private NumericUpDown txtType;
        private MonthCalendar dtDate;
        private TabPage GeneralTab;

        /// <summary>
        /// InitializeComponent must run first, because it creates the controls that
        /// CustomInitialize fills.
        /// </summary>
        public EventLogFilterDlg(IOwningWindow parentView, EventLogFilter elFilter)
		{
            _parentView = parentView;
            _elFilter = elFilter;

			InitializeComponent();
		    CustomInitialize();
        }

        #region Base Dialog Functionality
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #endregion

        #region Windows Form Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		protected void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EventLogFilterDlg));
            this.tabControl1 = new TabControl();
            this.GeneralTab = new TabPage();
            this.txtMaxNumber = new NumericUpDown();
            this.label2 = new Label();
            this.txtPriority = new NumericUpDown();
            this.txtType = new NumericUpDown();
            this.label8 = new Label();
            this.txtRTU = new NumericUpDown();
            this.label1 = new Label();
            this.label5 = new Label();
            this.groupBox2 = new GroupBox();
            this.label7 = new Label();
            this.label6 = new Label();
            this.tabPage1 = new TabPage();
            this.groupBox6 = new GroupBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.txtRangeFinish = new TextBox();
            this.txtRangeStart = new TextBox();
            this.groupBox1 = new GroupBox();
            this.btnClearCurrent = new Button();
            this.btnUpdate = new Button();
            this.dtTime = new DateTimePicker();
            this.btnRangeStart = new Button();
            this.btnRangeFinish = new Button();
            this.dtDate = new MonthCalendar();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.tabControl1.SuspendLayout();
            this.GeneralTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaxNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPriority)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRTU)).BeginInit();
            this.tabPage1.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.GeneralTab);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new Point(9, 10);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(394, 408);
            this.tabControl1.TabIndex = 0;
            // 
            // GeneralTab
            // 
            this.GeneralTab.Controls.Add(this.txtMaxNumber);
            this.GeneralTab.Controls.Add(this.label2);
            this.GeneralTab.Controls.Add(this.txtPriority);
            this.GeneralTab.Controls.Add(this.txtType);
            this.GeneralTab.Controls.Add(this.label8);
            this.GeneralTab.Controls.Add(this.txtRTU);
            this.GeneralTab.Controls.Add(this.label1);
            this.GeneralTab.Controls.Add(this.label5);
            this.GeneralTab.Controls.Add(this.groupBox2);
            this.GeneralTab.Controls.Add(this.label7);
            this.GeneralTab.Controls.Add(this.label6);
            this.GeneralTab.Location = new Point(4, 22);
            this.GeneralTab.Name = "GeneralTab";
            this.GeneralTab.Padding = new Padding(3);
            this.GeneralTab.Size = new Size(386, 382);
            this.GeneralTab.TabIndex = 0;
            this.GeneralTab.Text = "General";
            this.GeneralTab.UseVisualStyleBackColor = true;
            // 
            // txtMaxNumber
            // 
            this.txtMaxNumber.Location = new Point(23, 46);
            this.txtMaxNumber.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.txtMaxNumber.Name = "txtMaxNumber";
            this.txtMaxNumber.Size = new Size(80, 20);
            this.txtMaxNumber.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(20, 164);
            this.label2.Name = "label2";
            this.label2.Size = new Size(41, 13);
            this.label2.TabIndex = 54;
            this.label2.Text = "Priority:";
            this.label2.TextAlign = ContentAlignment.TopCenter;
            // 
            // txtPriority
            // 
            this.txtPriority.Location = new Point(23, 180);
            this.txtPriority.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.txtPriority.Name = "txtPriority";
            this.txtPriority.Size = new Size(50, 20);
            this.txtPriority.TabIndex = 3;
            // 
            // txtType
            // 
            this.txtType.Location = new Point(23, 135);
            this.txtType.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.txtType.Name = "txtType";
            this.txtType.Size = new Size(50, 20);
            this.txtType.TabIndex = 2;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(20, 30);
            this.label8.Name = "label8";
            this.label8.Size = new Size(68, 13);
            this.label8.TabIndex = 52;
            this.label8.Text = "Max number:";
            // 
            // txtRTU
            // 
            this.txtRTU.Location = new Point(23, 90);
            this.txtRTU.Maximum = new decimal(new int[] {
            65520,
            0,
            0,
            0});
            this.txtRTU.Name = "txtRTU";
            this.txtRTU.Size = new Size(80, 20);
            this.txtRTU.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 119);
            this.label1.Name = "label1";
            this.label1.Size = new Size(34, 13);
            this.label1.TabIndex = 51;
            this.label1.Text = "Type:";
            this.label1.TextAlign = ContentAlignment.TopCenter;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(20, 74);
            this.label5.Name = "label5";
            this.label5.Size = new Size(33, 13);
            this.label5.TabIndex = 50;
            this.label5.Text = "RTU:";
            // 
            // groupBox2
            // 
            this.groupBox2.ForeColor = SystemColors.ActiveCaption;
            this.groupBox2.Location = new Point(23, 274);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(341, 89);
            this.groupBox2.TabIndex = 45;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Description";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = SystemColors.ActiveCaption;
            this.label7.Location = new Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new Size(45, 13);
            this.label7.TabIndex = 42;
            this.label7.Text = "Settings";
            // 
            // label6
            // 
            this.label6.BorderStyle = BorderStyle.Fixed3D;
            this.label6.Location = new Point(61, 16);
            this.label6.Name = "label6";
            this.label6.Size = new Size(310, 2);
            this.label6.TabIndex = 41;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox6);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(386, 382);
            this.tabPage1.TabIndex = 1;
            this.tabPage1.Text = "Date Range";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label4);
            this.groupBox6.Controls.Add(this.label3);
            this.groupBox6.Controls.Add(this.txtRangeFinish);
            this.groupBox6.Controls.Add(this.txtRangeStart);
            this.groupBox6.ForeColor = SystemColors.ActiveCaption;
            this.groupBox6.Location = new Point(10, 241);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new Size(365, 125);
            this.groupBox6.TabIndex = 0;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Date Range";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = SystemColors.ControlText;
            this.label4.Location = new Point(20, 60);
            this.label4.Name = "label4";
            this.label4.Size = new Size(72, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Range Finish:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = SystemColors.ControlText;
            this.label3.Location = new Point(20, 30);
            this.label3.Name = "label3";
            this.label3.Size = new Size(67, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Range Start:";
            // 
            // txtRangeFinish
            // 
            this.txtRangeFinish.Location = new Point(103, 57);
            this.txtRangeFinish.Name = "txtRangeFinish";
            this.txtRangeFinish.ReadOnly = true;
            this.txtRangeFinish.Size = new Size(182, 20);
            this.txtRangeFinish.TabIndex = 1;
            this.txtRangeFinish.TabStop = false;
            // 
            // txtRangeStart
            // 
            this.txtRangeStart.Location = new Point(103, 27);
            this.txtRangeStart.Name = "txtRangeStart";
            this.txtRangeStart.ReadOnly = true;
            this.txtRangeStart.Size = new Size(182, 20);
            this.txtRangeStart.TabIndex = 0;
            this.txtRangeStart.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnClearCurrent);
            this.groupBox1.Controls.Add(this.btnUpdate);
            this.groupBox1.Controls.Add(this.dtTime);
            this.groupBox1.Controls.Add(this.btnRangeStart);
            this.groupBox1.Controls.Add(this.btnRangeFinish);
            this.groupBox1.Controls.Add(this.dtDate);
            this.groupBox1.ForeColor = SystemColors.ActiveCaption;
            this.groupBox1.Location = new Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(365, 221);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Date";
            // 
            // btnClearCurrent
            // 
            this.btnClearCurrent.ForeColor = SystemColors.ControlText;
            this.btnClearCurrent.Location = new Point(244, 156);
            this.btnClearCurrent.Name = "btnClearCurrent";
            this.btnClearCurrent.Size = new Size(110, 23);
            this.btnClearCurrent.TabIndex = 4;
            this.btnClearCurrent.Text = "Clear Current";
            this.btnClearCurrent.UseVisualStyleBackColor = true;
            this.btnClearCurrent.Click += new EventHandler(this.BtnClearCurrentClick);
            // 
            // btnUpdate
            // 
            this.btnUpdate.ForeColor = SystemColors.ControlText;
            this.btnUpdate.Location = new Point(244, 185);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(110, 23);
            this.btnUpdate.TabIndex = 5;
            this.btnUpdate.Text = "Update Current";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // dtTime
            // 
            this.dtTime.CalendarTitleBackColor = SystemColors.ControlText;
            this.dtTime.Format = DateTimePickerFormat.Custom;
            this.dtTime.Location = new Point(12, 186);
            this.dtTime.Name = "dtTime";
            this.dtTime.ShowUpDown = true;
            this.dtTime.Size = new Size(178, 20);
            this.dtTime.TabIndex = 1;
            // 
            // btnRangeStart
            // 
            this.btnRangeStart.ForeColor = SystemColors.ControlText;
            this.btnRangeStart.Location = new Point(244, 19);
            this.btnRangeStart.Name = "btnRangeStart";
            this.btnRangeStart.Size = new Size(110, 23);
            this.btnRangeStart.TabIndex = 2;
            this.btnRangeStart.Text = "Range Start";
            this.btnRangeStart.UseVisualStyleBackColor = true;
            this.btnRangeStart.Click += new EventHandler(this.btnRangeStart_Click);
            // 
            // btnRangeFinish
            // 
            this.btnRangeFinish.ForeColor = SystemColors.ControlText;
            this.btnRangeFinish.Location = new Point(244, 48);
            this.btnRangeFinish.Name = "btnRangeFinish";
            this.btnRangeFinish.Size = new Size(110, 23);
            this.btnRangeFinish.TabIndex = 3;
            this.btnRangeFinish.Text = "Range Finish";
            this.btnRangeFinish.UseVisualStyleBackColor = true;
            this.btnRangeFinish.Click += new EventHandler(this.BtnRangeFinishClick);
            // 
            // dtDate
            // 
            this.dtDate.Location = new Point(12, 19);
            this.dtDate.MaxSelectionCount = 1;
            this.dtDate.MinDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            this.dtDate.Name = "dtDate";
            this.dtDate.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(247, 424);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(328, 424);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // EventLogFilterDlg
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(412, 456);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = false;
            this.Icon = (
            (Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EventLogFilterDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Event Log Filter";
            this.HelpButtonClicked += new CancelEventHandler(this.EventLogFilterDlgHelpButtonClicked);
            this.HelpRequested += new HelpEventHandler(this.EventLogFilterDlgHelpRequested);
            this.tabControl1.ResumeLayout(false);
            this.GeneralTab.ResumeLayout(false);
            this.GeneralTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaxNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPriority)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRTU)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Moves both the calendar's today marker and its selection, plus the time picker, to the
        /// current moment, so a following Range button records "now".
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            DateTime dt = DateTime.Now;
            dtDate.TodayDate = dt;
            dtDate.SetDate(dt);
            dtDate.Refresh();
            dtTime.Value = dt;
        }

        private void EventLogFilterDlgHelpButtonClicked(object sender, CancelEventArgs e)
        {
            OpenHelp();
        }

        private void EventLogFilterDlgHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

        private void BtnClearCurrentClick(object sender, EventArgs e)
        {
            // Resets the calendar and time picker to 1970-01-01 00:00:00. That is the calendar's
            // MinDate and the epoch of the filter's times, so a Range button pressed next stores 0
            // seconds.
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dtDate.TodayDate = dt;
            dtDate.SetDate(dt);
            dtDate.Refresh();
            dtTime.Value = dt;
        }

        private void BtnRangeFinishClick(object sender, EventArgs e)
        {
            DateTime dt = dtDate.SelectionStart;
            DateTime dtTimeLocal = dtTime.Value;
            // Takes the date from the calendar and the hour, minute and second from the picker, so
            // any milliseconds are dropped.
            _dtFinishRange = new DateTime(dt.Year, dt.Month, dt.Day, dtTimeLocal.Hour, dtTimeLocal.Minute,
                                            dtTimeLocal.Second);
            txtRangeFinish.Text = _dtFinishRange.ToString("dd'.'MM'.'yyyy HH':'mm':'ss");
        }

        private void CustomInitialize()
        {
           // Replaces the resource icon set in InitializeComponent with the executable's
           // associated icon.
           Icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            // NumericUpDown throws ArgumentOutOfRangeException for values outside its limits set
            // in InitializeComponent, for example a Type above 31 or a Priority above 7.
            txtMaxNumber.Value = _elFilter.MaxNumber;
            txtRTU.Value = _elFilter.RtuNumber;
            txtType.Value = _elFilter.Type;
            txtPriority.Value = _elFilter.Priority;

            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            // A StartTime of 86400 becomes 02.01.1970 00:00:00.
            _dtStartRange = dt.AddSeconds(_elFilter.StartTime);
            _dtFinishRange = dt.AddSeconds(_elFilter.FinishTime);

            txtRangeStart.Text = _dtStartRange.ToString("dd'.'MM'.'yyyy HH':'mm':'ss");
            txtRangeFinish.Text = _dtFinishRange.ToString("dd'.'MM'.'yyyy HH':'mm':'ss");
            dtTime.CustomFormat = "HH':'mm':'ss";
        }

        private void btnRangeStart_Click(object sender, EventArgs e)
        {
            DateTime dt = dtDate.SelectionStart;
            DateTime dtTimeLocal = dtTime.Value;
            _dtStartRange = new DateTime(dt.Year, dt.Month, dt.Day, dtTimeLocal.Hour, dtTimeLocal.Minute,
                                            dtTimeLocal.Second);
            txtRangeStart.Text = _dtStartRange.ToString("dd'.'MM'.'yyyy HH':'mm':'ss");
        }

        private void OpenHelp()
        {
            // Both F1 and the title-bar help button open the same topic.
            new ContextHelp(new UserGuide(this, "User Guide.chm")).Show(HelpTopics.PriorityAlarms);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Returning without setting DialogResult keeps the dialog open, so the user can
            // correct the range.
            if (_dtStartRange > _dtFinishRange)
            {
                MessageBox.Show(_parentView, "Start time can not be more than finish time.", ToolboxApplication.PROGRAMNAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            _elFilter.MaxNumber = (ushort)txtMaxNumber.Value;
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            // The inverse of CustomInitialize. Range values have whole seconds, so 02.01.1970
            // 00:00:00 stores 86400.
            _elFilter.StartTime = (uint)(_dtStartRange - dt).TotalSeconds;
            _elFilter.FinishTime = (uint)(_dtFinishRange - dt).TotalSeconds;
            _elFilter.RtuNumber = (ushort)txtRTU.Value;
            _elFilter.Type = (int)txtType.Value;
            _elFilter.Priority = (int)txtPriority.Value;
            // Setting DialogResult closes the modal dialog and reports OK to the caller.
            DialogResult = DialogResult.OK;
        }
    }
}
