namespace RtuAdmin.App.Isagraf
{
    partial class DictionaryDnpItemControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Panel aiPanel;
        protected System.Windows.Forms.Panel bigPanel;
        private System.Windows.Forms.ComboBox classCombo;
        private System.Windows.Forms.Label classLabel;
        protected System.Windows.Forms.ComboBox dataTypeCombo;
        protected System.Windows.Forms.Label dataTypeLabel;
        protected System.Windows.Forms.Panel dataTypePanel;
        public System.Windows.Forms.NumericUpDown deadbandAbsNumeric;
        private System.Windows.Forms.Label deadbandLabel;
        public System.Windows.Forms.NumericUpDown deadbandPercentNumeric;
        private System.Windows.Forms.ComboBox eventVarCombo;
        private System.Windows.Forms.Label eventVarLabel;
        private System.Windows.Forms.ComboBox frozenClassCombo;
        private System.Windows.Forms.Label frozenClassLabel;
        private System.Windows.Forms.ComboBox frozenEventVarCombo;
        private System.Windows.Forms.Label frozenEventVarLabel;
        private System.Windows.Forms.ComboBox frozenStaticVarCombo;
        private System.Windows.Forms.Label frozenStaticVarLabel;
        public System.Windows.Forms.NumericUpDown highLimitAbsNumeric;
        private System.Windows.Forms.Label highLimitLabel;
        public System.Windows.Forms.NumericUpDown highLimitPercentNumeric;
        protected System.Windows.Forms.ComboBox ioMapCloseCombo;
        private System.Windows.Forms.Label ioMapCloseLabel;
        protected System.Windows.Forms.Panel ioMapClosePanel;
        protected System.Windows.Forms.ComboBox ioMapCombo;
        private System.Windows.Forms.Label ioMapLabel;
        protected System.Windows.Forms.Panel ioMapPanel;
        protected System.Windows.Forms.ComboBox ioMapTripCombo;
        private System.Windows.Forms.Label ioMapTripLabel;
        protected System.Windows.Forms.Panel ioMapTripPanel;
        private System.Windows.Forms.Label label11;
        public System.Windows.Forms.NumericUpDown lowLimitAbsNumeric;
        private System.Windows.Forms.Label lowLimitLabel;
        public System.Windows.Forms.NumericUpDown lowLimitPercentNumeric;
        private System.Windows.Forms.Label percentLabel1;
        private System.Windows.Forms.Label percentLabel2;
        private System.Windows.Forms.Label percentLabel3;
        private System.Windows.Forms.Label percentLabel4;
        private System.Windows.Forms.Label percentLabel5;
        private System.Windows.Forms.Label percentLabel6;
        private System.Windows.Forms.ComboBox staticVarCombo;
        private System.Windows.Forms.Label staticVarLabel;
        protected System.Windows.Forms.Label topLabel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.staticVarLabel = new System.Windows.Forms.Label();
            this.eventVarLabel = new System.Windows.Forms.Label();
            this.classLabel = new System.Windows.Forms.Label();
            this.classCombo = new System.Windows.Forms.ComboBox();
            this.staticVarCombo = new System.Windows.Forms.ComboBox();
            this.eventVarCombo = new System.Windows.Forms.ComboBox();
            this.aiPanel = new System.Windows.Forms.Panel();
            this.percentLabel6 = new System.Windows.Forms.Label();
            this.percentLabel4 = new System.Windows.Forms.Label();
            this.percentLabel2 = new System.Windows.Forms.Label();
            this.percentLabel5 = new System.Windows.Forms.Label();
            this.percentLabel3 = new System.Windows.Forms.Label();
            this.percentLabel1 = new System.Windows.Forms.Label();
            this.lowLimitAbsNumeric = new System.Windows.Forms.NumericUpDown();
            this.highLimitAbsNumeric = new System.Windows.Forms.NumericUpDown();
            this.deadbandAbsNumeric = new System.Windows.Forms.NumericUpDown();
            this.lowLimitPercentNumeric = new System.Windows.Forms.NumericUpDown();
            this.highLimitPercentNumeric = new System.Windows.Forms.NumericUpDown();
            this.deadbandLabel = new System.Windows.Forms.Label();
            this.deadbandPercentNumeric = new System.Windows.Forms.NumericUpDown();
            this.lowLimitLabel = new System.Windows.Forms.Label();
            this.highLimitLabel = new System.Windows.Forms.Label();
            this.frozenEventVarLabel = new System.Windows.Forms.Label();
            this.frozenEventVarCombo = new System.Windows.Forms.ComboBox();
            this.frozenStaticVarLabel = new System.Windows.Forms.Label();
            this.frozenClassLabel = new System.Windows.Forms.Label();
            this.frozenStaticVarCombo = new System.Windows.Forms.ComboBox();
            this.frozenClassCombo = new System.Windows.Forms.ComboBox();
            this.ioMapCombo = new System.Windows.Forms.ComboBox();
            this.ioMapTripCombo = new System.Windows.Forms.ComboBox();
            this.ioMapCloseCombo = new System.Windows.Forms.ComboBox();
            this.ioMapLabel = new System.Windows.Forms.Label();
            this.ioMapTripLabel = new System.Windows.Forms.Label();
            this.ioMapCloseLabel = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.topLabel = new System.Windows.Forms.Label();
            this.dataTypePanel = new System.Windows.Forms.Panel();
            this.dataTypeCombo = new System.Windows.Forms.ComboBox();
            this.dataTypeLabel = new System.Windows.Forms.Label();
            this.bigPanel = new System.Windows.Forms.Panel();
            this.ioMapPanel = new System.Windows.Forms.Panel();
            this.ioMapTripPanel = new System.Windows.Forms.Panel();
            this.ioMapClosePanel = new System.Windows.Forms.Panel();
            this.aiPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lowLimitAbsNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.highLimitAbsNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deadbandAbsNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowLimitPercentNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.highLimitPercentNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deadbandPercentNumeric)).BeginInit();
            this.dataTypePanel.SuspendLayout();
            this.bigPanel.SuspendLayout();
            this.ioMapPanel.SuspendLayout();
            this.ioMapTripPanel.SuspendLayout();
            this.ioMapClosePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // staticVarLabel
            // 
            this.staticVarLabel.AutoSize = true;
            this.staticVarLabel.Location = new System.Drawing.Point(3, 46);
            this.staticVarLabel.Name = "staticVarLabel";
            this.staticVarLabel.Size = new System.Drawing.Size(115, 13);
            this.staticVarLabel.TabIndex = 32;
            this.staticVarLabel.Text = "Default static variation:";
            // 
            // eventVarLabel
            // 
            this.eventVarLabel.AutoSize = true;
            this.eventVarLabel.Location = new System.Drawing.Point(3, 92);
            this.eventVarLabel.Name = "eventVarLabel";
            this.eventVarLabel.Size = new System.Drawing.Size(117, 13);
            this.eventVarLabel.TabIndex = 34;
            this.eventVarLabel.Text = "Default event variation:";
            // 
            // classLabel
            // 
            this.classLabel.AutoSize = true;
            this.classLabel.Location = new System.Drawing.Point(3, 0);
            this.classLabel.Name = "classLabel";
            this.classLabel.Size = new System.Drawing.Size(35, 13);
            this.classLabel.TabIndex = 36;
            this.classLabel.Text = "Class:";
            // 
            // classCombo
            // 
            this.classCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.classCombo.FormattingEnabled = true;
            this.classCombo.Items.AddRange(new object[] {
            "None",
            "1",
            "2",
            "3"});
            this.classCombo.Location = new System.Drawing.Point(6, 16);
            this.classCombo.Name = "classCombo";
            this.classCombo.Size = new System.Drawing.Size(80, 21);
            this.classCombo.TabIndex = 37;
            // 
            // staticVarCombo
            // 
            this.staticVarCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.staticVarCombo.FormattingEnabled = true;
            this.staticVarCombo.Location = new System.Drawing.Point(6, 62);
            this.staticVarCombo.Name = "staticVarCombo";
            this.staticVarCombo.Size = new System.Drawing.Size(340, 21);
            this.staticVarCombo.TabIndex = 38;
            // 
            // eventVarCombo
            // 
            this.eventVarCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventVarCombo.FormattingEnabled = true;
            this.eventVarCombo.Location = new System.Drawing.Point(6, 108);
            this.eventVarCombo.Name = "eventVarCombo";
            this.eventVarCombo.Size = new System.Drawing.Size(340, 21);
            this.eventVarCombo.TabIndex = 39;
            // 
            // aiPanel
            // 
            this.aiPanel.Controls.Add(this.percentLabel6);
            this.aiPanel.Controls.Add(this.percentLabel4);
            this.aiPanel.Controls.Add(this.percentLabel2);
            this.aiPanel.Controls.Add(this.percentLabel5);
            this.aiPanel.Controls.Add(this.percentLabel3);
            this.aiPanel.Controls.Add(this.percentLabel1);
            this.aiPanel.Controls.Add(this.lowLimitAbsNumeric);
            this.aiPanel.Controls.Add(this.highLimitAbsNumeric);
            this.aiPanel.Controls.Add(this.deadbandAbsNumeric);
            this.aiPanel.Controls.Add(this.lowLimitPercentNumeric);
            this.aiPanel.Controls.Add(this.highLimitPercentNumeric);
            this.aiPanel.Controls.Add(this.deadbandLabel);
            this.aiPanel.Controls.Add(this.deadbandPercentNumeric);
            this.aiPanel.Controls.Add(this.lowLimitLabel);
            this.aiPanel.Controls.Add(this.highLimitLabel);
            this.aiPanel.Location = new System.Drawing.Point(3, 138);
            this.aiPanel.Name = "aiPanel";
            this.aiPanel.Size = new System.Drawing.Size(353, 140);
            this.aiPanel.TabIndex = 40;
            // 
            // percentLabel6
            // 
            this.percentLabel6.AutoSize = true;
            this.percentLabel6.Location = new System.Drawing.Point(314, 102);
            this.percentLabel6.Name = "percentLabel6";
            this.percentLabel6.Size = new System.Drawing.Size(15, 13);
            this.percentLabel6.TabIndex = 27;
            this.percentLabel6.Text = "%";
            // 
            // percentLabel4
            // 
            this.percentLabel4.AutoSize = true;
            this.percentLabel4.Location = new System.Drawing.Point(314, 64);
            this.percentLabel4.Name = "percentLabel4";
            this.percentLabel4.Size = new System.Drawing.Size(15, 13);
            this.percentLabel4.TabIndex = 26;
            this.percentLabel4.Text = "%";
            // 
            // percentLabel2
            // 
            this.percentLabel2.AutoSize = true;
            this.percentLabel2.Location = new System.Drawing.Point(314, 26);
            this.percentLabel2.Name = "percentLabel2";
            this.percentLabel2.Size = new System.Drawing.Size(15, 13);
            this.percentLabel2.TabIndex = 25;
            this.percentLabel2.Text = "%";
            // 
            // percentLabel5
            // 
            this.percentLabel5.AutoSize = true;
            this.percentLabel5.Location = new System.Drawing.Point(216, 102);
            this.percentLabel5.Name = "percentLabel5";
            this.percentLabel5.Size = new System.Drawing.Size(13, 13);
            this.percentLabel5.TabIndex = 24;
            this.percentLabel5.Text = "=";
            this.percentLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // percentLabel3
            // 
            this.percentLabel3.AutoSize = true;
            this.percentLabel3.Location = new System.Drawing.Point(216, 64);
            this.percentLabel3.Name = "percentLabel3";
            this.percentLabel3.Size = new System.Drawing.Size(13, 13);
            this.percentLabel3.TabIndex = 23;
            this.percentLabel3.Text = "=";
            this.percentLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // percentLabel1
            // 
            this.percentLabel1.AutoSize = true;
            this.percentLabel1.Location = new System.Drawing.Point(216, 26);
            this.percentLabel1.Name = "percentLabel1";
            this.percentLabel1.Size = new System.Drawing.Size(13, 13);
            this.percentLabel1.TabIndex = 22;
            this.percentLabel1.Text = "=";
            this.percentLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lowLimitAbsNumeric
            // 
            this.lowLimitAbsNumeric.Location = new System.Drawing.Point(83, 61);
            this.lowLimitAbsNumeric.Name = "lowLimitAbsNumeric";
            this.lowLimitAbsNumeric.Size = new System.Drawing.Size(122, 20);
            this.lowLimitAbsNumeric.TabIndex = 21;
            // 
            // highLimitAbsNumeric
            // 
            this.highLimitAbsNumeric.Location = new System.Drawing.Point(82, 24);
            this.highLimitAbsNumeric.Name = "highLimitAbsNumeric";
            this.highLimitAbsNumeric.Size = new System.Drawing.Size(122, 20);
            this.highLimitAbsNumeric.TabIndex = 20;
            this.highLimitAbsNumeric.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // deadbandAbsNumeric
            // 
            this.deadbandAbsNumeric.Location = new System.Drawing.Point(83, 98);
            this.deadbandAbsNumeric.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.deadbandAbsNumeric.Name = "deadbandAbsNumeric";
            this.deadbandAbsNumeric.Size = new System.Drawing.Size(122, 20);
            this.deadbandAbsNumeric.TabIndex = 19;
            this.deadbandAbsNumeric.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lowLimitPercentNumeric
            // 
            this.lowLimitPercentNumeric.Location = new System.Drawing.Point(243, 61);
            this.lowLimitPercentNumeric.Name = "lowLimitPercentNumeric";
            this.lowLimitPercentNumeric.Size = new System.Drawing.Size(70, 20);
            this.lowLimitPercentNumeric.TabIndex = 17;
            // 
            // highLimitPercentNumeric
            // 
            this.highLimitPercentNumeric.Location = new System.Drawing.Point(242, 24);
            this.highLimitPercentNumeric.Name = "highLimitPercentNumeric";
            this.highLimitPercentNumeric.Size = new System.Drawing.Size(70, 20);
            this.highLimitPercentNumeric.TabIndex = 16;
            this.highLimitPercentNumeric.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // deadbandLabel
            // 
            this.deadbandLabel.AutoSize = true;
            this.deadbandLabel.Location = new System.Drawing.Point(16, 102);
            this.deadbandLabel.Name = "deadbandLabel";
            this.deadbandLabel.Size = new System.Drawing.Size(60, 13);
            this.deadbandLabel.TabIndex = 13;
            this.deadbandLabel.Text = "Deadband:";
            // 
            // deadbandPercentNumeric
            // 
            this.deadbandPercentNumeric.Location = new System.Drawing.Point(243, 98);
            this.deadbandPercentNumeric.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.deadbandPercentNumeric.Name = "deadbandPercentNumeric";
            this.deadbandPercentNumeric.Size = new System.Drawing.Size(70, 20);
            this.deadbandPercentNumeric.TabIndex = 14;
            this.deadbandPercentNumeric.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lowLimitLabel
            // 
            this.lowLimitLabel.AutoSize = true;
            this.lowLimitLabel.Location = new System.Drawing.Point(22, 64);
            this.lowLimitLabel.Name = "lowLimitLabel";
            this.lowLimitLabel.Size = new System.Drawing.Size(54, 13);
            this.lowLimitLabel.TabIndex = 18;
            this.lowLimitLabel.Text = "Low Limit:";
            // 
            // highLimitLabel
            // 
            this.highLimitLabel.AutoSize = true;
            this.highLimitLabel.BackColor = System.Drawing.Color.Transparent;
            this.highLimitLabel.Location = new System.Drawing.Point(20, 26);
            this.highLimitLabel.Name = "highLimitLabel";
            this.highLimitLabel.Size = new System.Drawing.Size(56, 13);
            this.highLimitLabel.TabIndex = 15;
            this.highLimitLabel.Text = "High Limit:";
            // 
            // frozenEventVarLabel
            // 
            this.frozenEventVarLabel.AutoSize = true;
            this.frozenEventVarLabel.Location = new System.Drawing.Point(99, 230);
            this.frozenEventVarLabel.Name = "frozenEventVarLabel";
            this.frozenEventVarLabel.Size = new System.Drawing.Size(149, 13);
            this.frozenEventVarLabel.TabIndex = 34;
            this.frozenEventVarLabel.Text = "Default frozen event variation:";
            // 
            // frozenEventVarCombo
            // 
            this.frozenEventVarCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frozenEventVarCombo.FormattingEnabled = true;
            this.frozenEventVarCombo.Location = new System.Drawing.Point(102, 246);
            this.frozenEventVarCombo.Name = "frozenEventVarCombo";
            this.frozenEventVarCombo.Size = new System.Drawing.Size(340, 21);
            this.frozenEventVarCombo.TabIndex = 39;
            // 
            // frozenStaticVarLabel
            // 
            this.frozenStaticVarLabel.AutoSize = true;
            this.frozenStaticVarLabel.Location = new System.Drawing.Point(99, 184);
            this.frozenStaticVarLabel.Name = "frozenStaticVarLabel";
            this.frozenStaticVarLabel.Size = new System.Drawing.Size(147, 13);
            this.frozenStaticVarLabel.TabIndex = 32;
            this.frozenStaticVarLabel.Text = "Default frozen static variation:";
            // 
            // frozenClassLabel
            // 
            this.frozenClassLabel.AutoSize = true;
            this.frozenClassLabel.Location = new System.Drawing.Point(99, 138);
            this.frozenClassLabel.Name = "frozenClassLabel";
            this.frozenClassLabel.Size = new System.Drawing.Size(69, 13);
            this.frozenClassLabel.TabIndex = 36;
            this.frozenClassLabel.Text = "Frozen class:";
            // 
            // frozenStaticVarCombo
            // 
            this.frozenStaticVarCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frozenStaticVarCombo.FormattingEnabled = true;
            this.frozenStaticVarCombo.Location = new System.Drawing.Point(103, 200);
            this.frozenStaticVarCombo.Name = "frozenStaticVarCombo";
            this.frozenStaticVarCombo.Size = new System.Drawing.Size(340, 21);
            this.frozenStaticVarCombo.TabIndex = 38;
            // 
            // frozenClassCombo
            // 
            this.frozenClassCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frozenClassCombo.FormattingEnabled = true;
            this.frozenClassCombo.Items.AddRange(new object[] {
            "None",
            "1",
            "2",
            "3"});
            this.frozenClassCombo.Location = new System.Drawing.Point(102, 154);
            this.frozenClassCombo.Name = "frozenClassCombo";
            this.frozenClassCombo.Size = new System.Drawing.Size(80, 21);
            this.frozenClassCombo.TabIndex = 37;
            // 
            // ioMapCombo
            // 
            this.ioMapCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ioMapCombo.FormattingEnabled = true;
            this.ioMapCombo.Location = new System.Drawing.Point(3, 16);
            this.ioMapCombo.Name = "ioMapCombo";
            this.ioMapCombo.Size = new System.Drawing.Size(340, 21);
            this.ioMapCombo.TabIndex = 41;
            // 
            // ioMapTripCombo
            // 
            this.ioMapTripCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ioMapTripCombo.FormattingEnabled = true;
            this.ioMapTripCombo.Location = new System.Drawing.Point(3, 16);
            this.ioMapTripCombo.Name = "ioMapTripCombo";
            this.ioMapTripCombo.Size = new System.Drawing.Size(340, 21);
            this.ioMapTripCombo.TabIndex = 41;
            // 
            // ioMapCloseCombo
            // 
            this.ioMapCloseCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ioMapCloseCombo.FormattingEnabled = true;
            this.ioMapCloseCombo.Location = new System.Drawing.Point(3, 16);
            this.ioMapCloseCombo.Name = "ioMapCloseCombo";
            this.ioMapCloseCombo.Size = new System.Drawing.Size(340, 21);
            this.ioMapCloseCombo.TabIndex = 41;
            // 
            // ioMapLabel
            // 
            this.ioMapLabel.AutoSize = true;
            this.ioMapLabel.Location = new System.Drawing.Point(0, 0);
            this.ioMapLabel.Name = "ioMapLabel";
            this.ioMapLabel.Size = new System.Drawing.Size(103, 13);
            this.ioMapLabel.TabIndex = 42;
            this.ioMapLabel.Text = "Map to I/O channel:";
            // 
            // ioMapTripLabel
            // 
            this.ioMapTripLabel.AutoSize = true;
            this.ioMapTripLabel.Location = new System.Drawing.Point(0, 0);
            this.ioMapTripLabel.Name = "ioMapTripLabel";
            this.ioMapTripLabel.Size = new System.Drawing.Size(130, 13);
            this.ioMapTripLabel.TabIndex = 42;
            this.ioMapTripLabel.Text = "Map to I/O channel - Trip:";
            // 
            // ioMapCloseLabel
            // 
            this.ioMapCloseLabel.AutoSize = true;
            this.ioMapCloseLabel.Location = new System.Drawing.Point(0, 0);
            this.ioMapCloseLabel.Name = "ioMapCloseLabel";
            this.ioMapCloseLabel.Size = new System.Drawing.Size(138, 13);
            this.ioMapCloseLabel.TabIndex = 42;
            this.ioMapCloseLabel.Text = "Map to I/O channel - Close:";
            // 
            // label11
            // 
            this.label11.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label11.Location = new System.Drawing.Point(63, 17);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(310, 2);
            this.label11.TabIndex = 31;
            // 
            // topLabel
            // 
            this.topLabel.AutoSize = true;
            this.topLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.topLabel.Location = new System.Drawing.Point(9, 11);
            this.topLabel.Name = "topLabel";
            this.topLabel.Size = new System.Drawing.Size(71, 13);
            this.topLabel.TabIndex = 30;
            this.topLabel.Text = "DNP Settings";
            // 
            // dataTypePanel
            // 
            this.dataTypePanel.Controls.Add(this.dataTypeCombo);
            this.dataTypePanel.Controls.Add(this.dataTypeLabel);
            this.dataTypePanel.Location = new System.Drawing.Point(260, 0);
            this.dataTypePanel.Name = "dataTypePanel";
            this.dataTypePanel.Size = new System.Drawing.Size(126, 40);
            this.dataTypePanel.TabIndex = 44;
            this.dataTypePanel.Visible = false;
            // 
            // dataTypeCombo
            // 
            this.dataTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataTypeCombo.FormattingEnabled = true;
            this.dataTypeCombo.Location = new System.Drawing.Point(3, 16);
            this.dataTypeCombo.Name = "dataTypeCombo";
            this.dataTypeCombo.Size = new System.Drawing.Size(121, 21);
            this.dataTypeCombo.TabIndex = 1;
            // 
            // dataTypeLabel
            // 
            this.dataTypeLabel.AutoSize = true;
            this.dataTypeLabel.Location = new System.Drawing.Point(0, 0);
            this.dataTypeLabel.Name = "dataTypeLabel";
            this.dataTypeLabel.Size = new System.Drawing.Size(34, 13);
            this.dataTypeLabel.TabIndex = 0;
            this.dataTypeLabel.Text = "Type:";
            // 
            // bigPanel
            // 
            this.bigPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.bigPanel.Controls.Add(this.aiPanel);
            this.bigPanel.Controls.Add(this.classLabel);
            this.bigPanel.Controls.Add(this.staticVarLabel);
            this.bigPanel.Controls.Add(this.classCombo);
            this.bigPanel.Controls.Add(this.staticVarCombo);
            this.bigPanel.Controls.Add(this.eventVarCombo);
            this.bigPanel.Controls.Add(this.eventVarLabel);
            this.bigPanel.Controls.Add(this.frozenClassLabel);
            this.bigPanel.Controls.Add(this.frozenEventVarLabel);
            this.bigPanel.Controls.Add(this.frozenStaticVarLabel);
            this.bigPanel.Controls.Add(this.frozenClassCombo);
            this.bigPanel.Controls.Add(this.frozenStaticVarCombo);
            this.bigPanel.Controls.Add(this.frozenEventVarCombo);
            this.bigPanel.Controls.Add(this.ioMapPanel);
            this.bigPanel.Controls.Add(this.ioMapTripPanel);
            this.bigPanel.Controls.Add(this.ioMapClosePanel);
            this.bigPanel.Location = new System.Drawing.Point(17, 40);
            this.bigPanel.Name = "bigPanel";
            this.bigPanel.Size = new System.Drawing.Size(389, 349);
            this.bigPanel.TabIndex = 45;
            // 
            // ioMapPanel
            // 
            this.ioMapPanel.Controls.Add(this.ioMapLabel);
            this.ioMapPanel.Controls.Add(this.ioMapCombo);
            this.ioMapPanel.Location = new System.Drawing.Point(3, 291);
            this.ioMapPanel.Name = "ioMapPanel";
            this.ioMapPanel.Size = new System.Drawing.Size(353, 40);
            this.ioMapPanel.TabIndex = 44;
            // 
            // ioMapTripPanel
            // 
            this.ioMapTripPanel.Controls.Add(this.ioMapTripLabel);
            this.ioMapTripPanel.Controls.Add(this.ioMapTripCombo);
            this.ioMapTripPanel.Location = new System.Drawing.Point(3, 291);
            this.ioMapTripPanel.Name = "ioMapTripPanel";
            this.ioMapTripPanel.Size = new System.Drawing.Size(353, 40);
            this.ioMapTripPanel.TabIndex = 44;
            this.ioMapTripPanel.Visible = false;
            // 
            // ioMapClosePanel
            // 
            this.ioMapClosePanel.Controls.Add(this.ioMapCloseLabel);
            this.ioMapClosePanel.Controls.Add(this.ioMapCloseCombo);
            this.ioMapClosePanel.Location = new System.Drawing.Point(3, 289);
            this.ioMapClosePanel.Name = "ioMapClosePanel";
            this.ioMapClosePanel.Size = new System.Drawing.Size(353, 40);
            this.ioMapClosePanel.TabIndex = 44;
            this.ioMapClosePanel.Visible = false;
            // 
            // DictionaryDnpItemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.Controls.Add(this.dataTypePanel);
            this.Controls.Add(this.topLabel);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.bigPanel);
            this.Name = "DictionaryDnpItemControl";
            this.Size = new System.Drawing.Size(386, 382);
            this.aiPanel.ResumeLayout(false);
            this.aiPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lowLimitAbsNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.highLimitAbsNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deadbandAbsNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowLimitPercentNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.highLimitPercentNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deadbandPercentNumeric)).EndInit();
            this.dataTypePanel.ResumeLayout(false);
            this.dataTypePanel.PerformLayout();
            this.bigPanel.ResumeLayout(false);
            this.bigPanel.PerformLayout();
            this.ioMapPanel.ResumeLayout(false);
            this.ioMapPanel.PerformLayout();
            this.ioMapTripPanel.ResumeLayout(false);
            this.ioMapTripPanel.PerformLayout();
            this.ioMapClosePanel.ResumeLayout(false);
            this.ioMapClosePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
