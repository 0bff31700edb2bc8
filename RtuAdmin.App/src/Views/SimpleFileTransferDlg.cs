using System;
using System.Drawing;
using System.Windows.Forms;
using CG.Animation;
using Zalnemex.Utilities;

namespace RtuAdmin.App
{
    /// <summary>
    /// A small modeless window shown while a file is transferred: a status line and a progress
    /// bar (running while the size is unknown). Closing it cancels the transfer.
    /// </summary>
    public class SimpleFileTransferDlg : Form, IDisplayer, ICancelable
    {
        private readonly Label _statusLabel;
        private readonly ProgressBar _progressBar;
        private volatile bool _canceled;

        public SimpleFileTransferDlg(IWin32Window owner, CGAVIFileType animation)
        {
            Animation = animation;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 70);
            _statusLabel = new Label {Location = new Point(10, 10), Size = new Size(340, 18)};
            _progressBar = new ProgressBar {Location = new Point(10, 34), Size = new Size(340, 20), Style = ProgressBarStyle.Marquee};
            Controls.Add(_statusLabel);
            Controls.Add(_progressBar);
            FormClosing += (s, e) => _canceled = true;
        }

        public CGAVIFileType Animation { get; private set; }

        /// <summary>
        /// Shows the step under way; safe to call from any thread.
        /// </summary>
        public void SetStatus(string text)
        {
            RunOnUiThread(() => _statusLabel.Text = text);
        }

        /// <summary>
        /// Shows how far the transfer has got, in percent.
        /// </summary>
        public void SetProgress(int percent)
        {
            RunOnUiThread(() =>
            {
                _progressBar.Style = ProgressBarStyle.Continuous;
                _progressBar.Value = Math.Max(0, Math.Min(100, percent));
            });
        }

        public void ShowProgress(string message, int percent)
        {
            SetStatus(message);
            SetProgress(percent);
        }

        public void ShowFinished(string message)
        {
            ShowProgress(message, 100);
        }

        public void ShowError(string message)
        {
            SetStatus(message);
        }

        public bool Canceled()
        {
            return _canceled;
        }

        private void RunOnUiThread(Action action)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
