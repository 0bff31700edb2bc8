namespace RtuAdmin.App.Isagraf.Views
{
    using System;
    using RtuAdmin.App.Framework;
    using RtuAdmin.App.Framework.Security.RBAC;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Isagraf.Views.Dictionary.ProtocolsTable;

    partial class DictionaryWorkspace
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            blackPanel = new System.Windows.Forms.Panel();
            panel1 = new System.Windows.Forms.Panel();
            btnProtocols = new System.Windows.Forms.Button();
            filterBox = new System.Windows.Forms.TextBox();
            btnFilter = new System.Windows.Forms.Button();
            btnClear = new System.Windows.Forms.Button();
            btnNew = new System.Windows.Forms.Button();
            dictionaryTable = new DictionaryOutlookTable();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // blackPanel
            // 
            blackPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            |System.Windows.Forms.AnchorStyles.Right)));
            blackPanel.BackColor = System.Drawing.Color.Transparent;
            blackPanel.Location = new System.Drawing.Point(0, 0);
            blackPanel.Name = "blackPanel";
            blackPanel.Size = new System.Drawing.Size(660, 44);
            blackPanel.TabIndex = 4;
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(btnProtocols);
            panel1.Controls.Add(filterBox);
            panel1.Controls.Add(btnFilter);
            panel1.Controls.Add(btnClear);
            panel1.Controls.Add(btnNew);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.ForeColor = System.Drawing.Color.Black;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(660, 44);
            panel1.TabIndex = 0;
            // 
            // btnProtocols
            // 
            btnProtocols.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnProtocols.Location = new System.Drawing.Point(360, 13);
            btnProtocols.Name = "btnProtocols";
            btnProtocols.Size = new System.Drawing.Size(70, 23);
            btnProtocols.TabIndex = 4;
            btnProtocols.Text = "Protocols";
            btnProtocols.UseVisualStyleBackColor = true;
            btnProtocols.Visible = false;
            btnProtocols.Click += new System.EventHandler(BtnProtocolsClick);
            // 
            // filterBox
            // 
            filterBox.Location = new System.Drawing.Point(10, 14);
            filterBox.Name = "filterBox";
            filterBox.Size = new System.Drawing.Size(120, 20);
            filterBox.TabIndex = 0;
            filterBox.KeyDown += new System.Windows.Forms.KeyEventHandler(filterBox_KeyDownHandler);
            // 
            // btnFilter
            // 
            btnFilter.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnFilter.ForeColor = System.Drawing.Color.Black;
            btnFilter.Location = new System.Drawing.Point(135, 13);
            btnFilter.Name = "btnFilter";
            btnFilter.Size = new System.Drawing.Size(70, 23);
            btnFilter.TabIndex = 1;
            btnFilter.Text = "Filter";
            btnFilter.UseVisualStyleBackColor = true;
            btnFilter.Click += new System.EventHandler(this.BtnFilterClick);
            // 
            // btnClear
            // 
            btnClear.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnClear.ForeColor = System.Drawing.Color.Black;
            btnClear.Location = new System.Drawing.Point(210, 13);
            btnClear.Name = "btnClear";
            btnClear.Size = new System.Drawing.Size(70, 23);
            btnClear.TabIndex = 2;
            btnClear.Text = "Clear";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += new System.EventHandler(BtnClearClick);
            // 
            // btnNew
            // 
            btnNew.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnNew.Location = new System.Drawing.Point(285, 13);
            btnNew.Name = "btnNew";
            btnNew.Size = new System.Drawing.Size(70, 23);
            btnNew.TabIndex = 3;
            btnNew.Text = "New";
            btnNew.UseVisualStyleBackColor = true;
            btnNew.Click += new System.EventHandler(BtnNewClick);
            // 
            // dictionaryTable
            // 
            dictionaryTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            |System.Windows.Forms.AnchorStyles.Left) 
            |System.Windows.Forms.AnchorStyles.Right)));
            dictionaryTable.Location = new System.Drawing.Point(0, 47);
            dictionaryTable.Margin = new System.Windows.Forms.Padding(4);
            dictionaryTable.Name = "dictionaryTable";
            dictionaryTable.Size = new System.Drawing.Size(659, 305);
            dictionaryTable.TabIndex = 1;
            dictionaryTable.TabStop = false;
            // 
            // DictionaryWorkspace
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.Controls.Add(panel1);
            this.Controls.Add(dictionaryTable);
            this.Controls.Add(blackPanel);
            this.Name = "DictionaryWorkspace";
            this.Size = new System.Drawing.Size(660, 353);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel blackPanel;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnFilter;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.Button btnProtocols;
        private DictionaryOutlookTable dictionaryTable;
        private System.Windows.Forms.TextBox filterBox;
        private System.Windows.Forms.Panel panel1;
    }
}
