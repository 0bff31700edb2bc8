/*
 * A modal form lets the user choose which captured packets to export: all of them, the selected
 * rows, or a set number of the newest ones. Setup takes a table and its cache, then starts a
 * thread that every 500 ms, while the form is visible, moves to the UI thread to write the current
 * total and selected counts into the option labels. Closing the form clears a shared flag that
 * ends that loop. Range and NumNewest expose the user's choice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace RtuAdmin.App.Capture
{
    public class CaptureRangeDialog : Form
    {
        private CaptureCache _cache;
        private CaptureTable _table;
        private readonly IContainer components;
        private RadioButton allRadio;
        private Button cancelButton;
        private Label label1;
        private RadioButton newestRadio;
        private NumericUpDown numNewestNumeric;
        private Button okButton;
        private GroupBox rangeGroup;
        private RadioButton selectedRadio;

        /// <summary>
        /// Volatile because the UI thread writes it in FormClosing while the polling thread reads
        /// it, so the loop sees the change without other synchronisation.
        /// </summary>
        private volatile bool _keepUpdating = true;

        public CaptureRangeDialog()
        {
            InitializeComponent();
            // Reuses the icon of the running executable.
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        }

        /// <summary>
        /// Needs Setup to have been called with a non-null table first, since _cache stays null
        /// otherwise.
        /// </summary>
        public ulong AllCount => _cache.ObjectCount;

        public int NumNewest
        {
            // The control's Maximum of 99999999 fits in an int, so this cast cannot overflow.
            get { { return (int) numNewestNumeric.Value; } }
            // NumericUpDown throws if the value is outside 0 to 99999999.
            set { numNewestNumeric.Value = value; }
        }

        public CaptureRangeMode Range
        {
            get
            {
                { if (allRadio.Checked) return CaptureRangeMode.ALL; }
                { if (selectedRadio.Checked) return CaptureRangeMode.SELECTED; }
                { if (newestRadio.Checked) return CaptureRangeMode.NEWEST; }
                // Falls back to ALL when no option is checked.
                return CaptureRangeMode.ALL;
            }
            set
            {
                // Any other value leaves the checked option unchanged.
                switch (value)
                {
                    case CaptureRangeMode.ALL:
                        allRadio.Checked = true;
                        break;

                    case CaptureRangeMode.SELECTED:
                        selectedRadio.Checked = true;
                        break;

                    case CaptureRangeMode.NEWEST:
                        newestRadio.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the table's selection on each call, so each refresh shows the selection as it is
        /// at that moment.
        /// </summary>
        public ulong SelectedCount
        {
            get
            {
                int[] indexes = _table.GetSelectedIndexes();
                return (ulong) indexes.Length;
            }
        }

        public void Setup(CaptureTable table)
        {
            if (table != null)
            {
                _table = table;
                _cache = _table.Cache;

                // Without a table no polling starts, so the option labels keep their designer
                // text.
                var t = new Thread(UpdateCountThread) {Name = "CaptureRangeDialog.UpdateCountThread"};
                // A new Thread is a foreground thread by default, so it keeps the process alive
                // until the flag clears or Invoke fails.
                t.Start();
            }
        }

        private void CaptureRangeDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Ends the refresh loop; the thread exits after its current sleep of up to 500 ms.
            _keepUpdating = false;
        }

        private void InvokedUpdateCounts()
        {
            // For example, with 1500 objects in the cache, the label reads "All (1500 packets)".
            allRadio.Text = "All (" + AllCount + " packets)";
            selectedRadio.Text = "Selected (" + SelectedCount + " packets)";
        }

        private void UpdateCountThread()
        {
            while (_keepUpdating)
            {
                // Counts refresh only while the form is shown.
                if (Visible)
                {
                    // Invoke runs the label update on the UI thread, since controls may only be
                    // changed there. It blocks this thread until the update finishes.
                    try
                    {
                        Invoke(new MethodInvoker(InvokedUpdateCounts));
                    }
                    catch (InvalidOperationException)
                    {
                        // The form was closed and its handle destroyed; stop refreshing.
                        break;
                    }
                }
                // The sleep also runs while the form is hidden, so the loop keeps polling Visible
                // every 500 ms until the form appears or closes.
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// OK closes the dialog through the button's DialogResult, so this handler needs no body.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// No option starts checked, so Range reports ALL until the user picks one. The count box
        /// starts at 100000 and steps by 100. With the control box hidden, only OK, Cancel, Enter
        /// or Esc close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            rangeGroup = new GroupBox();
            label1 = new Label();
            numNewestNumeric = new NumericUpDown();
            newestRadio = new RadioButton();
            selectedRadio = new RadioButton();
            allRadio = new RadioButton();
            okButton = new Button();
            cancelButton = new Button();
            rangeGroup.SuspendLayout();
            ((ISupportInitialize) numNewestNumeric).BeginInit();
            SuspendLayout();

            rangeGroup.Controls.Add(label1);
            rangeGroup.Controls.Add(numNewestNumeric);
            rangeGroup.Controls.Add(newestRadio);
            rangeGroup.Controls.Add(selectedRadio);
            rangeGroup.Controls.Add(allRadio);
            rangeGroup.Location = new Point(13, 13);
            rangeGroup.Name = "rangeGroup";
            rangeGroup.Size = new Size(230, 100);
            rangeGroup.TabIndex = 0;
            rangeGroup.TabStop = false;
            rangeGroup.Text = "Packets To Export";

            label1.AutoSize = true;
            label1.Location = new Point(143, 67);
            label1.Name = "label1";
            label1.Size = new Size(45, 13);
            label1.TabIndex = 4;
            label1.Text = "packets";

            numNewestNumeric.Increment = new decimal(new[] {100, 0, 0, 0});
            numNewestNumeric.Location = new Point(73, 65);
            numNewestNumeric.Maximum = new decimal(new[] {99999999, 0, 0, 0});
            numNewestNumeric.Name = "numNewestNumeric";
            numNewestNumeric.Size = new Size(64, 20);
            numNewestNumeric.TabIndex = 3;
            numNewestNumeric.Value = new decimal(new[] {100000, 0, 0, 0});

            newestRadio.AutoSize = true;
            newestRadio.Location = new Point(6, 65);
            newestRadio.Name = "newestRadio";
            newestRadio.Size = new Size(61, 17);
            newestRadio.TabIndex = 2;
            newestRadio.TabStop = true;
            newestRadio.Text = "Newest";
            newestRadio.UseVisualStyleBackColor = true;

            selectedRadio.AutoSize = true;
            selectedRadio.Location = new Point(6, 42);
            selectedRadio.Name = "selectedRadio";
            selectedRadio.Size = new Size(67, 17);
            selectedRadio.TabIndex = 1;
            selectedRadio.TabStop = true;
            selectedRadio.Text = "Selected";
            selectedRadio.UseVisualStyleBackColor = true;

            allRadio.AutoSize = true;
            allRadio.Location = new Point(6, 19);
            allRadio.Name = "allRadio";
            allRadio.Size = new Size(36, 17);
            allRadio.TabIndex = 0;
            allRadio.TabStop = true;
            allRadio.Text = "All";
            allRadio.UseVisualStyleBackColor = true;

            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(87, 128);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;

            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(168, 128);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;

            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(262, 170);
            ControlBox = false;
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(rangeGroup);
            Name = "CaptureRangeDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Export Preferences";
            FormClosing += CaptureRangeDialog_FormClosing;
            rangeGroup.ResumeLayout(false);
            rangeGroup.PerformLayout();
            ((ISupportInitialize) numNewestNumeric).EndInit();
            ResumeLayout(false);
        }
    }
}
