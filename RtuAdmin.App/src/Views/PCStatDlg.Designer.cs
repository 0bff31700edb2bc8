using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuAdmin.App.Views
{
    public class PCStatDlg : Form
    {
        private readonly System.ComponentModel.IContainer components;

        private Button cancelButton;

        private DataGridViewTextBoxColumn Packets;

        private DataGridViewTextBoxColumn PacketsFailure;

        private DataGridViewTextBoxColumn PacketsSuccess;

        private DataGridView RTUStatisView;

        private Button btnRefreshRTUStatistics;

        private GroupBox groupBox4;

        private Button okButton;

        private Button resetButton;

        private TabControl tabControl1;

        private TabPage tabStat;

        public PCStatDlg()
        {
            InitializeComponent();
            InitStatisDataGridView();
            FillInStat();
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        }

        private void AddRTUStatisViewRow(string packets, int packSuccess, int packFailure)
        {
            var textCell = new DataGridViewTextBoxCell();
            textCell.Value = packets;
            var successCell = new DataGridViewTextBoxCell();
            successCell.Value = packSuccess;
            var failureCell = new DataGridViewTextBoxCell();
            failureCell.Value = packFailure;
            var row = new DataGridViewRow();
            row.Cells.Add(textCell);
            row.Cells.Add(successCell);
            row.Cells.Add(failureCell);
            RTUStatisView.Rows.Add(row);
            textCell.ReadOnly = true;
            successCell.ReadOnly = true;
            failureCell.ReadOnly = true;
            row.Selected = false;
        }

        private void FillInStat()
        {
            RTUStatisView.Rows.Clear();
            AddRTUStatisViewRow("Messages sent", PCStatistics.TxRxStat[0], PCStatistics.TxRxStat[1]);
            AddRTUStatisViewRow("Messages received", PCStatistics.TxRxStat[2], PCStatistics.TxRxStat[3]);
        }

        private void InitStatisDataGridView()
        {
            RTUStatisView.Columns["Packets"].Width = 150;
            RTUStatisView.Columns["Packets"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            RTUStatisView.Columns["Packets"].Resizable = DataGridViewTriState.False;
            RTUStatisView.Columns["PacketsSuccess"].FillWeight = 50f;
            RTUStatisView.Columns["PacketsSuccess"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            RTUStatisView.Columns["PacketsSuccess"].Resizable = DataGridViewTriState.False;
            RTUStatisView.Columns["PacketsFailure"].FillWeight = 50f;
            RTUStatisView.Columns["PacketsFailure"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            RTUStatisView.Columns["PacketsFailure"].Resizable = DataGridViewTriState.False;
            RTUStatisView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        private void OpenHelp()
        {
            ToolboxApplication.RootForm.OpenHelp();
        }

        private void PCStatDlg_HelpButtonClicked(object sender,
                CancelEventArgs e)
        {
            OpenHelp();
        }

        private void PCStatDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

        private void btnRefreshRTUStatistics_Click(object sender,
            EventArgs e)
        {
            FillInStat();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void resetButton_Click(object sender, EventArgs e)
        {
            PCStatistics.Reset();
            FillInStat();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        protected void InitializeComponent()
        {
            var componentResourceManager = new ComponentResourceManager(typeof(PCStatDlg));
            cancelButton = new Button();
            okButton = new Button();
            tabControl1 = new TabControl();
            tabStat = new TabPage();
            resetButton = new Button();
            btnRefreshRTUStatistics = new Button();
            groupBox4 = new GroupBox();
            RTUStatisView = new DataGridView();
            Packets = new DataGridViewTextBoxColumn();
            PacketsSuccess = new DataGridViewTextBoxColumn();
            PacketsFailure = new DataGridViewTextBoxColumn();
            tabControl1.SuspendLayout();
            tabStat.SuspendLayout();
            groupBox4.SuspendLayout();
            ((ISupportInitialize)RTUStatisView).BeginInit();
            SuspendLayout();
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(328, 425);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 1;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            okButton.Location = new Point(247, 425);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 0;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            tabControl1.Controls.Add(tabStat);
            tabControl1.Location = new Point(10, 11);
            tabControl1.Margin = new Padding(10, 3, 10, 3);
            tabControl1.Name = "tabControl1";
            tabControl1.Padding = new Point(10, 3);
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(394, 408);
            tabControl1.TabIndex = 2;
            tabStat.Controls.Add(resetButton);
            tabStat.Controls.Add(btnRefreshRTUStatistics);
            tabStat.Controls.Add(groupBox4);
            tabStat.Location = new Point(4, 22);
            tabStat.Name = "tabStat";
            tabStat.Padding = new Padding(3);
            tabStat.Size = new Size(386, 382);
            tabStat.TabIndex = 6;
            tabStat.Text = "Statistics";
            tabStat.UseVisualStyleBackColor = true;
            btnRefreshRTUStatistics.Location = new Point(265, 165);
            btnRefreshRTUStatistics.Name = "btnRefreshRTUStatistics";
            btnRefreshRTUStatistics.Size = new Size(110, 23);
            btnRefreshRTUStatistics.TabIndex = 0;
            btnRefreshRTUStatistics.Text = "Refresh";
            btnRefreshRTUStatistics.UseVisualStyleBackColor = true;
            btnRefreshRTUStatistics.Click += btnRefreshRTUStatistics_Click;
            groupBox4.Controls.Add(RTUStatisView);
            groupBox4.Location = new Point(10, 10);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new Size(365, 145);
            groupBox4.TabIndex = 38;
            groupBox4.TabStop = false;
            groupBox4.Text = "Parameters ";
            RTUStatisView.AllowUserToAddRows = false;
            RTUStatisView.AllowUserToDeleteRows = false;
            RTUStatisView.AllowUserToResizeColumns = false;
            RTUStatisView.AllowUserToResizeRows = false;
            RTUStatisView.BackgroundColor = SystemColors.Window;
            RTUStatisView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            RTUStatisView.Columns.AddRange(new DataGridViewColumn[] { Packets, PacketsSuccess, PacketsFailure });
            RTUStatisView.GridColor = SystemColors.ControlLightLight;
            RTUStatisView.Location = new Point(10, 20);
            RTUStatisView.MultiSelect = false;
            RTUStatisView.Name = "RTUStatisView";
            RTUStatisView.RowHeadersVisible = false;
            RTUStatisView.RowTemplate.Height = 44;
            RTUStatisView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RTUStatisView.Size = new Size(345, 111);
            RTUStatisView.TabIndex = 0;
            Packets.HeaderText = "";
            Packets.Name = "Packets";
            Packets.ReadOnly = true;
            PacketsSuccess.HeaderText = "Success";
            PacketsSuccess.Name = "PacketsSuccess";
            PacketsSuccess.ReadOnly = true;
            PacketsFailure.HeaderText = "Failure";
            PacketsFailure.Name = "PacketsFailure";
            PacketsFailure.ReadOnly = true;
            resetButton.Location = new Point(130, 165);
            resetButton.Name = "resetButton";
            resetButton.Size = new Size(110, 23);
            resetButton.TabIndex = 39;
            resetButton.Text = "Reset";
            resetButton.UseVisualStyleBackColor = true;
            resetButton.Click += resetButton_Click;
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(414, 458);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(tabControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            HelpButton = false;
            Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PCStatDlg";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Statistics";
            HelpButtonClicked += PCStatDlg_HelpButtonClicked;
            HelpRequested += PCStatDlg_HelpRequested;
            tabControl1.ResumeLayout(false);
            tabStat.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            ((ISupportInitialize)RTUStatisView).EndInit();
            ResumeLayout(false);
        }
    }
}
