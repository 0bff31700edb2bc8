namespace RtuAdmin.App.Capture
{
      partial class CaptureFileDialog
      {
            #region Windows Form Designer generated code

            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent()
            {
                  tabPage1 = new System.Windows.Forms.TabPage();
                  enableCheck = new System.Windows.Forms.CheckBox();
                  groupBox2 = new System.Windows.Forms.GroupBox();
                  label6 = new System.Windows.Forms.Label();
                  latestNumeric = new System.Windows.Forms.NumericUpDown();
                  latestRadio = new System.Windows.Forms.RadioButton();
                  allRadio = new System.Windows.Forms.RadioButton();
                  timespanGroup = new System.Windows.Forms.GroupBox();
                  label4 = new System.Windows.Forms.Label();
                  label2 = new System.Windows.Forms.Label();
                  hoursNumeric = new System.Windows.Forms.NumericUpDown();
                  minutesNumeric = new System.Windows.Forms.NumericUpDown();
                  hoursRadio = new System.Windows.Forms.RadioButton();
                  minutesRadio = new System.Windows.Forms.RadioButton();
                  infiniteRadio = new System.Windows.Forms.RadioButton();
                  directoryFinder = new RtuAdmin.App.Utilities.FileFinderControl();
                  label1 = new System.Windows.Forms.Label();
                  label3 = new System.Windows.Forms.Label();
                  label5 = new System.Windows.Forms.Label();
                  tabPage2 = new System.Windows.Forms.TabPage();
                  cbMessage = new System.Windows.Forms.CheckBox();
                  cbAlphanumeric = new System.Windows.Forms.CheckBox();
                  cbHexadecimal = new System.Windows.Forms.CheckBox();
                  cbOffset = new System.Windows.Forms.CheckBox();
                  cbTarget = new System.Windows.Forms.CheckBox();
                  cbSource = new System.Windows.Forms.CheckBox();
                  cbProtocol = new System.Windows.Forms.CheckBox();
                  cbTime = new System.Windows.Forms.CheckBox();
                  cbDate = new System.Windows.Forms.CheckBox();
                  cbLineNo = new System.Windows.Forms.CheckBox();
                  label7 = new System.Windows.Forms.Label();
                  label8 = new System.Windows.Forms.Label();
                  tabPage3 = new System.Windows.Forms.TabPage();
                  groupDelimiters = new System.Windows.Forms.GroupBox();
                  rbTabAndNewLine = new System.Windows.Forms.RadioButton();
                  rbCommaAndNewLine = new System.Windows.Forms.RadioButton();
                  rbNewLine = new System.Windows.Forms.RadioButton();
                  rbTab = new System.Windows.Forms.RadioButton();
                  rbComma = new System.Windows.Forms.RadioButton();
                  label11 = new System.Windows.Forms.Label();
                  label12 = new System.Windows.Forms.Label();
                  tabPage4 = new System.Windows.Forms.TabPage();
                  groupBox8 = new System.Windows.Forms.GroupBox();
                  groupBox9 = new System.Windows.Forms.GroupBox();
                  radioButton10 = new System.Windows.Forms.RadioButton();
                  radioButton11 = new System.Windows.Forms.RadioButton();
                  rbOffsetHexadecimal = new System.Windows.Forms.RadioButton();
                  rbOffsetDecimal = new System.Windows.Forms.RadioButton();
                  label20 = new System.Windows.Forms.Label();
                  label21 = new System.Windows.Forms.Label();
                  cbLowercaseHex = new System.Windows.Forms.CheckBox();
                  comboBytesPerLine = new System.Windows.Forms.ComboBox();
                  label19 = new System.Windows.Forms.Label();
                  groupBox4 = new System.Windows.Forms.GroupBox();
                  cbHexSpacing1Byte = new System.Windows.Forms.CheckBox();
                  cbHexSpacing2Bytes = new System.Windows.Forms.CheckBox();
                  cbHexSpacing4Bytes = new System.Windows.Forms.CheckBox();
                  cbHexSpacing16Bytes = new System.Windows.Forms.CheckBox();
                  cbHexSpacing8Bytes = new System.Windows.Forms.CheckBox();
                  label15 = new System.Windows.Forms.Label();
                  label16 = new System.Windows.Forms.Label();
                  radioButton1 = new System.Windows.Forms.RadioButton();
                  radioButton2 = new System.Windows.Forms.RadioButton();
                  radioButton3 = new System.Windows.Forms.RadioButton();
                  radioButton4 = new System.Windows.Forms.RadioButton();
                  radioButton5 = new System.Windows.Forms.RadioButton();
                  tabPage5 = new System.Windows.Forms.TabPage();
                  cbUseHexSpacing = new System.Windows.Forms.CheckBox();
                  alphaSpacingGroup = new System.Windows.Forms.GroupBox();
                  cbAlphaSpacing1Byte = new System.Windows.Forms.CheckBox();
                  cbAlphaSpacing2Bytes = new System.Windows.Forms.CheckBox();
                  cbAlphaSpacing4Bytes = new System.Windows.Forms.CheckBox();
                  cbAlphaSpacing16Bytes = new System.Windows.Forms.CheckBox();
                  cbAlphaSpacing8Bytes = new System.Windows.Forms.CheckBox();
                  label9 = new System.Windows.Forms.Label();
                  label10 = new System.Windows.Forms.Label();
                  tabPage6 = new System.Windows.Forms.TabPage();
                  groupBox6 = new System.Windows.Forms.GroupBox();
                  PaddingTopBottom = new Common.Controls.CustomNumericUpDown();
                  groupBox7 = new System.Windows.Forms.GroupBox();
                  radioButton8 = new System.Windows.Forms.RadioButton();
                  radioButton9 = new System.Windows.Forms.RadioButton();
                  PaddingLeftRight = new Common.Controls.CustomNumericUpDown();
                  cbShowAllLines = new System.Windows.Forms.CheckBox();
                  label17 = new System.Windows.Forms.Label();
                  label18 = new System.Windows.Forms.Label();
                  cbDirection = new System.Windows.Forms.CheckBox();
                  cbRemarks = new System.Windows.Forms.CheckBox();
                  tabControl.SuspendLayout();
                  tabPage1.SuspendLayout();
                  groupBox2.SuspendLayout();
                  ((System.ComponentModel.ISupportInitialize) latestNumeric).BeginInit();
                  timespanGroup.SuspendLayout();
                  ((System.ComponentModel.ISupportInitialize) hoursNumeric).BeginInit();
                  ((System.ComponentModel.ISupportInitialize) minutesNumeric).BeginInit();
                  tabPage2.SuspendLayout();
                  tabPage3.SuspendLayout();
                  groupDelimiters.SuspendLayout();
                  tabPage4.SuspendLayout();
                  groupBox8.SuspendLayout();
                  groupBox9.SuspendLayout();
                  groupBox4.SuspendLayout();
                  tabPage5.SuspendLayout();
                  alphaSpacingGroup.SuspendLayout();
                  tabPage6.SuspendLayout();
                  groupBox6.SuspendLayout();
                  groupBox7.SuspendLayout();
                  SuspendLayout();
                  // 
                  // tabControl
                  // 
                  tabControl.Controls.Add(tabPage1);
                  tabControl.Controls.Add(tabPage2);
                  tabControl.Controls.Add(tabPage3);
                  tabControl.Controls.Add(tabPage4);
                  tabControl.Controls.Add(tabPage5);
                  tabControl.Controls.Add(tabPage6);
                  // 
                  // okButton
                  // 
                  okButton.Click += okButton_Click;
                  // 
                  // tabPage1
                  // 
                  tabPage1.Controls.Add(enableCheck);
                  tabPage1.Controls.Add(groupBox2);
                  tabPage1.Controls.Add(timespanGroup);
                  tabPage1.Controls.Add(directoryFinder);
                  tabPage1.Controls.Add(label1);
                  tabPage1.Controls.Add(label3);
                  tabPage1.Controls.Add(label5);
                  tabPage1.Location = new System.Drawing.Point(4, 22);
                  tabPage1.Name = "tabPage1";
                  tabPage1.Size = new System.Drawing.Size(386, 382);
                  tabPage1.TabIndex = 0;
                  tabPage1.Text = "Capture File";
                  tabPage1.UseVisualStyleBackColor = true;
                  // 
                  // enableCheck
                  // 
                  enableCheck.AutoSize = true;
                  enableCheck.Location = new System.Drawing.Point(20, 40);
                  enableCheck.Name = "enableCheck";
                  enableCheck.Size = new System.Drawing.Size(114, 17);
                  enableCheck.TabIndex = 30;
                  enableCheck.Text = "Enable file capture";
                  enableCheck.UseVisualStyleBackColor = true;
                  // 
                  // groupBox2
                  // 
                  groupBox2.Controls.Add(label6);
                  groupBox2.Controls.Add(latestNumeric);
                  groupBox2.Controls.Add(latestRadio);
                  groupBox2.Controls.Add(allRadio);
                  groupBox2.Location = new System.Drawing.Point(23, 240);
                  groupBox2.Name = "groupBox2";
                  groupBox2.Size = new System.Drawing.Size(320, 92);
                  groupBox2.TabIndex = 29;
                  groupBox2.TabStop = false;
                  groupBox2.Text = "Keep";
                  // 
                  // label6
                  // 
                  label6.AutoSize = true;
                  label6.Location = new System.Drawing.Point(133, 48);
                  label6.Name = "label6";
                  label6.Size = new System.Drawing.Size(25, 13);
                  label6.TabIndex = 3;
                  label6.Text = "files";
                  // 
                  // latestNumeric
                  // 
                  latestNumeric.Location = new System.Drawing.Point(67, 46);
                  latestNumeric.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
                  latestNumeric.Name = "latestNumeric";
                  latestNumeric.Size = new System.Drawing.Size(60, 20);
                  latestNumeric.TabIndex = 2;
                  latestNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
                  // 
                  // latestRadio
                  // 
                  latestRadio.AutoSize = true;
                  latestRadio.Location = new System.Drawing.Point(7, 46);
                  latestRadio.Name = "latestRadio";
                  latestRadio.Size = new System.Drawing.Size(54, 17);
                  latestRadio.TabIndex = 1;
                  latestRadio.TabStop = true;
                  latestRadio.Text = "Latest";
                  latestRadio.UseVisualStyleBackColor = true;
                  // 
                  // allRadio
                  // 
                  allRadio.AutoSize = true;
                  allRadio.Location = new System.Drawing.Point(7, 20);
                  allRadio.Name = "allRadio";
                  allRadio.Size = new System.Drawing.Size(57, 17);
                  allRadio.TabIndex = 0;
                  allRadio.TabStop = true;
                  allRadio.Text = "All files";
                  allRadio.UseVisualStyleBackColor = true;
                  // 
                  // timespanGroup
                  // 
                  timespanGroup.Controls.Add(label4);
                  timespanGroup.Controls.Add(label2);
                  timespanGroup.Controls.Add(hoursNumeric);
                  timespanGroup.Controls.Add(minutesNumeric);
                  timespanGroup.Controls.Add(hoursRadio);
                  timespanGroup.Controls.Add(minutesRadio);
                  timespanGroup.Controls.Add(infiniteRadio);
                  timespanGroup.Location = new System.Drawing.Point(23, 124);
                  timespanGroup.Name = "timespanGroup";
                  timespanGroup.Size = new System.Drawing.Size(320, 110);
                  timespanGroup.TabIndex = 28;
                  timespanGroup.TabStop = false;
                  timespanGroup.Text = "File Duration";
                  // 
                  // label4
                  // 
                  label4.AutoSize = true;
                  label4.Location = new System.Drawing.Point(171, 74);
                  label4.Name = "label4";
                  label4.Size = new System.Drawing.Size(33, 13);
                  label4.TabIndex = 6;
                  label4.Text = "hours";
                  // 
                  // label2
                  // 
                  label2.AutoSize = true;
                  label2.Location = new System.Drawing.Point(171, 48);
                  label2.Name = "label2";
                  label2.Size = new System.Drawing.Size(43, 13);
                  label2.TabIndex = 5;
                  label2.Text = "minutes";
                  // 
                  // hoursNumeric
                  // 
                  hoursNumeric.Location = new System.Drawing.Point(105, 72);
                  hoursNumeric.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
                  hoursNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
                  hoursNumeric.Name = "hoursNumeric";
                  hoursNumeric.Size = new System.Drawing.Size(60, 20);
                  hoursNumeric.TabIndex = 4;
                  hoursNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
                  // 
                  // minutesNumeric
                  // 
                  minutesNumeric.Location = new System.Drawing.Point(105, 46);
                  minutesNumeric.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
                  minutesNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
                  minutesNumeric.Name = "minutesNumeric";
                  minutesNumeric.Size = new System.Drawing.Size(60, 20);
                  minutesNumeric.TabIndex = 3;
                  minutesNumeric.Value = new decimal(new int[] { 60, 0, 0, 0 });
                  // 
                  // hoursRadio
                  // 
                  hoursRadio.AutoSize = true;
                  hoursRadio.Location = new System.Drawing.Point(7, 72);
                  hoursRadio.Name = "hoursRadio";
                  hoursRadio.Size = new System.Drawing.Size(92, 17);
                  hoursRadio.TabIndex = 2;
                  hoursRadio.TabStop = true;
                  hoursRadio.Text = "New file every";
                  hoursRadio.UseVisualStyleBackColor = true;
                  // 
                  // minutesRadio
                  // 
                  minutesRadio.AutoSize = true;
                  minutesRadio.Location = new System.Drawing.Point(7, 46);
                  minutesRadio.Name = "minutesRadio";
                  minutesRadio.Size = new System.Drawing.Size(92, 17);
                  minutesRadio.TabIndex = 1;
                  minutesRadio.TabStop = true;
                  minutesRadio.Text = "New file every";
                  minutesRadio.UseVisualStyleBackColor = true;
                  // 
                  // infiniteRadio
                  // 
                  infiniteRadio.AutoSize = true;
                  infiniteRadio.Location = new System.Drawing.Point(7, 20);
                  infiniteRadio.Name = "infiniteRadio";
                  infiniteRadio.Size = new System.Drawing.Size(73, 17);
                  infiniteRadio.TabIndex = 0;
                  infiniteRadio.TabStop = true;
                  infiniteRadio.Text = "Single File";
                  infiniteRadio.UseVisualStyleBackColor = true;
                  // 
                  // directoryFinder
                  // 
                  directoryFinder.FileFilter = "All files (*.*)|*.*";
                  directoryFinder.FileMode = false;
                  directoryFinder.Filename = "";
                  directoryFinder.FullPath = "\\";
                  directoryFinder.InitialDirectory = "";
                  directoryFinder.Location = new System.Drawing.Point(23, 82);
                  directoryFinder.Name = "directoryFinder";
                  directoryFinder.Size = new System.Drawing.Size(320, 23);
                  directoryFinder.TabIndex = 27;
                  // 
                  // label1
                  // 
                  label1.AutoSize = true;
                  label1.Location = new System.Drawing.Point(20, 66);
                  label1.Name = "label1";
                  label1.Size = new System.Drawing.Size(52, 13);
                  label1.TabIndex = 26;
                  label1.Text = "Directory:";
                  // 
                  // label3
                  // 
                  label3.AutoSize = true;
                  label3.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                  label3.Location = new System.Drawing.Point(10, 10);
                  label3.Name = "label3";
                  label3.Size = new System.Drawing.Size(104, 13);
                  label3.TabIndex = 25;
                  label3.Text = "Capture File Settings";
                  // 
                  // label5
                  // 
                  label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                  label5.Location = new System.Drawing.Point(44, 16);
                  label5.Name = "label5";
                  label5.Size = new System.Drawing.Size(330, 2);
                  label5.TabIndex = 24;
                  // 
                  // tabPage2
                  // 
                  tabPage2.Controls.Add(cbRemarks);
                  tabPage2.Controls.Add(cbDirection);
                  tabPage2.Controls.Add(cbMessage);
                  tabPage2.Controls.Add(cbAlphanumeric);
                  tabPage2.Controls.Add(cbHexadecimal);
                  tabPage2.Controls.Add(cbOffset);
                  tabPage2.Controls.Add(cbTarget);
                  tabPage2.Controls.Add(cbSource);
                  tabPage2.Controls.Add(cbProtocol);
                  tabPage2.Controls.Add(cbTime);
                  tabPage2.Controls.Add(cbDate);
                  tabPage2.Controls.Add(cbLineNo);
                  tabPage2.Controls.Add(label7);
                  tabPage2.Controls.Add(label8);
                  tabPage2.Location = new System.Drawing.Point(4, 22);
                  tabPage2.Name = "tabPage2";
                  tabPage2.Size = new System.Drawing.Size(386, 382);
                  tabPage2.TabIndex = 1;
                  tabPage2.Text = "Columns";
                  tabPage2.UseVisualStyleBackColor = true;
                  // 
                  // cbMessage
                  // 
                  cbMessage.AutoSize = true;
                  cbMessage.Checked = true;
                  cbMessage.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbMessage.Location = new System.Drawing.Point(19, 224);
                  cbMessage.Name = "cbMessage";
                  cbMessage.Size = new System.Drawing.Size(69, 17);
                  cbMessage.TabIndex = 33;
                  cbMessage.Text = "Message";
                  cbMessage.UseVisualStyleBackColor = true;
                  cbMessage.CheckedChanged += cbMessage_CheckedChanged;
                  // 
                  // cbAlphanumeric
                  // 
                  cbAlphanumeric.AutoSize = true;
                  cbAlphanumeric.Checked = true;
                  cbAlphanumeric.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbAlphanumeric.Location = new System.Drawing.Point(19, 293);
                  cbAlphanumeric.Name = "cbAlphanumeric";
                  cbAlphanumeric.Size = new System.Drawing.Size(90, 17);
                  cbAlphanumeric.TabIndex = 33;
                  cbAlphanumeric.Text = "Alphanumeric";
                  cbAlphanumeric.UseVisualStyleBackColor = true;
                  cbAlphanumeric.CheckedChanged += cbAlphanumeric_CheckedChanged;
                  // 
                  // cbHexadecimal
                  // 
                  cbHexadecimal.AutoSize = true;
                  cbHexadecimal.Checked = true;
                  cbHexadecimal.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbHexadecimal.Location = new System.Drawing.Point(19, 270);
                  cbHexadecimal.Name = "cbHexadecimal";
                  cbHexadecimal.Size = new System.Drawing.Size(87, 17);
                  cbHexadecimal.TabIndex = 33;
                  cbHexadecimal.Text = "Hexadecimal";
                  cbHexadecimal.UseVisualStyleBackColor = true;
                  cbHexadecimal.CheckedChanged += cbHexadecimal_CheckedChanged;
                  // 
                  // cbOffset
                  // 
                  cbOffset.AutoSize = true;
                  cbOffset.Checked = true;
                  cbOffset.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbOffset.Location = new System.Drawing.Point(19, 247);
                  cbOffset.Name = "cbOffset";
                  cbOffset.Size = new System.Drawing.Size(54, 17);
                  cbOffset.TabIndex = 33;
                  cbOffset.Text = "Offset";
                  cbOffset.UseVisualStyleBackColor = true;
                  cbOffset.CheckedChanged += cbOffset_CheckedChanged;
                  // 
                  // cbTarget
                  // 
                  cbTarget.AutoSize = true;
                  cbTarget.Checked = true;
                  cbTarget.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbTarget.Location = new System.Drawing.Point(20, 132);
                  cbTarget.Name = "cbTarget";
                  cbTarget.Size = new System.Drawing.Size(57, 17);
                  cbTarget.TabIndex = 33;
                  cbTarget.Text = "Target";
                  cbTarget.UseVisualStyleBackColor = true;
                  cbTarget.CheckedChanged += cbTarget_CheckedChanged;
                  // 
                  // cbSource
                  // 
                  cbSource.AutoSize = true;
                  cbSource.Checked = true;
                  cbSource.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbSource.Location = new System.Drawing.Point(20, 109);
                  cbSource.Name = "cbSource";
                  cbSource.Size = new System.Drawing.Size(60, 17);
                  cbSource.TabIndex = 33;
                  cbSource.Text = "Source";
                  cbSource.UseVisualStyleBackColor = true;
                  cbSource.CheckedChanged += cbSource_CheckedChanged;
                  // 
                  // cbProtocol
                  // 
                  cbProtocol.AutoSize = true;
                  cbProtocol.Checked = true;
                  cbProtocol.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbProtocol.Location = new System.Drawing.Point(19, 178);
                  cbProtocol.Name = "cbProtocol";
                  cbProtocol.Size = new System.Drawing.Size(65, 17);
                  cbProtocol.TabIndex = 33;
                  cbProtocol.Text = "Protocol";
                  cbProtocol.UseVisualStyleBackColor = true;
                  cbProtocol.CheckedChanged += cbProtocol_CheckedChanged;
                  // 
                  // cbTime
                  // 
                  cbTime.AutoSize = true;
                  cbTime.Checked = true;
                  cbTime.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbTime.Location = new System.Drawing.Point(20, 86);
                  cbTime.Name = "cbTime";
                  cbTime.Size = new System.Drawing.Size(49, 17);
                  cbTime.TabIndex = 33;
                  cbTime.Text = "Time";
                  cbTime.UseVisualStyleBackColor = true;
                  cbTime.CheckedChanged += cbTime_CheckedChanged;
                  // 
                  // cbDate
                  // 
                  cbDate.AutoSize = true;
                  cbDate.Location = new System.Drawing.Point(20, 63);
                  cbDate.Name = "cbDate";
                  cbDate.Size = new System.Drawing.Size(49, 17);
                  cbDate.TabIndex = 33;
                  cbDate.Text = "Date";
                  cbDate.UseVisualStyleBackColor = true;
                  cbDate.CheckedChanged += cbDate_CheckedChanged;
                  // 
                  // cbLineNo
                  // 
                  cbLineNo.AutoSize = true;
                  cbLineNo.Location = new System.Drawing.Point(20, 40);
                  cbLineNo.Name = "cbLineNo";
                  cbLineNo.Size = new System.Drawing.Size(63, 17);
                  cbLineNo.TabIndex = 33;
                  cbLineNo.Text = "Line No";
                  cbLineNo.UseVisualStyleBackColor = true;
                  cbLineNo.CheckedChanged += cbLineNo_CheckedChanged;
                  // 
                  // label7
                  // 
                  label7.AutoSize = true;
                  label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                  label7.Location = new System.Drawing.Point(10, 10);
                  label7.Name = "label7";
                  label7.Size = new System.Drawing.Size(96, 13);
                  label7.TabIndex = 32;
                  label7.Text = "Columns to Display";
                  // 
                  // label8
                  // 
                  label8.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                  label8.Location = new System.Drawing.Point(44, 16);
                  label8.Name = "label8";
                  label8.Size = new System.Drawing.Size(330, 2);
                  label8.TabIndex = 31;
                  // 
                  // tabPage3
                  // 
                  tabPage3.Controls.Add(groupDelimiters);
                  tabPage3.Controls.Add(label11);
                  tabPage3.Controls.Add(label12);
                  tabPage3.Location = new System.Drawing.Point(4, 22);
                  tabPage3.Name = "tabPage3";
                  tabPage3.Size = new System.Drawing.Size(386, 382);
                  tabPage3.TabIndex = 2;
                  tabPage3.Text = "Message";
                  tabPage3.UseVisualStyleBackColor = true;
                  // 
                  // groupDelimiters
                  // 
                  groupDelimiters.Controls.Add(rbTabAndNewLine);
                  groupDelimiters.Controls.Add(rbCommaAndNewLine);
                  groupDelimiters.Controls.Add(rbNewLine);
                  groupDelimiters.Controls.Add(rbTab);
                  groupDelimiters.Controls.Add(rbComma);
                  groupDelimiters.Location = new System.Drawing.Point(22, 37);
                  groupDelimiters.Name = "groupDelimiters";
                  groupDelimiters.Size = new System.Drawing.Size(320, 140);
                  groupDelimiters.TabIndex = 42;
                  groupDelimiters.TabStop = false;
                  groupDelimiters.Text = "Delimiters";
                  // 
                  // rbTabAndNewLine
                  // 
                  rbTabAndNewLine.AutoSize = true;
                  rbTabAndNewLine.Location = new System.Drawing.Point(7, 112);
                  rbTabAndNewLine.Name = "rbTabAndNewLine";
                  rbTabAndNewLine.Size = new System.Drawing.Size(101, 17);
                  rbTabAndNewLine.TabIndex = 2;
                  rbTabAndNewLine.TabStop = true;
                  rbTabAndNewLine.Text = "Tab && New Line";
                  rbTabAndNewLine.UseVisualStyleBackColor = true;
                  rbTabAndNewLine.CheckedChanged += rbTabAndNewLine_CheckedChanged;
                  // 
                  // rbCommaAndNewLine
                  // 
                  rbCommaAndNewLine.AutoSize = true;
                  rbCommaAndNewLine.Checked = true;
                  rbCommaAndNewLine.Location = new System.Drawing.Point(7, 89);
                  rbCommaAndNewLine.Name = "rbCommaAndNewLine";
                  rbCommaAndNewLine.Size = new System.Drawing.Size(117, 17);
                  rbCommaAndNewLine.TabIndex = 2;
                  rbCommaAndNewLine.TabStop = true;
                  rbCommaAndNewLine.Text = "Comma && New Line";
                  rbCommaAndNewLine.UseVisualStyleBackColor = true;
                  rbCommaAndNewLine.CheckedChanged += rbCommaAndNewLine_CheckedChanged;
                  // 
                  // rbNewLine
                  // 
                  rbNewLine.AutoSize = true;
                  rbNewLine.Location = new System.Drawing.Point(7, 66);
                  rbNewLine.Name = "rbNewLine";
                  rbNewLine.Size = new System.Drawing.Size(70, 17);
                  rbNewLine.TabIndex = 2;
                  rbNewLine.TabStop = true;
                  rbNewLine.Text = "New Line";
                  rbNewLine.UseVisualStyleBackColor = true;
                  rbNewLine.CheckedChanged += rbNewLine_CheckedChanged;
                  // 
                  // rbTab
                  // 
                  rbTab.AutoSize = true;
                  rbTab.Location = new System.Drawing.Point(7, 43);
                  rbTab.Name = "rbTab";
                  rbTab.Size = new System.Drawing.Size(44, 17);
                  rbTab.TabIndex = 1;
                  rbTab.TabStop = true;
                  rbTab.Text = "Tab";
                  rbTab.UseVisualStyleBackColor = true;
                  rbTab.CheckedChanged += rbTab_CheckedChanged;
                  // 
                  // rbComma
                  // 
                  rbComma.AutoSize = true;
                  rbComma.Location = new System.Drawing.Point(7, 20);
                  rbComma.Name = "rbComma";
                  rbComma.Size = new System.Drawing.Size(60, 17);
                  rbComma.TabIndex = 0;
                  rbComma.TabStop = true;
                  rbComma.Text = "Comma";
                  rbComma.UseVisualStyleBackColor = true;
                  rbComma.CheckedChanged += rbComma_CheckedChanged;
                  // 
                  // label11
                  // 
                  label11.AutoSize = true;
                  label11.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                  label11.Location = new System.Drawing.Point(10, 10);
                  label11.Name = "label11";
                  label11.Size = new System.Drawing.Size(90, 13);
                  label11.TabIndex = 41;
                  label11.Text = "Message Content";
                  // 
                  // label12
                  // 
                  label12.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                  label12.Location = new System.Drawing.Point(44, 16);
                  label12.Name = "label12";
                  label12.Size = new System.Drawing.Size(330, 2);
                  label12.TabIndex = 40;
                  // 
                  // tabPage4
                  // 
                  tabPage4.Controls.Add(groupBox8);
                  tabPage4.Controls.Add(label20);
                  tabPage4.Controls.Add(label21);
                  tabPage4.Controls.Add(cbLowercaseHex);
                  tabPage4.Controls.Add(comboBytesPerLine);
                  tabPage4.Controls.Add(label19);
                  tabPage4.Controls.Add(groupBox4);
                  tabPage4.Controls.Add(label15);
                  tabPage4.Controls.Add(label16);
                  tabPage4.Location = new System.Drawing.Point(4, 22);
                  tabPage4.Name = "tabPage4";
                  tabPage4.Size = new System.Drawing.Size(386, 382);
                  tabPage4.TabIndex = 3;
                  tabPage4.Text = "Hexadecimal";
                  tabPage4.UseVisualStyleBackColor = true;
                  // 
                  // groupBox8
                  // 
                  groupBox8.Controls.Add(groupBox9);
                  groupBox8.Controls.Add(rbOffsetHexadecimal);
                  groupBox8.Controls.Add(rbOffsetDecimal);
                  groupBox8.Location = new System.Drawing.Point(23, 269);
                  groupBox8.Name = "groupBox8";
                  groupBox8.Size = new System.Drawing.Size(338, 67);
                  groupBox8.TabIndex = 67;
                  groupBox8.TabStop = false;
                  groupBox8.Text = "Show";
                  // 
                  // groupBox9
                  // 
                  groupBox9.Controls.Add(radioButton10);
                  groupBox9.Controls.Add(radioButton11);
                  groupBox9.Location = new System.Drawing.Point(-9, -278);
                  groupBox9.Name = "groupBox9";
                  groupBox9.Size = new System.Drawing.Size(337, 113);
                  groupBox9.TabIndex = 52;
                  groupBox9.TabStop = false;
                  groupBox9.Text = "Space After";
                  // 
                  // radioButton10
                  // 
                  radioButton10.AutoSize = true;
                  radioButton10.Location = new System.Drawing.Point(7, 43);
                  radioButton10.Name = "radioButton10";
                  radioButton10.Size = new System.Drawing.Size(86, 17);
                  radioButton10.TabIndex = 1;
                  radioButton10.TabStop = true;
                  radioButton10.Text = "Hexadecimal";
                  radioButton10.UseVisualStyleBackColor = true;
                  // 
                  // radioButton11
                  // 
                  radioButton11.AutoSize = true;
                  radioButton11.Location = new System.Drawing.Point(7, 20);
                  radioButton11.Name = "radioButton11";
                  radioButton11.Size = new System.Drawing.Size(63, 17);
                  radioButton11.TabIndex = 0;
                  radioButton11.TabStop = true;
                  radioButton11.Text = "Decimal";
                  radioButton11.UseVisualStyleBackColor = true;
                  // 
                  // rbOffsetHexadecimal
                  // 
                  rbOffsetHexadecimal.AutoSize = true;
                  rbOffsetHexadecimal.Location = new System.Drawing.Point(7, 43);
                  rbOffsetHexadecimal.Name = "rbOffsetHexadecimal";
                  rbOffsetHexadecimal.Size = new System.Drawing.Size(86, 17);
                  rbOffsetHexadecimal.TabIndex = 1;
                  rbOffsetHexadecimal.Text = "Hexadecimal";
                  rbOffsetHexadecimal.UseVisualStyleBackColor = true;
                  rbOffsetHexadecimal.CheckedChanged += rbOffsetHexadecimal_CheckedChanged;
                  // 
                  // rbOffsetDecimal
                  // 
                  rbOffsetDecimal.AutoSize = true;
                  rbOffsetDecimal.Checked = true;
                  rbOffsetDecimal.Location = new System.Drawing.Point(7, 20);
                  rbOffsetDecimal.Name = "rbOffsetDecimal";
                  rbOffsetDecimal.Size = new System.Drawing.Size(63, 17);
                  rbOffsetDecimal.TabIndex = 0;
                  rbOffsetDecimal.TabStop = true;
                  rbOffsetDecimal.Text = "Decimal";
                  rbOffsetDecimal.UseVisualStyleBackColor = true;
                  rbOffsetDecimal.CheckedChanged += rbOffsetDecimal_CheckedChanged;
                  // 
                  // label20
                  // 
                  label20.AutoSize = true;
                  label20.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                  label20.Location = new System.Drawing.Point(11, 242);
                  label20.Name = "label20";
                  label20.Size = new System.Drawing.Size(72, 13);
                  label20.TabIndex = 66;
                  label20.Text = "Offset Display";
                  // 
                  // label21
                  // 
                  label21.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                  label21.Location = new System.Drawing.Point(45, 248);
                  label21.Name = "label21";
                  label21.Size = new System.Drawing.Size(330, 2);
                  label21.TabIndex = 65;
                  // 
                  // cbLowercaseHex
                  // 
                  cbLowercaseHex.AutoSize = true;
                  cbLowercaseHex.Checked = true;
                  cbLowercaseHex.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbLowercaseHex.Location = new System.Drawing.Point(20, 351);
                  cbLowercaseHex.Name = "cbLowercaseHex";
                  cbLowercaseHex.Size = new System.Drawing.Size(227, 17);
                  cbLowercaseHex.TabIndex = 64;
                  cbLowercaseHex.Text = "Display hexadecimal numbers in lowercase";
                  cbLowercaseHex.UseVisualStyleBackColor = true;
                  cbLowercaseHex.CheckedChanged += cbLowercaseHex_CheckedChanged;
                  // 
                  // comboBytesPerLine
                  // 
                  comboBytesPerLine.DisplayMember = "16";
                  comboBytesPerLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                  comboBytesPerLine.FormattingEnabled = true;
                  comboBytesPerLine.Items.AddRange(new object[] { "8", "16", "32" });
                  comboBytesPerLine.Location = new System.Drawing.Point(20, 53);
                  comboBytesPerLine.Name = "comboBytesPerLine";
                  comboBytesPerLine.Size = new System.Drawing.Size(180, 21);
                  comboBytesPerLine.TabIndex = 61;
                  comboBytesPerLine.Tag = "";
                  comboBytesPerLine.SelectedIndexChanged += comboBytesPerLine_SelectedIndexChanged;
                  // 
                  // label19
                  // 
                  label19.AutoSize = true;
                  label19.Location = new System.Drawing.Point(17, 37);
                  label19.Name = "label19";
                  label19.Size = new System.Drawing.Size(77, 13);
                  label19.TabIndex = 62;
                  label19.Text = "Bytes per Line:";
                  // 
                  // groupBox4
                  // 
                  groupBox4.Controls.Add(cbHexSpacing1Byte);
                  groupBox4.Controls.Add(cbHexSpacing2Bytes);
                  groupBox4.Controls.Add(cbHexSpacing4Bytes);
                  groupBox4.Controls.Add(cbHexSpacing16Bytes);
                  groupBox4.Controls.Add(cbHexSpacing8Bytes);
                  groupBox4.Location = new System.Drawing.Point(20, 90);
                  groupBox4.Name = "groupBox4";
                  groupBox4.Size = new System.Drawing.Size(320, 133);
                  groupBox4.TabIndex = 53;
                  groupBox4.TabStop = false;
                  groupBox4.Text = "Split after";
                  // 
                  // cbHexSpacing1Byte
                  // 
                  cbHexSpacing1Byte.AutoSize = true;
                  cbHexSpacing1Byte.Location = new System.Drawing.Point(8, 19);
                  cbHexSpacing1Byte.Name = "cbHexSpacing1Byte";
                  cbHexSpacing1Byte.Size = new System.Drawing.Size(55, 17);
                  cbHexSpacing1Byte.TabIndex = 46;
                  cbHexSpacing1Byte.Text = "1 byte";
                  cbHexSpacing1Byte.UseVisualStyleBackColor = true;
                  cbHexSpacing1Byte.CheckedChanged += cbHexSpacing1Byte_CheckedChanged;
                  // 
                  // cbHexSpacing2Bytes
                  // 
                  cbHexSpacing2Bytes.AutoSize = true;
                  cbHexSpacing2Bytes.Location = new System.Drawing.Point(8, 42);
                  cbHexSpacing2Bytes.Name = "cbHexSpacing2Bytes";
                  cbHexSpacing2Bytes.Size = new System.Drawing.Size(60, 17);
                  cbHexSpacing2Bytes.TabIndex = 48;
                  cbHexSpacing2Bytes.Text = "2 bytes";
                  cbHexSpacing2Bytes.UseVisualStyleBackColor = true;
                  cbHexSpacing2Bytes.CheckedChanged += cbHexSpacing2Bytes_CheckedChanged;
                  // 
                  // cbHexSpacing4Bytes
                  // 
                  cbHexSpacing4Bytes.AutoSize = true;
                  cbHexSpacing4Bytes.Checked = true;
                  cbHexSpacing4Bytes.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbHexSpacing4Bytes.Location = new System.Drawing.Point(8, 65);
                  cbHexSpacing4Bytes.Name = "cbHexSpacing4Bytes";
                  cbHexSpacing4Bytes.Size = new System.Drawing.Size(60, 17);
                  cbHexSpacing4Bytes.TabIndex = 47;
                  cbHexSpacing4Bytes.Text = "4 bytes";
                  cbHexSpacing4Bytes.UseVisualStyleBackColor = true;
                  cbHexSpacing4Bytes.CheckedChanged += cbHexSpacing4Bytes_CheckedChanged;
                  // 
                  // cbHexSpacing16Bytes
                  // 
                  cbHexSpacing16Bytes.AutoSize = true;
                  cbHexSpacing16Bytes.Location = new System.Drawing.Point(8, 111);
                  cbHexSpacing16Bytes.Name = "cbHexSpacing16Bytes";
                  cbHexSpacing16Bytes.Size = new System.Drawing.Size(66, 17);
                  cbHexSpacing16Bytes.TabIndex = 45;
                  cbHexSpacing16Bytes.Text = "16 bytes";
                  cbHexSpacing16Bytes.UseVisualStyleBackColor = true;
                  cbHexSpacing16Bytes.CheckedChanged += cbHexSpacing16Bytes_CheckedChanged;
                  // 
                  // cbHexSpacing8Bytes
                  // 
                  cbHexSpacing8Bytes.AutoSize = true;
                  cbHexSpacing8Bytes.Location = new System.Drawing.Point(8, 88);
                  cbHexSpacing8Bytes.Name = "cbHexSpacing8Bytes";
                  cbHexSpacing8Bytes.Size = new System.Drawing.Size(60, 17);
                  cbHexSpacing8Bytes.TabIndex = 45;
                  cbHexSpacing8Bytes.Text = "8 bytes";
                  cbHexSpacing8Bytes.UseVisualStyleBackColor = true;
                  cbHexSpacing8Bytes.CheckedChanged += cbHexSpacing8Bytes_CheckedChanged;
                  // 
                  // label15
                  // 
                  label15.AutoSize = true;
                  label15.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                  label15.Location = new System.Drawing.Point(10, 10);
                  label15.Name = "label15";
                  label15.Size = new System.Drawing.Size(105, 13);
                  label15.TabIndex = 44;
                  label15.Text = "Hexadecimal Display";
                  // 
                  // label16
                  // 
                  label16.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                  label16.Location = new System.Drawing.Point(44, 16);
                  label16.Name = "label16";
                  label16.Size = new System.Drawing.Size(330, 2);
                  label16.TabIndex = 43;
                  // 
                  // radioButton1
                  // 
                  radioButton1.AutoSize = true;
                  radioButton1.Location = new System.Drawing.Point(7, 112);
                  radioButton1.Name = "radioButton1";
                  radioButton1.Size = new System.Drawing.Size(101, 17);
                  radioButton1.TabIndex = 2;
                  radioButton1.TabStop = true;
                  radioButton1.Text = "Tab && New Line";
                  radioButton1.UseVisualStyleBackColor = true;
                  // 
                  // radioButton2
                  // 
                  radioButton2.AutoSize = true;
                  radioButton2.Location = new System.Drawing.Point(7, 89);
                  radioButton2.Name = "radioButton2";
                  radioButton2.Size = new System.Drawing.Size(117, 17);
                  radioButton2.TabIndex = 2;
                  radioButton2.TabStop = true;
                  radioButton2.Text = "Comma && New Line";
                  radioButton2.UseVisualStyleBackColor = true;
                  // 
                  // radioButton3
                  // 
                  radioButton3.AutoSize = true;
                  radioButton3.Location = new System.Drawing.Point(7, 66);
                  radioButton3.Name = "radioButton3";
                  radioButton3.Size = new System.Drawing.Size(70, 17);
                  radioButton3.TabIndex = 2;
                  radioButton3.TabStop = true;
                  radioButton3.Text = "New Line";
                  radioButton3.UseVisualStyleBackColor = true;
                  // 
                  // radioButton4
                  // 
                  radioButton4.AutoSize = true;
                  radioButton4.Location = new System.Drawing.Point(7, 43);
                  radioButton4.Name = "radioButton4";
                  radioButton4.Size = new System.Drawing.Size(44, 17);
                  radioButton4.TabIndex = 1;
                  radioButton4.TabStop = true;
                  radioButton4.Text = "Tab";
                  radioButton4.UseVisualStyleBackColor = true;
                  // 
                  // radioButton5
                  // 
                  radioButton5.AutoSize = true;
                  radioButton5.Location = new System.Drawing.Point(7, 20);
                  radioButton5.Name = "radioButton5";
                  radioButton5.Size = new System.Drawing.Size(60, 17);
                  radioButton5.TabIndex = 0;
                  radioButton5.TabStop = true;
                  radioButton5.Text = "Comma";
                  radioButton5.UseVisualStyleBackColor = true;
                  // 
                  // tabPage5
                  // 
                  tabPage5.Controls.Add(cbUseHexSpacing);
                  tabPage5.Controls.Add(alphaSpacingGroup);
                  tabPage5.Controls.Add(label9);
                  tabPage5.Controls.Add(label10);
                  tabPage5.Location = new System.Drawing.Point(4, 22);
                  tabPage5.Name = "tabPage5";
                  tabPage5.Size = new System.Drawing.Size(386, 382);
                  tabPage5.TabIndex = 4;
                  tabPage5.Text = "Alphanumeric";
                  tabPage5.UseVisualStyleBackColor = true;
                  // 
                  // cbUseHexSpacing
                  // 
                  cbUseHexSpacing.AutoSize = true;
                  cbUseHexSpacing.Location = new System.Drawing.Point(20, 39);
                  cbUseHexSpacing.Name = "cbUseHexSpacing";
                  cbUseHexSpacing.Size = new System.Drawing.Size(292, 17);
                  cbUseHexSpacing.TabIndex = 46;
                  cbUseHexSpacing.Text = "Use same spacing specified for the Hexadecimal column";
                  cbUseHexSpacing.UseVisualStyleBackColor = true;
                  cbUseHexSpacing.CheckedChanged += cbUseHexSpacing_CheckedChanged;
                  // 
                  // alphaSpacingGroup
                  // 
                  alphaSpacingGroup.Controls.Add(cbAlphaSpacing1Byte);
                  alphaSpacingGroup.Controls.Add(cbAlphaSpacing2Bytes);
                  alphaSpacingGroup.Controls.Add(cbAlphaSpacing4Bytes);
                  alphaSpacingGroup.Controls.Add(cbAlphaSpacing16Bytes);
                  alphaSpacingGroup.Controls.Add(cbAlphaSpacing8Bytes);
                  alphaSpacingGroup.Location = new System.Drawing.Point(20, 71);
                  alphaSpacingGroup.Name = "alphaSpacingGroup";
                  alphaSpacingGroup.Size = new System.Drawing.Size(320, 133);
                  alphaSpacingGroup.TabIndex = 63;
                  alphaSpacingGroup.TabStop = false;
                  alphaSpacingGroup.Text = "Split after";
                  // 
                  // cbAlphaSpacing1Byte
                  // 
                  cbAlphaSpacing1Byte.AutoSize = true;
                  cbAlphaSpacing1Byte.Location = new System.Drawing.Point(8, 19);
                  cbAlphaSpacing1Byte.Name = "cbAlphaSpacing1Byte";
                  cbAlphaSpacing1Byte.Size = new System.Drawing.Size(55, 17);
                  cbAlphaSpacing1Byte.TabIndex = 46;
                  cbAlphaSpacing1Byte.Text = "1 byte";
                  cbAlphaSpacing1Byte.UseVisualStyleBackColor = true;
                  cbAlphaSpacing1Byte.CheckedChanged += cbAlphaSpacing1Byte_CheckedChanged;
                  // 
                  // cbAlphaSpacing2Bytes
                  // 
                  cbAlphaSpacing2Bytes.AutoSize = true;
                  cbAlphaSpacing2Bytes.Location = new System.Drawing.Point(8, 42);
                  cbAlphaSpacing2Bytes.Name = "cbAlphaSpacing2Bytes";
                  cbAlphaSpacing2Bytes.Size = new System.Drawing.Size(60, 17);
                  cbAlphaSpacing2Bytes.TabIndex = 48;
                  cbAlphaSpacing2Bytes.Text = "2 bytes";
                  cbAlphaSpacing2Bytes.UseVisualStyleBackColor = true;
                  cbAlphaSpacing2Bytes.CheckedChanged += cbAlphaSpacing2Bytes_CheckedChanged;
                  // 
                  // cbAlphaSpacing4Bytes
                  // 
                  cbAlphaSpacing4Bytes.AutoSize = true;
                  cbAlphaSpacing4Bytes.Location = new System.Drawing.Point(8, 65);
                  cbAlphaSpacing4Bytes.Name = "cbAlphaSpacing4Bytes";
                  cbAlphaSpacing4Bytes.Size = new System.Drawing.Size(60, 17);
                  cbAlphaSpacing4Bytes.TabIndex = 47;
                  cbAlphaSpacing4Bytes.Text = "4 bytes";
                  cbAlphaSpacing4Bytes.UseVisualStyleBackColor = true;
                  cbAlphaSpacing4Bytes.CheckedChanged += cbAlphaSpacing4Bytes_CheckedChanged;
                  // 
                  // cbAlphaSpacing16Bytes
                  // 
                  cbAlphaSpacing16Bytes.AutoSize = true;
                  cbAlphaSpacing16Bytes.Location = new System.Drawing.Point(8, 111);
                  cbAlphaSpacing16Bytes.Name = "cbAlphaSpacing16Bytes";
                  cbAlphaSpacing16Bytes.Size = new System.Drawing.Size(66, 17);
                  cbAlphaSpacing16Bytes.TabIndex = 45;
                  cbAlphaSpacing16Bytes.Text = "16 bytes";
                  cbAlphaSpacing16Bytes.UseVisualStyleBackColor = true;
                  cbAlphaSpacing16Bytes.CheckedChanged += cbAlphaSpacing16Bytes_CheckedChanged;
                  // 
                  // cbAlphaSpacing8Bytes
                  // 
                  cbAlphaSpacing8Bytes.AutoSize = true;
                  cbAlphaSpacing8Bytes.Checked = true;
                  cbAlphaSpacing8Bytes.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbAlphaSpacing8Bytes.Location = new System.Drawing.Point(8, 88);
                  cbAlphaSpacing8Bytes.Name = "cbAlphaSpacing8Bytes";
                  cbAlphaSpacing8Bytes.Size = new System.Drawing.Size(60, 17);
                  cbAlphaSpacing8Bytes.TabIndex = 45;
                  cbAlphaSpacing8Bytes.Text = "8 bytes";
                  cbAlphaSpacing8Bytes.UseVisualStyleBackColor = true;
                  cbAlphaSpacing8Bytes.CheckedChanged += cbAlphaSpacing8Bytes_CheckedChanged;
                  // 
                  // label9
                  // 
                  label9.AutoSize = true;
                  label9.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                  label9.Location = new System.Drawing.Point(10, 10);
                  label9.Name = "label9";
                  label9.Size = new System.Drawing.Size(108, 13);
                  label9.TabIndex = 62;
                  label9.Text = "Alphanumeric Display";
                  // 
                  // label10
                  // 
                  label10.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                  label10.Location = new System.Drawing.Point(44, 16);
                  label10.Name = "label10";
                  label10.Size = new System.Drawing.Size(330, 2);
                  label10.TabIndex = 61;
                  // 
                  // tabPage6
                  // 
                  tabPage6.Controls.Add(groupBox6);
                  tabPage6.Controls.Add(cbShowAllLines);
                  tabPage6.Controls.Add(label17);
                  tabPage6.Controls.Add(label18);
                  tabPage6.Location = new System.Drawing.Point(4, 22);
                  tabPage6.Name = "tabPage6";
                  tabPage6.Size = new System.Drawing.Size(386, 382);
                  tabPage6.TabIndex = 5;
                  tabPage6.Text = "Other";
                  tabPage6.UseVisualStyleBackColor = true;
                  // 
                  // groupBox6
                  // 
                  groupBox6.Controls.Add(PaddingTopBottom);
                  groupBox6.Controls.Add(groupBox7);
                  groupBox6.Controls.Add(PaddingLeftRight);
                  groupBox6.Location = new System.Drawing.Point(21, 64);
                  groupBox6.Name = "groupBox6";
                  groupBox6.Size = new System.Drawing.Size(338, 116);
                  groupBox6.TabIndex = 62;
                  groupBox6.TabStop = false;
                  groupBox6.Text = "Column Margin Padding";
                  // 
                  // PaddingTopBottom
                  // 
                  PaddingTopBottom.ErrorColor = System.Drawing.Color.Red;
                  PaddingTopBottom.ErrorPosition = Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
                  PaddingTopBottom.Increment = 1D;
                  PaddingTopBottom.Label = "Top-Bottom:";
                  PaddingTopBottom.LabelPosition = Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
                  PaddingTopBottom.LabelWidth = 65;
                  PaddingTopBottom.Location = new System.Drawing.Point(8, 67);
                  PaddingTopBottom.Maximum = 10D;
                  PaddingTopBottom.Minimum = 0D;
                  PaddingTopBottom.Name = "PaddingTopBottom";
                  PaddingTopBottom.Size = new System.Drawing.Size(104, 36);
                  PaddingTopBottom.TabIndex = 63;
                  PaddingTopBottom.UpDownWidth = 90;
                  PaddingTopBottom.Value = 0D;
                  PaddingTopBottom.ValueChanged += PaddingTopBottom_ValueChanged;
                  // 
                  // groupBox7
                  // 
                  groupBox7.Controls.Add(radioButton8);
                  groupBox7.Controls.Add(radioButton9);
                  groupBox7.Location = new System.Drawing.Point(-9, -278);
                  groupBox7.Name = "groupBox7";
                  groupBox7.Size = new System.Drawing.Size(337, 113);
                  groupBox7.TabIndex = 52;
                  groupBox7.TabStop = false;
                  groupBox7.Text = "Space After";
                  // 
                  // radioButton8
                  // 
                  radioButton8.AutoSize = true;
                  radioButton8.Location = new System.Drawing.Point(7, 43);
                  radioButton8.Name = "radioButton8";
                  radioButton8.Size = new System.Drawing.Size(86, 17);
                  radioButton8.TabIndex = 1;
                  radioButton8.TabStop = true;
                  radioButton8.Text = "Hexadecimal";
                  radioButton8.UseVisualStyleBackColor = true;
                  // 
                  // radioButton9
                  // 
                  radioButton9.AutoSize = true;
                  radioButton9.Location = new System.Drawing.Point(7, 20);
                  radioButton9.Name = "radioButton9";
                  radioButton9.Size = new System.Drawing.Size(63, 17);
                  radioButton9.TabIndex = 0;
                  radioButton9.TabStop = true;
                  radioButton9.Text = "Decimal";
                  radioButton9.UseVisualStyleBackColor = true;
                  // 
                  // PaddingLeftRight
                  // 
                  PaddingLeftRight.ErrorColor = System.Drawing.Color.Red;
                  PaddingLeftRight.ErrorPosition = Common.Controls.CustomNumericUpDown.ErrorPositionEnum.Right;
                  PaddingLeftRight.Increment = 1D;
                  PaddingLeftRight.Label = "Left-Right:";
                  PaddingLeftRight.LabelPosition = Common.Controls.CustomNumericUpDown.LabelPositionEnum.Top;
                  PaddingLeftRight.LabelWidth = 56;
                  PaddingLeftRight.Location = new System.Drawing.Point(8, 25);
                  PaddingLeftRight.Maximum = 10D;
                  PaddingLeftRight.Minimum = 0D;
                  PaddingLeftRight.Name = "PaddingLeftRight";
                  PaddingLeftRight.Size = new System.Drawing.Size(104, 36);
                  PaddingLeftRight.TabIndex = 61;
                  PaddingLeftRight.UpDownWidth = 90;
                  PaddingLeftRight.Value = 5D;
                  PaddingLeftRight.ValueChanged += PaddingLeftRight_ValueChanged;
                  // 
                  // cbShowAllLines
                  // 
                  cbShowAllLines.AutoSize = true;
                  cbShowAllLines.Checked = true;
                  cbShowAllLines.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbShowAllLines.Location = new System.Drawing.Point(21, 39);
                  cbShowAllLines.Name = "cbShowAllLines";
                  cbShowAllLines.Size = new System.Drawing.Size(184, 17);
                  cbShowAllLines.TabIndex = 57;
                  cbShowAllLines.Text = "Adjust row height to show all lines";
                  cbShowAllLines.UseVisualStyleBackColor = true;
                  cbShowAllLines.CheckedChanged += cbShowAllLines_CheckedChanged;
                  // 
                  // label17
                  // 
                  label17.AutoSize = true;
                  label17.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                  label17.Location = new System.Drawing.Point(10, 11);
                  label17.Name = "label17";
                  label17.Size = new System.Drawing.Size(73, 13);
                  label17.TabIndex = 56;
                  label17.Text = "Table Options";
                  // 
                  // label18
                  // 
                  label18.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                  label18.Location = new System.Drawing.Point(44, 17);
                  label18.Name = "label18";
                  label18.Size = new System.Drawing.Size(330, 2);
                  label18.TabIndex = 55;
                  // 
                  // cbDirection
                  // 
                  cbDirection.AutoSize = true;
                  cbDirection.Checked = true;
                  cbDirection.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbDirection.Location = new System.Drawing.Point(20, 155);
                  cbDirection.Name = "cbDirection";
                  cbDirection.Size = new System.Drawing.Size(68, 17);
                  cbDirection.TabIndex = 34;
                  cbDirection.Text = "Direction";
                  cbDirection.UseVisualStyleBackColor = true;
                  cbDirection.CheckedChanged += cbDirection_CheckedChanged;
                  // 
                  // cbRemarks
                  // 
                  cbRemarks.AutoSize = true;
                  cbRemarks.Checked = true;
                  cbRemarks.CheckState = System.Windows.Forms.CheckState.Checked;
                  cbRemarks.Location = new System.Drawing.Point(19, 201);
                  cbRemarks.Name = "cbRemarks";
                  cbRemarks.Size = new System.Drawing.Size(68, 17);
                  cbRemarks.TabIndex = 35;
                  cbRemarks.Text = "Remarks";
                  cbRemarks.UseVisualStyleBackColor = true;
                  cbRemarks.CheckedChanged += cbRemarks_CheckedChanged;
                  // 
                  // CaptureFileDialog
                  // 
                  AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                  ClientSize = new System.Drawing.Size(414, 462);
                  Name = "CaptureFileDialog";
                  Text = "Capture Settings";
                  tabControl.ResumeLayout(false);
                  tabPage1.ResumeLayout(false);
                  tabPage1.PerformLayout();
                  groupBox2.ResumeLayout(false);
                  groupBox2.PerformLayout();
                  ((System.ComponentModel.ISupportInitialize) latestNumeric).EndInit();
                  timespanGroup.ResumeLayout(false);
                  timespanGroup.PerformLayout();
                  ((System.ComponentModel.ISupportInitialize) hoursNumeric).EndInit();
                  ((System.ComponentModel.ISupportInitialize) minutesNumeric).EndInit();
                  tabPage2.ResumeLayout(false);
                  tabPage2.PerformLayout();
                  tabPage3.ResumeLayout(false);
                  tabPage3.PerformLayout();
                  groupDelimiters.ResumeLayout(false);
                  groupDelimiters.PerformLayout();
                  tabPage4.ResumeLayout(false);
                  tabPage4.PerformLayout();
                  groupBox8.ResumeLayout(false);
                  groupBox8.PerformLayout();
                  groupBox9.ResumeLayout(false);
                  groupBox9.PerformLayout();
                  groupBox4.ResumeLayout(false);
                  groupBox4.PerformLayout();
                  tabPage5.ResumeLayout(false);
                  tabPage5.PerformLayout();
                  alphaSpacingGroup.ResumeLayout(false);
                  alphaSpacingGroup.PerformLayout();
                  tabPage6.ResumeLayout(false);
                  tabPage6.PerformLayout();
                  groupBox6.ResumeLayout(false);
                  groupBox7.ResumeLayout(false);
                  groupBox7.PerformLayout();
                  ResumeLayout(false);
            }

            #endregion

            private System.Windows.Forms.Label label1;
            private Utilities.FileFinderControl directoryFinder;
            private System.Windows.Forms.Label label3;
            private System.Windows.Forms.RadioButton allRadio;
            private System.Windows.Forms.RadioButton infiniteRadio;
            private System.Windows.Forms.GroupBox timespanGroup;
            private System.Windows.Forms.NumericUpDown minutesNumeric;
            private System.Windows.Forms.RadioButton hoursRadio;
            private System.Windows.Forms.RadioButton minutesRadio;
            private System.Windows.Forms.Label label4;
            private System.Windows.Forms.Label label2;
            private System.Windows.Forms.NumericUpDown hoursNumeric;
            private System.Windows.Forms.GroupBox groupBox2;
            private System.Windows.Forms.Label label6;
            private System.Windows.Forms.NumericUpDown latestNumeric;
            private System.Windows.Forms.RadioButton latestRadio;
            private System.Windows.Forms.CheckBox cbLineNo;
            private System.Windows.Forms.CheckBox enableCheck;
            private System.Windows.Forms.Label label5;
            private System.Windows.Forms.CheckBox cbMessage;
            private System.Windows.Forms.CheckBox cbAlphanumeric;
            private System.Windows.Forms.CheckBox cbHexadecimal;
            private System.Windows.Forms.CheckBox cbOffset;
            private System.Windows.Forms.CheckBox cbTarget;
            private System.Windows.Forms.CheckBox cbSource;
            private System.Windows.Forms.CheckBox cbProtocol;
            private System.Windows.Forms.CheckBox cbTime;
            private System.Windows.Forms.CheckBox cbDate;
            private System.Windows.Forms.Label label7;
            private System.Windows.Forms.Label label8;
            private System.Windows.Forms.RadioButton rbTabAndNewLine;
            private System.Windows.Forms.RadioButton rbCommaAndNewLine;
            private System.Windows.Forms.RadioButton rbNewLine;
            private System.Windows.Forms.RadioButton rbTab;
            private System.Windows.Forms.RadioButton rbComma;
            private System.Windows.Forms.Label label11;
            private System.Windows.Forms.Label label12;
            private System.Windows.Forms.GroupBox groupDelimiters;
            private System.Windows.Forms.CheckBox cbLowercaseHex;
            private System.Windows.Forms.ComboBox comboBytesPerLine;
            private System.Windows.Forms.Label label19;
            private System.Windows.Forms.GroupBox groupBox4;
            private System.Windows.Forms.CheckBox cbHexSpacing1Byte;
            private System.Windows.Forms.CheckBox cbHexSpacing2Bytes;
            private System.Windows.Forms.CheckBox cbHexSpacing4Bytes;
            private System.Windows.Forms.CheckBox cbHexSpacing16Bytes;
            private System.Windows.Forms.CheckBox cbHexSpacing8Bytes;
            private System.Windows.Forms.Label label15;
            private System.Windows.Forms.Label label16;
            private System.Windows.Forms.RadioButton radioButton1;
            private System.Windows.Forms.RadioButton radioButton2;
            private System.Windows.Forms.RadioButton radioButton3;
            private System.Windows.Forms.RadioButton radioButton4;
            private System.Windows.Forms.RadioButton radioButton5;
            private System.Windows.Forms.Label label20;
            private System.Windows.Forms.Label label21;
            private System.Windows.Forms.GroupBox groupBox8;
            private System.Windows.Forms.RadioButton rbOffsetHexadecimal;
            private System.Windows.Forms.RadioButton rbOffsetDecimal;
            private System.Windows.Forms.RadioButton radioButton10;
            private System.Windows.Forms.RadioButton radioButton11;
            private System.Windows.Forms.GroupBox groupBox9;
            private System.Windows.Forms.Label label9;
            private System.Windows.Forms.Label label10;
            private System.Windows.Forms.GroupBox alphaSpacingGroup;
            private System.Windows.Forms.CheckBox cbAlphaSpacing1Byte;
            private System.Windows.Forms.CheckBox cbAlphaSpacing2Bytes;
            private System.Windows.Forms.CheckBox cbAlphaSpacing4Bytes;
            private System.Windows.Forms.CheckBox cbAlphaSpacing16Bytes;
            private System.Windows.Forms.CheckBox cbAlphaSpacing8Bytes;
            private System.Windows.Forms.CheckBox cbUseHexSpacing;
            private System.Windows.Forms.GroupBox groupBox6;
            private Common.Controls.CustomNumericUpDown PaddingLeftRight;
            private System.Windows.Forms.CheckBox cbShowAllLines;
            private System.Windows.Forms.Label label17;
            private System.Windows.Forms.Label label18;
            private Common.Controls.CustomNumericUpDown PaddingTopBottom;
            private System.Windows.Forms.GroupBox groupBox7;
            private System.Windows.Forms.RadioButton radioButton8;
            private System.Windows.Forms.RadioButton radioButton9;
            private System.Windows.Forms.TabPage tabPage1;
            private System.Windows.Forms.TabPage tabPage2;
            private System.Windows.Forms.TabPage tabPage3;
            private System.Windows.Forms.TabPage tabPage4;
            private System.Windows.Forms.TabPage tabPage5;
            private System.Windows.Forms.TabPage tabPage6;
            private System.Windows.Forms.CheckBox cbDirection;
            private System.Windows.Forms.CheckBox cbRemarks;
      }
}
