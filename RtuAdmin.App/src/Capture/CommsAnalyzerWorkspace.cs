/*
 * Hosts the comms analyser view, which asks an RTU over the Kingfisher protocol to mirror traffic
 * on a chosen slot and port and shows the packets that come back. The monitor button drives
 * StartStopCapture, which runs StartCapture, or StopCapture followed by StopCaptureGui and
 * CloseComms. Replies arrive in DataReceiver and are passed to the UI thread through
 * ToolboxApplication.DoInvoke. Each data packet goes into the shared CaptureCache and, when the
 * rules allow it, into a capture file. A 45-second timer re-sends the start request while
 * capturing. CapturingRtu and Rules are static, so every instance shares them.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Ports;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Properties;
using Settings = RtuAdmin.App.Properties.Settings;
using RtuAdmin.App.Utilities;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Capture
{
    public class CommsAnalyzerWorkspace : UserControl
    {
        /// <summary>
        /// Set at start to the presenter's current RTU. StopCaptureGui then rebinds it to whatever
        /// RTU is current at stop time, which need not be the one that was captured.
        /// </summary>
        public static Rtu CapturingRtu;
        /// <summary>
        /// Each new workspace replaces and reloads this. The options dialog swaps it, and
        /// DataDisplayer and SetCaptureButton read it.
        /// </summary>
        public static CaptureFileRules Rules;
        private readonly IAccessControl _accessController;
        private readonly IOwningWindow _parentView;
        private readonly CaptureCache _cache;
        private readonly CaptureFile _fileCapturer;
        private readonly ILogger _logger;
        /// <summary>
        /// Null whenever no capture is running; CloseComms and TickleRtu test it before sending
        /// requests.
        /// </summary>
        private KfCommsAnalyser _analyser;
        private System.Threading.Timer _idleTimer;
        private KfInitialiser _kf;
        private RtuTreeNode _node;
        /// <summary>
        /// -1 means no port has been resolved; StartCapture refuses to start while this or _slot is
        /// negative.
        /// </summary>
        private int _portNumber = -1;
        private CaptureRangeMode _rangeMode;
        private int _slot = -1;
        private TimerCallback _timerCallback;

        /// <summary>
        ///     Create the Comms Analyzer workspace.
        /// </summary>
        /// <param name="parentView"></param>
        /// <param name="accessController"></param>
        /// <param name="cache"></param>
        public CommsAnalyzerWorkspace(IOwningWindow parentView, CaptureCache cache, IAccessControl accessController, ILogger logger)
        {
            // Must run first, because the lines below use captureTable and capturedButton.
            InitializeComponent();
            _parentView = parentView;
            _cache = cache;
            _accessController = accessController;
            _logger = logger.GetChild("CaptureWorkspace");
            captureTable.Cache = cache;
            // Rules are loaded before CaptureFile and SetCaptureButton, both of which read them.
            Rules = new CaptureFileRules(_logger);
            Rules.Load();
            _fileCapturer = new CaptureFile(Rules);
            SetCaptureButton();
            captureTable.ApplyViewSettings(true);
        }

        /// <summary>
        /// StartStopCapture sets this before StartCapture runs. DoStopMessages clears it again on
        /// any failed start.
        /// </summary>
        public bool IsCapturing { get; private set; }

        /// <summary>
        /// Closes the capture file first. If a port is open, it sends a stop request and waits one
        /// second before closing the port. It then disposes the idle timer so no more ticks fire,
        /// and drops the analyser. It can run when no capture was started, since each step checks
        /// for null.
        /// </summary>
        public void CloseComms()
        {
            _fileCapturer.CloseFile();
            if ((_kf != null) && (_kf.KFProt != null) && (_kf.KFProt.Comm != null))
            {
                if ((_analyser != null) && (_slot >= 0) && (_portNumber > 0))
                {
                    _analyser.Request(false, (byte) _slot, (byte) _portNumber);
                }
                // Blocks the calling thread for one second; on the stop path that is the UI
                // thread.
                Thread.Sleep(1000);
                _kf.KFProt.Comm.ClosePort();
            }
            if (_idleTimer != null)
            {
                _idleTimer.Dispose();
                _idleTimer = null;
            }
            _analyser = null;
        }

        public void CopyToClipboard()
        {
            captureTable.CopyToClipboard();
        }

        /// <summary>
        ///     Setup
        /// </summary>
        /// <param name="rtu"></param>
        /// <param name="processorId"></param>
        public void Setup(Rtu rtu, int processorId)
        {
            // One permission enables or disables all five controls together. StopCaptureGui calls
            // this again after a stop.
            bool allowed = _accessController.HasPermission(PermissionID.ToolboxCaptureAccess);
            monitorButton.Enabled = exportButton.Enabled = clearButton.Enabled = fileButton.Enabled = portCombo.Enabled = allowed;
            // The port list is left alone while capturing, so the running capture's selection is
            // not replaced.
            if (!IsCapturing)
            {
                portCombo.Setup(rtu, processorId, rtu.LegacyInterop);
            }
        }

        /// <summary>
        /// Does nothing if the state already matches. IsCapturing is set before StartCapture runs,
        /// and StartCapture may clear it again.
        /// </summary>
        public void StartStopCapture(bool start)
        {
            if (IsCapturing != start)
            {
                IsCapturing = start;
                if (start)
                {
                    StartCapture();
                }
                else
                {
                    StopCapture();
                }
            }
        }

        /// <summary>
        /// The analyser's response delegate. OK and NAK replies are routed by function code: data
        /// packets go to DataDisplayer, and replies to the analyser command itself go to
        /// CommsAnalyserNaked. ACK is ignored. Any other result is recorded in the cache.
        /// </summary>
        private void DataReceiver(KFResponseEventArgs args, KFRxEventArgs ex)
        {
            var parameters = new object[] {args, ex.FuncCode};
            switch (args.CommResult)
            {
                case RxResult.OK:
                case RxResult.NAK:
                    switch (ex.FuncCode)
                    {
                        case KFFuncCodes.COMMS_ANALYSER_DATA:
                            ToolboxApplication.DoInvoke(new ReceiverDelegate(DataDisplayer), parameters);
                            break;

                        case KFFuncCodes.COMMS_ANALYSER:
                            ToolboxApplication.DoInvoke(new MethodInvoker(CommsAnalyserNaked));
                            break;
                    }
                    break;

                case RxResult.ACK:
                    break;

                default:
                    _cache.ReceiveError(args, ex);
                    // A comms error closes the port and resets the GUI without calling CloseComms.
                    // The idle timer therefore keeps ticking, but TickleRtu sends nothing once
                    // IsCapturing has been cleared.
                    if (args.CommResult == RxResult.CommsError)
                    {
                        _kf.KFProt.Comm.ClosePort();
                        _kf.KFProt.isCapturing = false;
                        ToolboxApplication.DoInvoke(new MethodInvoker(StopCaptureGui));
                        ToolboxApplication.RootForm.RtuCommState = CommState.Error;
                    }
                    break;
            }
        }

        private void StartCapture()
        {
            // The button is disabled while setting up. Because the catch does not rethrow, the
            // button gets its earlier state back whether the start worked or failed.
            bool monitorButtonEnabled = monitorButton.Enabled;
            monitorButton.Enabled = false;

            try
            {
                portCombo.Enabled = false;
                monitorButton.Text = "Stop";
                ToolboxApplication.RootForm.RtuCommState = CommState.Connected;
                CapturingRtu = ToolboxApplication.RootForm.Presenter.CurrentRtu;
                _fileCapturer.RtuName = CapturingRtu.Name;
                _slot = portCombo.SelectedSlot;

                PortData pd = portCombo.GetSelectedPortData();
                var portCalculator = new PortNumberingCalculator(pd);
                // The calculator turns the selected port data into the analyser's port number; a
                // negative result blocks the start below.
                _portNumber = portCalculator.GetPortNumberForCommsAnalyzer();

                // Each failed check goes through DoStopMessages, which resets the button, the port
                // list and IsCapturing.
                if (CapturingRtu != null && _slot >= 0 && _portNumber >= 0)
                {
                    CapturingRtu.IsCapturing = true;
                    IsCapturing = true;
                    _kf = CapturingRtu.GetKFInitialiser(true);

                    if (_kf.KFInitialized)
                    {
                        _analyser = new KfCommsAnalyser(_kf.KFProt);
                        _analyser.SetResponseDelegate(DataReceiver);
                        _timerCallback = TickleRtuCallback;
                        // First tick after 45 s, then every 45 s. Each tick re-sends the start
                        // request on the UI thread.
                        _idleTimer = new System.Threading.Timer(_timerCallback, null, 45000, 45000);
                        _node = ToolboxApplication.RootForm.Presenter.ProjectTreeView.GetRtuNode(CapturingRtu);
                        if (_node != null)
                        {
                            _node.StartAnimateThread();
                            _node.UpdateToolTip();
                        }
                        _cache.AddInfoText("Start capturing\n" + portCombo.SelectedItem);
                        // Sent last, so the response delegate is registered before any reply can
                        // arrive.
                        _analyser.Request(true, (byte) _slot, (byte) _portNumber);
                    }
                    else
                    {
                        _cache.AddInfoText(_kf.Comm.CannotConnectMessage);
                        DoStopMessages();
                    }
                }
                else
                {
                    DoStopMessages();
                }
            }
            catch (Exception ex)
            {
                DoStopMessages();
                _logger.ErrorException("Excpetion while starting comms analyzer.", ex);
                MessageBox.Show(ex.Message);
            }

            monitorButton.Enabled = monitorButtonEnabled;
        }

        private void StopCapture()
        {
            ToolboxApplication.DoInvoke(new MethodInvoker(InvokedStopCapture));
        }

        /// <summary>
        /// The GUI is reset before the comms are closed. Any exception is logged at debug level,
        /// and the button is re-enabled either way.
        /// </summary>
        private void InvokedStopCapture()
        {
            monitorButton.Enabled = false;

            try
            {
                StopCaptureGui();
                CloseComms();
            }
            catch (Exception ex)
            {
                _logger.Debug(ex.Message);
                _logger.Debug(ex.StackTrace);
                MessageBox.Show(ex.Message);
            }

            monitorButton.Enabled = true;
        }

        /// <summary>
        /// Clears the RTU's capture flag and stops the tree node animation. It then rebinds
        /// CapturingRtu and reruns Setup. Setup refreshes the port list only if IsCapturing is
        /// already false. That is true on the button path, but not when reached from DataReceiver
        /// or CommsAnalyserNaked, because DoStopMessages clears it only afterwards.
        /// </summary>
        private void StopCaptureGui()
        {
            if (CapturingRtu != null)
            {
                CapturingRtu.IsCapturing = false;
            }
            if (_node != null)
            {
                _node.StopAnimateThread();
                _node.UpdateToolTip();
            }
            CapturingRtu = ToolboxApplication.RootForm.Presenter.CurrentRtu;
            if (CapturingRtu != null)
            {
                Setup(CapturingRtu, CapturingRtu.ProcessorId);
            }
            DoStopMessages();
            _cache.AddInfoText("Stop");
        }

        /// <summary>
        ///     Comms analyser naked ack received.
        /// </summary>
        private void CommsAnalyserNaked()
        {
            if (IsCapturing)
            {
                MessageBox.Show("You cannot monitor the same port the program\nis using to communicate with the RTU.");
            }
            _kf.KFProt.Comm.ClosePort();
            StopCaptureGui();
        }

        private void DataDisplayer(KFResponseEventArgs args, KFFuncCodes funcCode)
        {
            // An exact type match, so a subclass of KfCommsAnalyserDataArgs would be skipped.
            if (args.GetType() == typeof (KfCommsAnalyserDataArgs))
            {
                try
                {
                    var analyserArgs = (KfCommsAnalyserDataArgs) args;
                    var packet = new CapturePacket(analyserArgs.Data, analyserArgs.Mode, null);
                    _cache.AddObject(packet);

                    // Every packet goes into the cache, but only packets received while capturing
                    // with file capture enabled are written to disk.
                    if (IsCapturing && Rules.EnableCapture)
                    {
                        _fileCapturer.WritePacket(packet);
                    }
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Exception while displaying data.", ex);
                    MessageBox.Show(this, ex.Message, "Capture Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // One write failure turns off file capture in the shared static Rules, so file
                    // writing stops for every workspace until it is re-enabled.
                    Rules.EnableCapture = false;
                    SetCaptureButton();
                }
            }
        }

        /// <summary>
        /// Shared by a failed start and by a stop, to put the UI back into its idle state.
        /// </summary>
        private void DoStopMessages()
        {
            portCombo.Enabled = true;
            monitorButton.Text = "Start";
            ToolboxApplication.RootForm.RtuCommState = CommState.Disconnected;
            IsCapturing = false;
        }

        /// <summary>
        ///     Export to file.
        /// </summary>
        private void Export()
        {
            var optionsDlg = new CaptureRangeDialog();
            optionsDlg.Setup(captureTable);
            optionsDlg.Range = _rangeMode;
            optionsDlg.NumNewest = Settings.Default.CaptureNumNewest;

            DialogResult result = optionsDlg.ShowDialog();
            // The range and count are saved before the OK check, so cancelling the dialog still
            // keeps the user's choices.
            _rangeMode = optionsDlg.Range;
            Settings.Default.CaptureNumNewest = optionsDlg.NumNewest;

            if (result != DialogResult.OK)
            {
                return;
            }

            var saveDlg = new SaveFileDialog {Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*"};

            // Setup Save Dialog.
            string folder = Settings.Default.CaptureExportPath;
            // Falls back to the user's Personal folder when no export path is saved or the saved
            // folder no longer exists.
            if ((folder == null) || !System.IO.Directory.Exists(folder))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            saveDlg.InitialDirectory = folder;

            result = saveDlg.ShowDialog();
            if (result != DialogResult.OK)
            {
                return;
            }

            string fileName = saveDlg.FileName;
            // Remembers the chosen file's folder for the next export.
            Settings.Default.CaptureExportPath = FileUtil.GetParent(fileName);

            CaptureRangeMode mode = optionsDlg.Range;
            int numNewest = optionsDlg.NumNewest;
            var exporter = new CaptureExporter(_logger);

            try
            {
                // Exporter failures are logged and shown, not rethrown.
                exporter.Export(fileName, _cache, mode, numNewest, captureTable.GetSelectedIndexes());
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception exporting from comms analyzer.", ex);
                MessageBox.Show(ex.Message);
            }
        }

        private void SetCaptureButton()
        {
            // The folder shortcut is shown only while file capture is enabled.
            capturedButton.Visible = Rules.EnableCapture;
        }

        private void TickleRtu()
        {
            // While capturing, re-sends the same start request that StartCapture sent, using the
            // slot and port from that start.
            if (IsCapturing && _analyser != null)
            {
                _analyser.Request(true, (byte) _slot, (byte) _portNumber);
            }
        }

        /// <summary>
        /// Called on a timer thread, so the work is handed to the UI thread through DoInvoke.
        /// </summary>
        private void TickleRtuCallback(object nuthin)
        {
            ToolboxApplication.DoInvoke(new MethodInvoker(TickleRtu));
        }

        private void capturedButton_Click(object sender, EventArgs e)
        {
            string folder = Rules.BaseFilePath;
            // Opens the capture folder through the shell, and does nothing if the folder does not
            // exist.
            if (System.IO.Directory.Exists(folder))
            {
                System.Diagnostics.Process.Start(folder);
            }
        }

        private void clearButton_Click(object sender, EventArgs e)
        {
            // The cache is emptied before the table is reinitialised, so the table rebuilds from
            // an empty cache.
            _cache.Clear();
            captureTable.initialise();
        }

        private void exportButton_Click(object sender, EventArgs e)
        {
            Export();
        }

        private void fileButton_Click(object sender, EventArgs e)
        {
            var optionsDlg = new CaptureFileDialog(Rules, captureTable, _logger, _accessController);
            CaptureFileRules oldRules = Rules;
            // The static Rules point at the dialog's rules while it is open. Cancelling restores
            // the old rules and reapplies the table's view settings.
            Rules = optionsDlg.Rules;
            DialogResult result = optionsDlg.ShowDialog(this);
            if (result != DialogResult.OK)
            {
                Rules = oldRules;
                captureTable.ApplyViewSettings(true);
            }
            SetCaptureButton();
        }

        private void monitorButton_Click(object sender, EventArgs e)
        {
            // Each click flips the state, so the same button both starts and stops.
            StartStopCapture(!IsCapturing);
        }

        /// <summary>
        /// Matches DataDisplayer, so DoInvoke can pass it the two-element parameter array built in
        /// DataReceiver.
        /// </summary>
        private delegate void ReceiverDelegate(KFResponseEventArgs args, KFFuncCodes funcCode);

        #region windows

        private System.ComponentModel.IContainer components = null;

        private Panel topPanel;
        private Button capturedButton;
        private Button fileButton;
        private Button exportButton;
        private Button clearButton;
        private Button monitorButton;
        private Label portLabel;
        private PortCombo portCombo;
        private CaptureTable captureTable;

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.topPanel = new System.Windows.Forms.Panel();
            this.capturedButton = new System.Windows.Forms.Button();
            this.fileButton = new System.Windows.Forms.Button();
            this.exportButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.monitorButton = new System.Windows.Forms.Button();
            this.portLabel = new System.Windows.Forms.Label();
            this.captureTable = new RtuAdmin.App.Capture.CaptureTable();
            this.portCombo = new PortCombo();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // topPanel
            //
            this.topPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.topPanel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.topPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.topPanel.Controls.Add(this.capturedButton);
            this.topPanel.Controls.Add(this.fileButton);
            this.topPanel.Controls.Add(this.exportButton);
            this.topPanel.Controls.Add(this.clearButton);
            this.topPanel.Controls.Add(this.monitorButton);
            this.topPanel.Controls.Add(this.portLabel);
            this.topPanel.Controls.Add(this.portCombo);
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(660, 44);
            this.topPanel.TabIndex = 0;
            //
            // capturedButton
            //
            this.capturedButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.capturedButton.FlatAppearance.BorderSize = 0;
            this.capturedButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.capturedButton.Image = RtuAdmin.App.Properties.Resources.writing;
            this.capturedButton.Location = new System.Drawing.Point(620, 12);
            this.capturedButton.Name = "capturedButton";
            this.capturedButton.Size = new System.Drawing.Size(23, 23);
            this.capturedButton.TabIndex = 10;
            this.capturedButton.UseVisualStyleBackColor = true;
            this.capturedButton.Click += new System.EventHandler(this.capturedButton_Click);
            //
            // fileButton
            //
            this.fileButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.fileButton.ForeColor = System.Drawing.Color.Black;
            this.fileButton.Location = new System.Drawing.Point(585, 12);
            this.fileButton.Name = "fileButton";
            this.fileButton.Size = new System.Drawing.Size(75, 23);
            this.fileButton.TabIndex = 9;
            this.fileButton.Text = "Options...";
            this.fileButton.UseVisualStyleBackColor = true;
            this.fileButton.Click += new System.EventHandler(this.fileButton_Click);
            //
            // exportButton
            //
            this.exportButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.exportButton.ForeColor = System.Drawing.Color.Black;
            this.exportButton.Location = new System.Drawing.Point(424, 12);
            this.exportButton.Name = "exportButton";
            this.exportButton.Size = new System.Drawing.Size(75, 23);
            this.exportButton.TabIndex = 7;
            this.exportButton.Text = "Export";
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            //
            // clearButton
            //
            this.clearButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.clearButton.ForeColor = System.Drawing.Color.Black;
            this.clearButton.Location = new System.Drawing.Point(504, 12);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(75, 23);
            this.clearButton.TabIndex = 8;
            this.clearButton.Text = "Clear";
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            //
            // monitorButton
            //
            this.monitorButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.monitorButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte) (0)));
            this.monitorButton.ForeColor = System.Drawing.Color.Black;
            this.monitorButton.Location = new System.Drawing.Point(343, 12);
            this.monitorButton.Name = "monitorButton";
            this.monitorButton.Size = new System.Drawing.Size(75, 23);
            this.monitorButton.TabIndex = 2;
            this.monitorButton.Text = "Start";
            this.monitorButton.UseVisualStyleBackColor = true;
            this.monitorButton.Click += new System.EventHandler(this.monitorButton_Click);
            //
            // portLabel
            //
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(16, 17);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(29, 13);
            this.portLabel.TabIndex = 1;
            this.portLabel.Text = "Port:";
            //
            // captureTable
            //
            this.captureTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.captureTable.Cache = null;
            this.captureTable.Location = new System.Drawing.Point(0, 47);
            this.captureTable.Name = "captureTable";
            this.captureTable.NumPackets = 0;
            this.captureTable.Size = new System.Drawing.Size(660, 353);
            this.captureTable.TabIndex = 1;
            //
            // portCombo
            //
            this.portCombo.FormattingEnabled = true;
            this.portCombo.Location = new System.Drawing.Point(51, 14);
            this.portCombo.Name = "portCombo";
            this.portCombo.Size = new System.Drawing.Size(280, 21);
            this.portCombo.TabIndex = 0;
            //
            // CommsAnalyzerWorkspace
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.captureTable);
            this.Controls.Add(this.topPanel);
            this.Name = "CommsAnalyzerWorkspace";
            this.Size = new System.Drawing.Size(660, 400);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
