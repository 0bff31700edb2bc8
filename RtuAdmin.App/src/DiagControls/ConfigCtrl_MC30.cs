/*
 * Shows and edits three timing values (pre-transmit, post-transmit and quiet time, in
 * milliseconds) for a module. The constructor copies them from the supplied settings into three
 * spin boxes, and GetModuleSettings reads them back out under the same keys. The public properties
 * are thin wrappers over the spin box values, so anything set through them is visible on screen at
 * once.
 */
namespace RtuAdmin.App.DiagControls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Utilities;

    /// <summary>
    /// Config CTRL_ M C30
    /// </summary>
    public class ConfigCtrl_MC30 : UserControl
    {
        /// <summary>
        /// _settings
        /// </summary>
        private readonly SettingsDictionary _settings;


        /// <summary>
        /// _processor id
        /// </summary>
        private readonly int _processorId;

        private readonly IContainer components;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label6;
        private Label label7;
        private NumericUpDown postTxUpDown;
        private NumericUpDown preTxUpDown;
        private NumericUpDown quietTimeUpDown;

        /// <summary>
        /// Initializes a new instance of the ConfigCtrl_MC30 class
        /// </summary>
        /// <param name="settings">settings</param>
        /// <param name="processorId">processor Id</param>
        public ConfigCtrl_MC30(SettingsDictionary settings, int processorId)
        {
            _settings = settings;
            _processorId = processorId;
            InitializeComponent();
            // Must run after InitializeComponent, because the property setters it calls write to
            // spin boxes that exist only once InitializeComponent has created them.
            CustomInitialize();
        }

        #region Properties

        /// <summary>
        /// Gets or sets PostTX
        /// </summary>
        public int PostTx
        {
            get
            {
                return (int)postTxUpDown.Value;
            }
            set
            {
                // NumericUpDown rejects values outside Minimum..Maximum (0..65000 here) with an
                // ArgumentOutOfRangeException rather than clamping them.
                postTxUpDown.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets PreTX
        /// </summary>
        public int PreTx
        {
            get
            {
                return (int)preTxUpDown.Value;
            }
            set
            {
                preTxUpDown.Value = value;
            }
        }

        /// <summary>
        /// Get or sets QuietTime
        /// </summary>
        public int QuietTime
        {
            get
            {
                return (int)quietTimeUpDown.Value;
            }
            set
            {
                quietTimeUpDown.Value = value;
            }
        }
        #endregion

        /// <summary>
        /// get module settings
        /// </summary>
        /// <returns>module setting dictonary</returns>
        public Dictionary<string, string> GetModuleSettings()
        {
            // The keys match the ones CustomInitialize reads, so a dictionary produced here can be
            // fed back as settings and reproduce the same display.
            return new Dictionary<string, string>
            {
                { "PreTx", PreTx.ToString() },
                { "PostTx", PostTx.ToString() },
                { "QuietTime", QuietTime.ToString() }
            };
        }

        /// <summary>
        /// custom initialize
        /// </summary>
        private void CustomInitialize()
        {
            // A stored value below 0 or above 65000 makes the setter throw, which aborts
            // construction of the control.
            PreTx = _settings.GetInt("PreTx", 0);
            PostTx = _settings.GetInt("PostTx", 0);
            QuietTime = _settings.GetInt("QuietTime", 0);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each spin box steps by 100 and is capped at 65000, with Minimum left at its default of
        /// 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.label7 = new Label();
            this.label6 = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.preTxUpDown = new NumericUpDown();
            this.postTxUpDown = new NumericUpDown();
            this.quietTimeUpDown = new NumericUpDown();
            ((ISupportInitialize)(this.preTxUpDown)).BeginInit();
            ((ISupportInitialize)(this.postTxUpDown)).BeginInit();
            ((ISupportInitialize)(this.quietTimeUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = SystemColors.ActiveCaption;
            this.label7.Location = new Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new Size(107, 13);
            this.label7.TabIndex = 30;
            this.label7.Text = "Module Configuration";
            // 
            // label6
            // 
            this.label6.BorderStyle = BorderStyle.Fixed3D;
            this.label6.Location = new Point(80, 16);
            this.label6.Name = "label6";
            this.label6.Size = new Size(290, 2);
            this.label6.TabIndex = 29;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 35);
            this.label1.Name = "label1";
            this.label1.Size = new Size(82, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "Pre TX (msecs):";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(20, 81);
            this.label2.Name = "label2";
            this.label2.Size = new Size(87, 13);
            this.label2.TabIndex = 32;
            this.label2.Text = "Post TX (msecs):";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(20, 127);
            this.label3.Name = "label3";
            this.label3.Size = new Size(96, 13);
            this.label3.TabIndex = 33;
            this.label3.Text = "Quiet time (msecs):";
            // 
            // preTxUpDown
            // 
            this.preTxUpDown.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.preTxUpDown.Location = new Point(23, 51);
            this.preTxUpDown.Maximum = new decimal(new int[] { 65000, 0, 0, 0 });
            this.preTxUpDown.Name = "preTxUpDown";
            this.preTxUpDown.Size = new Size(80, 20);
            this.preTxUpDown.TabIndex = 1;
            // 
            // postTxUpDown
            // 
            this.postTxUpDown.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.postTxUpDown.Location = new Point(23, 97);
            this.postTxUpDown.Maximum = new decimal(new int[] { 65000, 0, 0, 0 });
            this.postTxUpDown.Name = "postTxUpDown";
            this.postTxUpDown.Size = new Size(80, 20);
            this.postTxUpDown.TabIndex = 2;
            // 
            // quietTimeUpDown
            // 
            this.quietTimeUpDown.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.quietTimeUpDown.Location = new Point(23, 144);
            this.quietTimeUpDown.Maximum = new decimal(new int[] { 65000, 0, 0, 0 });
            this.quietTimeUpDown.Name = "quietTimeUpDown";
            this.quietTimeUpDown.Size = new Size(80, 20);
            this.quietTimeUpDown.TabIndex = 3;
            // 
            // ConfigCtrl_MC30
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.quietTimeUpDown);
            this.Controls.Add(this.postTxUpDown);
            this.Controls.Add(this.preTxUpDown);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Name = "ConfigCtrl_MC_30";
            this.Size = new Size(385, 380);
            ((ISupportInitialize)(this.preTxUpDown)).EndInit();
            ((ISupportInitialize)(this.postTxUpDown)).EndInit();
            ((ISupportInitialize)(this.quietTimeUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
