/*
 * WinForms dialog that tells the user the report was saved and offers OK and View Report. In
 * OnLoaded the buttons are bound to the presenter's commands. ShowView starts a thread that hands
 * ShowDialog to the owner's dispatcher. The dispatcher used by the bindings is a NullDispatcher
 * until Load. It then becomes one that invokes on the form's thread, and returns to a
 * NullDispatcher once closing is allowed. SetListeners must be called before the form loads or
 * closes, since the Load, Closing and Closed handlers all call the listener.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NDependencyInjection;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Uploading.ServiceReport.Presenters;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading.ServiceReport.Views
{
    public class UploadServiceReportCompletedView : Form, IUploadCompletedView
    {
        private readonly IUploadServiceReportCompletedPresenter _presenter;
        private IViewListener _listener;
        private readonly IContainer components;
        private FlowLayoutPanel buttonFlowLayoutPanel;
        private Label messageLabel;
        private Button okButton;
        private PictureBox pictureBox;
        private Button viewReportButton;


        public UploadServiceReportCompletedView()
            : this(null)
        {
        }


        /// <summary>
        /// Marks the constructor the dependency container uses.
        /// </summary>
        [InjectionConstructor]
        public UploadServiceReportCompletedView(IUploadServiceReportCompletedPresenter presenter)
        {
            _presenter = presenter;

            InitializeComponent();

            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            // Nothing is dispatched until Load, where the command bindings are created with a live
            // dispatcher.
            Dispatcher = new NullDispatcher();

            Load += OnLoaded;
            Closing += OnViewClosing;
            Closed += OnViewClosed;
        }


        private void OnViewClosed(object sender, EventArgs e)
        {
            _listener.OnClosed();
        }


        private IDispatcher Dispatcher { get; set; }


        public string Message
        {
            get { return messageLabel.Text; }
            set { messageLabel.Text = value; }
        }


        public void ShowView(IOwningWindow parent)
        {
            // ShowView returns at once; the worker thread only passes ShowDialog to the owner's
            // dispatcher, which shows the dialog.
            var workerThread = new Thread(ShowAsDialog) { Priority = ThreadPriority.AboveNormal };
            workerThread.Start(parent);
        }


        public void SetListeners(IViewListener listener) => _listener = listener;


        private void OnLoaded(object sender, EventArgs e)
        {
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

            // Command callbacks run on the form's thread through Invoke and are dropped once the
            // form is disposed, since Invoke on a disposed control throws.
            Dispatcher = new DelegatingDispatcher(x => { if (!IsDisposed) { Invoke(x); } });

            new ButtonCommandBinding(okButton, _presenter.CloseCommand, Dispatcher);
            new ButtonCommandBinding(viewReportButton, _presenter.ViewReportCommand, Dispatcher);

            pictureBox.Image = SystemIcons.Information.ToBitmap();

            _listener.OnLoaded();
        }


        private void OnViewClosing(object sender, CancelEventArgs e)
        {
            // The listener can veto closing. Once closing is allowed, the dispatcher is reset so
            // that late command callbacks go nowhere.
            if (_listener.OnClosing() == CanClose.No)
            {
                e.Cancel = true;
            }
            else
            {
                Dispatcher = new NullDispatcher();
            }
        }


        private void ShowAsDialog(object state)
        {
            var owner = (IOwningWindow) state;
            owner.Dispatcher.Invoke(() => ShowDialog(owner));
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Layout: the message fills the space, the icon docks left and the buttons sit at the
        /// bottom. The button panel flows right to left, so View Report, added first, is rightmost.
        /// Enter triggers OK, and the form stays on top.
        /// </summary>
        private void InitializeComponent()
        {
            messageLabel = new Label();
            viewReportButton = new Button();
            okButton = new Button();
            pictureBox = new PictureBox();
            buttonFlowLayoutPanel = new FlowLayoutPanel();
            ((ISupportInitialize) pictureBox).BeginInit();
            buttonFlowLayoutPanel.SuspendLayout();
            SuspendLayout();

            messageLabel.Dock = DockStyle.Fill;
            messageLabel.Location = new Point(85, 10);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new Size(556, 81);
            messageLabel.TabIndex = 0;
            messageLabel.Text = "The service report has been uploaded and saved.";

            viewReportButton.Location = new Point(553, 3);
            viewReportButton.Name = "viewReportButton";
            viewReportButton.Size = new Size(75, 23);
            viewReportButton.TabIndex = 1;
            viewReportButton.Text = "View Report";
            viewReportButton.UseVisualStyleBackColor = true;

            okButton.Location = new Point(472, 3);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 0;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;

            pictureBox.Dock = DockStyle.Left;
            pictureBox.Location = new Point(10, 10);
            pictureBox.Name = "pictureBox";
            pictureBox.Size = new Size(75, 81);
            pictureBox.TabIndex = 2;
            pictureBox.TabStop = false;

            buttonFlowLayoutPanel.Controls.Add(viewReportButton);
            buttonFlowLayoutPanel.Controls.Add(okButton);
            buttonFlowLayoutPanel.Dock = DockStyle.Bottom;
            buttonFlowLayoutPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonFlowLayoutPanel.Location = new Point(10, 91);
            buttonFlowLayoutPanel.Name = "buttonFlowLayoutPanel";
            buttonFlowLayoutPanel.Size = new Size(631, 34);
            buttonFlowLayoutPanel.TabIndex = 3;

            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new Size(651, 135);
            Controls.Add(messageLabel);
            Controls.Add(pictureBox);
            Controls.Add(buttonFlowLayoutPanel);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UploadCompletedView";
            Padding = new Padding(10);
            SizeGripStyle = SizeGripStyle.Hide;
            Text = "Service Report Upload";
            TopMost = true;
            ((ISupportInitialize) pictureBox).EndInit();
            buttonFlowLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }


        /// <summary>
        /// Explicit interface member forwarding to Form.Close, which raises Closing and Closed, so
        /// the listener can still cancel.
        /// </summary>
        void IUploadCompletedView.Close() => Close();
    }
}
