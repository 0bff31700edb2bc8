namespace RtuAdmin.App.Protocols
{
    partial class DnpSlaveTimeoutsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.timerPollUpDown = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.appLayerTimeoutUpDown = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.selectTimeoutUpDown = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.timerPollUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.appLayerTimeoutUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectTimeoutUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // timerPollUpDown
            // 
            this.timerPollUpDown.Location = new System.Drawing.Point(23, 56);
            this.timerPollUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.timerPollUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.timerPollUpDown.Name = "timerPollUpDown";
            this.timerPollUpDown.Size = new System.Drawing.Size(60, 20);
            this.timerPollUpDown.TabIndex = 56;
            this.timerPollUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(20, 40);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(118, 13);
            this.label10.TabIndex = 55;
            this.label10.Tag = "Timeout";
            this.label10.Text = "Timer Poll (milliseconds)";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label7.Location = new System.Drawing.Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(84, 13);
            this.label7.TabIndex = 58;
            this.label7.Text = "Timeout settings";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label6
            // 
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Location = new System.Drawing.Point(87, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(290, 2);
            this.label6.TabIndex = 57;
            // 
            // appLayerTimeoutUpDown
            // 
            this.appLayerTimeoutUpDown.Location = new System.Drawing.Point(23, 106);
            this.appLayerTimeoutUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.appLayerTimeoutUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.appLayerTimeoutUpDown.Name = "appLayerTimeoutUpDown";
            this.appLayerTimeoutUpDown.Size = new System.Drawing.Size(60, 20);
            this.appLayerTimeoutUpDown.TabIndex = 60;
            this.appLayerTimeoutUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 90);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(246, 13);
            this.label1.TabIndex = 59;
            this.label1.Text = "Application layer confirmation timeout (milliseconds)";
            // 
            // selectTimeoutUpDown
            // 
            this.selectTimeoutUpDown.Location = new System.Drawing.Point(23, 152);
            this.selectTimeoutUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.selectTimeoutUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.selectTimeoutUpDown.Name = "selectTimeoutUpDown";
            this.selectTimeoutUpDown.Size = new System.Drawing.Size(60, 20);
            this.selectTimeoutUpDown.TabIndex = 62;
            this.selectTimeoutUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 136);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(139, 13);
            this.label2.TabIndex = 61;
            this.label2.Text = "Select timeout (milliseconds)";
            // 
            // DnpSlaveTimeoutsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(249)))), ((int)(((byte)(248)))));
            this.Controls.Add(this.selectTimeoutUpDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.appLayerTimeoutUpDown);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.timerPollUpDown);
            this.Controls.Add(this.label10);
            this.Name = "DnpSlaveTimeoutsControl";
            this.Size = new System.Drawing.Size(385, 380);
            this.Tag = "Timeout";
            ((System.ComponentModel.ISupportInitialize)(this.timerPollUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.appLayerTimeoutUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectTimeoutUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.NumericUpDown timerPollUpDown;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown appLayerTimeoutUpDown;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown selectTimeoutUpDown;
        private System.Windows.Forms.Label label2;
    }
}
