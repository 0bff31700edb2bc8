using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Views
{
    /// <summary>
    /// A small window showing an operation's status and progress, and its errors when it fails.
    /// The OK button appears once the user is to close it.
    /// </summary>
    public class TransactionProgressView : Form, IProgressView
    {
        private readonly Label _statusLabel = new Label {AutoSize = false, Width = 360, Height = 56};
        private readonly ProgressBar _progressBar = new ProgressBar {Width = 360, Minimum = 0, Maximum = 100};
        private readonly TextBox _errorsTextBox = new TextBox
        {
            Width = 360, Height = 80, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
            ForeColor = Color.Firebrick, Visible = false
        };
        private readonly Button _okButton = new Button {Text = "OK", Visible = false, DialogResult = DialogResult.OK};
        private IViewListener _listener;

        public TransactionProgressView()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Dispatcher = new WinFormDispatcher(this);

            var panel = new FlowLayoutPanel {AutoSize = true, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8)};
            panel.Controls.AddRange(new Control[] {_statusLabel, _progressBar, _errorsTextBox, _okButton});
            Controls.Add(panel);
            AcceptButton = _okButton;
            _okButton.Click += (sender, e) => Close();
        }

        public IDispatcher Dispatcher { get; private set; }

        public void IndicateError(string errors)
        {
            _errorsTextBox.Text = errors;
            _errorsTextBox.Visible = true;
        }

        public void SetCaption(string text)
        {
            Text = text;
        }

        public void SetListeners(IViewListener listener)
        {
            _listener = listener;
        }

        public void SetProgress(double percentage)
        {
            _progressBar.Style = ProgressBarStyle.Continuous;
            _progressBar.Value = (int) Math.Max(_progressBar.Minimum, Math.Min(_progressBar.Maximum, percentage));
        }

        public void SetProgressBarToMarqueeStyle()
        {
            _progressBar.Style = ProgressBarStyle.Marquee;
        }

        public void SetStatusText(string text)
        {
            _statusLabel.Text = text;
        }

        public void ShowOkButton()
        {
            _okButton.Visible = true;
        }

        public void ShowView(IOwningWindow parent, ILogger logger)
        {
            logger.Debug("Showing progress of '{0}'.", Text);
            Show(parent);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_listener != null)
            {
                _listener.OnLoaded();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (_listener != null && e.CloseReason == CloseReason.UserClosing && _listener.OnClosing() == CanClose.No)
            {
                e.Cancel = true;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (_listener != null)
            {
                _listener.OnClosed();
            }
        }
    }
}
