/*
 * Shows a modal status window for one RTU and drives the protocol requests behind its four tabs:
 * General, Date & Time, Modules and RTU Statistics. Requests go out through the protocol object
 * held by the KfInitialiser, and their replies arrive as events. Those replies are marshalled to
 * the UI thread, and each processing method often sends the next request: module info replies walk
 * through the slots one by one, and status replies on the Date & Time tab keep polling. While a
 * request is outstanding, _onlineState is true and tab changes are cancelled and remembered in
 * _toSelectTabPage; the next reply processed then selects that tab. CommsError sets DialogResult,
 * and after that every response handler ignores late replies.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views.Ports;

#endregion

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// A request is sent on load, on the first visit to a tab, or when a Refresh button is clicked,
    /// and every reply is applied on the UI thread.
    /// </summary>
    public class RtuStatusDialog : Form
    {
        #region Fields

        /// <summary>
        /// Static, so the first dialog builds this temporary project and every later instance in
        /// the process reuses it; it supplies component names and descriptions for the module grid
        /// and the details dialog.
        /// </summary>
        private static ToolboxProject _privateProject;
        private readonly KfInitialiser _kfInit;
        private readonly ILogger _logger;
        private readonly ToolboxProject _project;
        /// <summary>
        /// Polled through CancelPatches by the patches file request; RequestPatches resets it to
        /// false before each request.
        /// </summary>
        private bool _cancelPatchRequest;
        /// <summary>
        /// Time to send to the RTU, as UTC or PC local time; chosen when Set RTU Clock is clicked
        /// and sent later by the status polling on the Date &amp; Time tab.
        /// </summary>
        private DateTime _dtNewRTUTime;
        /// <summary>
        /// Set on the first visit to the Modules tab, so the slot scan starts automatically only
        /// once; later scans come from the Refresh button.
        /// </summary>
        private bool _modulesRequested;
        /// <summary>
        /// True while a request is outstanding. Tab changes are deferred while it is set, and it is
        /// cleared when the reply is processed or the slot scan stops.
        /// </summary>
        private bool _onlineState;
        /// <summary>
        /// Lines of the patches file, written by the file-transfer callback and read on the UI
        /// thread by InvokedPatchRefresh.
        /// </summary>
        private string[] _patchStrs;
        /// <summary>
        /// Starts as the caller's type, but ProcessModuleInfoResponse may switch it between
        /// MicroRTU and LiteRTU when a card only matches the other family.
        /// </summary>
        private RtuTypes _rtuType;
        private readonly IOwningWindow _parentView;
        /// <summary>
        /// Set by the Set RTU Clock button; the next status reply on the Date &amp; Time tab sends
        /// the clock and clears the flag.
        /// </summary>
        private bool _setRTUClock;
        /// <summary>
        /// Set on the first visit to the General tab, so that visit requests status only once; Load
        /// and Refresh request it as well.
        /// </summary>
        private bool _statusRequested;
        /// <summary>
        /// Slot being scanned. It starts at 0 for MicroRTU and at 1 for other types, and goes up by
        /// one after each module info reply.
        /// </summary>
        private int _tempSlotNo;
        /// <summary>
        /// Tab the user tried to open while a request was outstanding; the next reply selects it,
        /// and a running slot scan stops early.
        /// </summary>
        private TabPage _toSelectTabPage;
        /// <summary>
        /// Copied from the last status reply; when true, times are shown and set using the RTU's
        /// offset from UTC.
        /// </summary>
        private bool _timeZoneEnabled;
        /// <summary>
        /// RTU offset from UTC in minutes, used by BtnSetRTUClockClick to turn a custom RTU-local
        /// time into UTC.
        /// </summary>
        private short _timeZone;
        /// <summary>
        /// PC offset from UTC in minutes at set-up, e.g. 600 for UTC+10; used to format the PC time
        /// shown each second.
        /// </summary>
        private short _pcZoneMinutes;
        /// <summary>
        /// Last time reported by the RTU, used to seed the custom time picker.
        /// </summary>
        private DateTime _rtuTime;
        private readonly Func<Rtu> _getRtu;
        private DataGridViewTextBoxColumn ModDesc;
        private DataGridViewImageColumn ModImage;
        private DataGridViewTextBoxColumn ModName;
        private DataGridViewTextBoxColumn ModSlot;
        private DataGridViewTextBoxColumn ModSwVersion;
        private DataGridViewTextBoxColumn ModType;
        private DataGridView ModuleView;
        private Button btnModDetails;
        private Button btnModUpdate;
        private Button btnRefreshRTUStatus;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox5;
        private Label label1;
        private Label label11;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label7;
        private Label label8;
        private Label label9;
        public MultiRtuStatsControl multiRtuStatsControl;
        private Button okButton;
        private DataGridViewTextBoxColumn patchNameColumn;
        private DataGridView patchView;
        private TabControl tabControl1;
        private TabPage tabGeneral;
        private TabPage tabRealTime;
        private TabPage tabRtuStats;
        private TextBox txtBuildNum;
        private TextBox txtFlash;
        private Label txtModDesc;
        private TextBox txtRAM;
        private TextBox txtRtuAddress;
        private TextBox txtUserFlash;
        private GroupBox SetRTUTimeGroup;
        private RadioButton radioCustomTime;
        private RadioButton radioCurrentPCTime;
        private Button btnSetRTUClock;
        private Label currentPcTime;
        private System.Windows.Forms.Timer secondsTimer;
        private IContainer components;
        private DateTimePicker dtRTUTime;
        private Label timeZoneLabel;
        private GroupBox DateTimeDescriptionGroupBox;
        private Label TimeDateDesciptionLabel;
        private Label currentRtuTimelabel;
        /// <summary>
        /// Public result of construction: KF_INIT_ERROR when the protocol was not initialised,
        /// otherwise INITIALIZED.
        /// </summary>
        public readonly RTUStDlgState KFDlgStatus = RTUStDlgState.INITIALIZING;
        /// <summary>
        /// Bound to patchView; each PatchLine feeds the Name column through its DataPropertyName.
        /// </summary>
        private readonly BindingList<PatchLine> _patches = new BindingList<PatchLine>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the form, wires its handlers and subscribes to the three protocol replies. Tabs
        /// are customised only when the protocol is initialised. No request is sent here; the first
        /// status request goes out from the Load handler.
        /// </summary>
        public RtuStatusDialog(KfInitialiser kfInit, Func<Rtu> getRtu, RtuTypes rtuType,
                               PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService,
                               IOwningWindow parentView, INavigationController navigationController,
                               Func<ISystemDefinition> getSystem,
                               ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader)
        {
            _logger = CseLogger.GetRootLogger("RtuAdmin.RtuStatusDialog");
            _kfInit = kfInit;
            _rtuType = rtuType;
            _parentView = parentView;

            // Only the first construction in the process creates the project, with null listeners
            // and a null backup service.
            if (_privateProject == null)
            {
                _privateProject = ProjectCollection.CreateNewTempProject("StatusProject",
                                                                         new NullChangeListener<object>(),
                                                                         portConfigDialogFactory,
                                                                         contextService,
                                                                         new NullBackupService(),
                                                                         parentView,
                                                                         navigationController,
                                                                         getSystem,
                                                                         selectByDiscoveryController,
                                                                         rtuLoader,
                                                                         new NullChangeListener<IProject>(),
                                                                         new NullProjectStateListener());
            }
            _project = _privateProject;

            // Controls must exist before the handlers below are attached and before the Customize
            // methods touch them.
            InitializeComponent();

            // Replaces the icon that InitializeComponent loaded from resources with the
            // executable's associated icon.
            Icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);

            _onlineState = false;
            _timeZoneEnabled = false;
            _timeZone = 0;
            _rtuTime = DateTime.Now;
            _getRtu = getRtu;

            // Requesting on Load means the window handle already exists when the reply handler
            // calls BeginInvoke.
            Load += RTUStatusDlgLoad;
            okButton.Click += OkButtonClick;
            ModuleView.SelectionChanged += ModuleViewSelectionChanged;
            ModuleView.MouseDoubleClick += ModuleViewMouseDoubleClick;
            ModuleView.SortCompare += ModuleViewSortCompare;
            FormClosing += RTUStatusDlgFormClosing;
            HelpButtonClicked += RTUStatusDlgHelpButtonClicked;
            HelpRequested += RTUStatusDlgHelpRequested;
            btnModDetails.Click += BtnModDetailsClick;
            btnModUpdate.Click += BtnModUpdateClick;
            btnRefreshRTUStatus.Click += BtnRefreshRTUStatusClick;
            btnSetRTUClock.Click += BtnSetRTUClockClick;
            patchView.SelectionChanged += PatchViewSelectionChanged;
            tabControl1.Selecting += TabControl1Selecting;

            // Subscribes only when the protocol is initialised; the FormClosing handler detaches
            // the same three handlers.
            InitKFProtocol();

            // The early return leaves the tabs uncustomised and reports the failure through
            // KFDlgStatus.
            if (!_kfInit.KFInitialized)
            {
                KFDlgStatus = RTUStDlgState.KF_INIT_ERROR;
                return;
            }

            KFDlgStatus = RTUStDlgState.INITIALIZED;
            CustomizeRTUStatusTab();
            CustomizeRTUDateTimeTab();
            CustomizeModulesTab();
            CustomizeRtuStatisticsTab();
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout with four tabs and a Close button that is also the AcceptButton.
        /// The Modules grid columns are created in the order AddModuleViewRow fills cells; ModDesc
        /// and ModType are hidden data columns. secondsTimer starts enabled with a 1000 ms
        /// interval.
        /// </summary>
        protected void InitializeComponent()
        {
            components = new Container();
            TabPage tabModule;
            var resources = new ComponentResourceManager(typeof(RtuStatusDialog));
            btnModDetails = new Button();
            ModuleView = new DataGridView();
            ModImage = new DataGridViewImageColumn();
            ModSlot = new DataGridViewTextBoxColumn();
            ModName = new DataGridViewTextBoxColumn();
            ModDesc = new DataGridViewTextBoxColumn();
            ModType = new DataGridViewTextBoxColumn();
            ModSwVersion = new DataGridViewTextBoxColumn();
            btnModUpdate = new Button();
            groupBox5 = new GroupBox();
            txtModDesc = new Label();
            label9 = new Label();
            label11 = new Label();
            okButton = new Button();
            tabControl1 = new TabControl();
            tabGeneral = new TabPage();
            groupBox3 = new GroupBox();
            label7 = new Label();
            txtRtuAddress = new TextBox();
            txtUserFlash = new TextBox();
            label1 = new Label();
            label5 = new Label();
            txtFlash = new TextBox();
            txtBuildNum = new TextBox();
            label3 = new Label();
            label8 = new Label();
            patchView = new DataGridView();
            patchNameColumn = new DataGridViewTextBoxColumn();
            label2 = new Label();
            txtRAM = new TextBox();
            btnRefreshRTUStatus = new Button();
            tabRealTime = new TabPage();
            DateTimeDescriptionGroupBox = new GroupBox();
            TimeDateDesciptionLabel = new Label();
            SetRTUTimeGroup = new GroupBox();
            timeZoneLabel = new Label();
            dtRTUTime = new DateTimePicker();
            currentPcTime = new Label();
            radioCustomTime = new RadioButton();
            radioCurrentPCTime = new RadioButton();
            btnSetRTUClock = new Button();
            groupBox2 = new GroupBox();
            currentRtuTimelabel = new Label();
            label4 = new Label();
            tabRtuStats = new TabPage();
            multiRtuStatsControl = new MultiRtuStatsControl();
            secondsTimer = new System.Windows.Forms.Timer(components);
            tabModule = new TabPage();
            tabModule.SuspendLayout();
            ((ISupportInitialize)ModuleView).BeginInit();
            groupBox5.SuspendLayout();
            tabControl1.SuspendLayout();
            tabGeneral.SuspendLayout();
            groupBox3.SuspendLayout();
            ((ISupportInitialize)patchView).BeginInit();
            tabRealTime.SuspendLayout();
            DateTimeDescriptionGroupBox.SuspendLayout();
            SetRTUTimeGroup.SuspendLayout();
            groupBox2.SuspendLayout();
            tabRtuStats.SuspendLayout();
            SuspendLayout();
            // 
            // tabModule
            // 
            tabModule.BackColor = Color.FromArgb(250, 249, 248);
            tabModule.Controls.Add(btnModDetails);
            tabModule.Controls.Add(ModuleView);
            tabModule.Controls.Add(btnModUpdate);
            tabModule.Controls.Add(groupBox5);
            tabModule.Controls.Add(label11);
            tabModule.Location = new Point(4, 22);
            tabModule.Name = "tabModule";
            tabModule.Size = new Size(386, 382);
            tabModule.TabIndex = 5;
            tabModule.Text = "Modules";
            tabModule.UseVisualStyleBackColor = true;
            // 
            // btnModDetails
            // 
            btnModDetails.Location = new Point(140, 259);
            btnModDetails.Name = "btnModDetails";
            btnModDetails.Size = new Size(110, 23);
            btnModDetails.TabIndex = 16;
            btnModDetails.Text = "Details";
            btnModDetails.UseVisualStyleBackColor = true;
            // 
            // ModuleView
            // 
            ModuleView.AllowUserToAddRows = false;
            ModuleView.AllowUserToDeleteRows = false;
            ModuleView.AllowUserToResizeColumns = false;
            ModuleView.AllowUserToResizeRows = false;
            ModuleView.BackgroundColor = SystemColors.Window;
            ModuleView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            ModuleView.Columns.AddRange(new DataGridViewColumn[] {ModImage, ModSlot, ModName, ModDesc, ModType, ModSwVersion});
            ModuleView.GridColor = SystemColors.ControlLightLight;
            ModuleView.Location = new Point(10, 26);
            ModuleView.MultiSelect = false;
            ModuleView.Name = "ModuleView";
            ModuleView.RowHeadersVisible = false;
            ModuleView.RowTemplate.Height = 44;
            ModuleView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ModuleView.Size = new Size(365, 224);
            ModuleView.TabIndex = 10;
            // 
            // ModImage
            // 
            ModImage.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            ModImage.HeaderText = "";
            ModImage.Name = "ModImage";
            ModImage.ReadOnly = true;
            // 
            // ModSlot
            // 
            ModSlot.HeaderText = "Slot";
            ModSlot.Name = "ModSlot";
            ModSlot.ReadOnly = true;
            // 
            // ModName
            // 
            ModName.HeaderText = "Module";
            ModName.Name = "ModName";
            ModName.ReadOnly = true;
            // 
            // ModDesc
            // 
            ModDesc.HeaderText = "Desc";
            ModDesc.Name = "ModDesc";
            ModDesc.ReadOnly = true;
            ModDesc.Visible = false;
            // 
            // ModType
            // 
            ModType.HeaderText = "Type";
            ModType.Name = "ModType";
            ModType.ReadOnly = true;
            ModType.Visible = false;
            // 
            // ModSwVersion
            // 
            ModSwVersion.HeaderText = "Version";
            ModSwVersion.Name = "ModSwVersion";
            ModSwVersion.ReadOnly = true;
            // 
            // btnModUpdate
            // 
            btnModUpdate.Location = new Point(265, 259);
            btnModUpdate.Name = "btnModUpdate";
            btnModUpdate.Size = new Size(110, 23);
            btnModUpdate.TabIndex = 11;
            btnModUpdate.Text = "Refresh";
            btnModUpdate.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(txtModDesc);
            groupBox5.Controls.Add(label9);
            groupBox5.Location = new Point(10, 286);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new Size(365, 83);
            groupBox5.TabIndex = 15;
            groupBox5.TabStop = false;
            groupBox5.Text = "Description";
            // 
            // txtModDesc
            // 
            txtModDesc.AutoSize = true;
            txtModDesc.Location = new Point(16, 25);
            txtModDesc.Name = "txtModDesc";
            txtModDesc.Size = new Size(0, 13);
            txtModDesc.TabIndex = 1;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(16, 25);
            label9.Name = "label9";
            label9.Size = new Size(0, 13);
            label9.TabIndex = 0;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.ForeColor = SystemColors.Highlight;
            label11.Location = new Point(7, 10);
            label11.Name = "label11";
            label11.Size = new Size(50, 13);
            label11.TabIndex = 14;
            label11.Text = "Modules:";
            // 
            // okButton
            // 
            okButton.Location = new Point(314, 424);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 101;
            okButton.Text = "Close";
            okButton.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabGeneral);
            tabControl1.Controls.Add(tabRealTime);
            tabControl1.Controls.Add(tabModule);
            tabControl1.Controls.Add(tabRtuStats);
            tabControl1.Location = new Point(10, 10);
            tabControl1.Margin = new Padding(10, 3, 10, 3);
            tabControl1.Name = "tabControl1";
            tabControl1.Padding = new Point(10, 3);
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(394, 408);
            tabControl1.TabIndex = 100;
            // 
            // tabGeneral
            // 
            tabGeneral.BackColor = Color.FromArgb(250, 249, 248);
            tabGeneral.Controls.Add(groupBox3);
            tabGeneral.Controls.Add(btnRefreshRTUStatus);
            tabGeneral.Location = new Point(4, 22);
            tabGeneral.Margin = new Padding(10);
            tabGeneral.Name = "tabGeneral";
            tabGeneral.Padding = new Padding(10);
            tabGeneral.Size = new Size(386, 382);
            tabGeneral.TabIndex = 0;
            tabGeneral.Text = "General";
            tabGeneral.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(label7);
            groupBox3.Controls.Add(txtRtuAddress);
            groupBox3.Controls.Add(txtUserFlash);
            groupBox3.Controls.Add(label1);
            groupBox3.Controls.Add(label5);
            groupBox3.Controls.Add(txtFlash);
            groupBox3.Controls.Add(txtBuildNum);
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(label8);
            groupBox3.Controls.Add(patchView);
            groupBox3.Controls.Add(label2);
            groupBox3.Controls.Add(txtRAM);
            groupBox3.Location = new Point(10, 10);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new Size(365, 333);
            groupBox3.TabIndex = 37;
            groupBox3.TabStop = false;
            groupBox3.Text = "RTU Parameters ";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(10, 23);
            label7.Name = "label7";
            label7.Size = new Size(74, 13);
            label7.TabIndex = 38;
            label7.Text = "RTU Address:";
            // 
            // txtRtuAddress
            // 
            txtRtuAddress.AcceptsReturn = true;
            txtRtuAddress.Location = new Point(120, 20);
            txtRtuAddress.Name = "txtRtuAddress";
            txtRtuAddress.ReadOnly = true;
            txtRtuAddress.Size = new Size(60, 20);
            txtRtuAddress.TabIndex = 25;
            // 
            // txtUserFlash
            // 
            txtUserFlash.AcceptsReturn = true;
            txtUserFlash.Location = new Point(120, 140);
            txtUserFlash.Name = "txtUserFlash";
            txtUserFlash.ReadOnly = true;
            txtUserFlash.Size = new Size(60, 20);
            txtUserFlash.TabIndex = 29;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(10, 143);
            label1.Name = "label1";
            label1.Size = new Size(107, 13);
            label1.TabIndex = 36;
            label1.Text = "User Flash Free (KB):";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(10, 53);
            label5.Name = "label5";
            label5.Size = new Size(73, 13);
            label5.TabIndex = 22;
            label5.Text = "Build Number:";
            // 
            // txtFlash
            // 
            txtFlash.AcceptsReturn = true;
            txtFlash.Location = new Point(120, 110);
            txtFlash.Name = "txtFlash";
            txtFlash.ReadOnly = true;
            txtFlash.Size = new Size(60, 20);
            txtFlash.TabIndex = 28;
            // 
            // txtBuildNum
            // 
            txtBuildNum.AcceptsReturn = true;
            txtBuildNum.Location = new Point(120, 50);
            txtBuildNum.Name = "txtBuildNum";
            txtBuildNum.ReadOnly = true;
            txtBuildNum.Size = new Size(60, 20);
            txtBuildNum.TabIndex = 26;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(10, 113);
            label3.Name = "label3";
            label3.Size = new Size(98, 13);
            label3.TabIndex = 34;
            label3.Text = "Flash Memory (KB):";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.ForeColor = Color.Black;
            label8.Location = new Point(10, 173);
            label8.Name = "label8";
            label8.Size = new Size(111, 13);
            label8.TabIndex = 28;
            label8.Text = "Installed Components:";
            // 
            // patchView
            // 
            patchView.AllowUserToAddRows = false;
            patchView.AllowUserToDeleteRows = false;
            patchView.AllowUserToResizeColumns = false;
            patchView.AllowUserToResizeRows = false;
            patchView.BackgroundColor = SystemColors.Window;
            patchView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            patchView.Columns.AddRange(new DataGridViewColumn[] {patchNameColumn});
            patchView.GridColor = SystemColors.ControlLightLight;
            patchView.Location = new Point(13, 190);
            patchView.MultiSelect = false;
            patchView.Name = "patchView";
            patchView.RowHeadersVisible = false;
            patchView.RowTemplate.Height = 20;
            patchView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            patchView.Size = new Size(340, 130);
            patchView.TabIndex = 30;
            // 
            // patchNameColumn
            // 
            patchNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            patchNameColumn.DataPropertyName = "Name";
            patchNameColumn.HeaderText = "Name";
            patchNameColumn.Name = "patchNameColumn";
            patchNameColumn.ReadOnly = true;
            patchNameColumn.Resizable = DataGridViewTriState.True;
            patchNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(10, 83);
            label2.Name = "label2";
            label2.Size = new Size(97, 13);
            label2.TabIndex = 32;
            label2.Text = "RAM Memory (KB):";
            // 
            // txtRAM
            // 
            txtRAM.Location = new Point(120, 80);
            txtRAM.Name = "txtRAM";
            txtRAM.ReadOnly = true;
            txtRAM.Size = new Size(60, 20);
            txtRAM.TabIndex = 27;
            // 
            // btnRefreshRTUStatus
            // 
            btnRefreshRTUStatus.Location = new Point(265, 349);
            btnRefreshRTUStatus.Name = "btnRefreshRTUStatus";
            btnRefreshRTUStatus.Size = new Size(110, 23);
            btnRefreshRTUStatus.TabIndex = 31;
            btnRefreshRTUStatus.Text = "Refresh";
            btnRefreshRTUStatus.UseVisualStyleBackColor = true;
            // 
            // tabRealTime
            // 
            tabRealTime.BackColor = Color.FromArgb(250, 249, 248);
            tabRealTime.Controls.Add(DateTimeDescriptionGroupBox);
            tabRealTime.Controls.Add(SetRTUTimeGroup);
            tabRealTime.Controls.Add(groupBox2);
            tabRealTime.Location = new Point(4, 22);
            tabRealTime.Name = "tabRealTime";
            tabRealTime.Size = new Size(386, 382);
            tabRealTime.TabIndex = 1;
            tabRealTime.Text = "Date & Time";
            tabRealTime.UseVisualStyleBackColor = true;
            // 
            // DateTimeDescriptionGroupBox
            // 
            DateTimeDescriptionGroupBox.BackColor = Color.FromArgb(250, 249, 248);
            DateTimeDescriptionGroupBox.Controls.Add(TimeDateDesciptionLabel);
            DateTimeDescriptionGroupBox.Location = new Point(10, 279);
            DateTimeDescriptionGroupBox.Name = "DateTimeDescriptionGroupBox";
            DateTimeDescriptionGroupBox.Size = new Size(365, 100);
            DateTimeDescriptionGroupBox.TabIndex = 20;
            DateTimeDescriptionGroupBox.TabStop = false;
            DateTimeDescriptionGroupBox.Text = "Description";
            // 
            // TimeDateDesciptionLabel
            // 
            TimeDateDesciptionLabel.AutoSize = true;
            TimeDateDesciptionLabel.Location = new Point(8, 19);
            TimeDateDesciptionLabel.Name = "TimeDateDesciptionLabel";
            TimeDateDesciptionLabel.Size = new Size(544, 13);
            TimeDateDesciptionLabel.TabIndex = 0;
            TimeDateDesciptionLabel.Text = "If a time zone is set in the RTU then times will be shown with their \\noffset from UTC (Coordinated Universal Time).";
            // 
            // SetRTUTimeGroup
            // 
            SetRTUTimeGroup.BackColor = Color.FromArgb(250, 249, 248);
            SetRTUTimeGroup.Controls.Add(timeZoneLabel);
            SetRTUTimeGroup.Controls.Add(dtRTUTime);
            SetRTUTimeGroup.Controls.Add(currentPcTime);
            SetRTUTimeGroup.Controls.Add(radioCustomTime);
            SetRTUTimeGroup.Controls.Add(radioCurrentPCTime);
            SetRTUTimeGroup.Controls.Add(btnSetRTUClock);
            SetRTUTimeGroup.Location = new Point(11, 114);
            SetRTUTimeGroup.Name = "SetRTUTimeGroup";
            SetRTUTimeGroup.Size = new Size(365, 159);
            SetRTUTimeGroup.TabIndex = 19;
            SetRTUTimeGroup.TabStop = false;
            SetRTUTimeGroup.Text = "Set RTU Date and Time";
            // 
            // timeZoneLabel
            // 
            timeZoneLabel.AutoSize = true;
            timeZoneLabel.Location = new Point(258, 72);
            timeZoneLabel.Name = "timeZoneLabel";
            timeZoneLabel.Size = new Size(40, 13);
            timeZoneLabel.TabIndex = 25;
            timeZoneLabel.Text = "+10:00";
            // 
            // dtRTUTime
            // 
            dtRTUTime.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            dtRTUTime.Format = DateTimePickerFormat.Custom;
            dtRTUTime.Location = new Point(132, 69);
            dtRTUTime.Name = "dtRTUTime";
            dtRTUTime.ShowUpDown = true;
            dtRTUTime.Size = new Size(125, 20);
            dtRTUTime.TabIndex = 24;
            dtRTUTime.ValueChanged += dtRTUTime_ValueChanged;
            dtRTUTime.MouseDown += dtRTUTime_MouseDown;
            // 
            // currentPcTime
            // 
            currentPcTime.AutoSize = true;
            currentPcTime.Location = new Point(132, 33);
            currentPcTime.Name = "currentPcTime";
            currentPcTime.Size = new Size(0, 13);
            currentPcTime.TabIndex = 22;
            // 
            // radioCustomTime
            // 
            radioCustomTime.AutoSize = true;
            radioCustomTime.Location = new Point(13, 71);
            radioCustomTime.Name = "radioCustomTime";
            radioCustomTime.Size = new Size(86, 17);
            radioCustomTime.TabIndex = 21;
            radioCustomTime.Text = "Custom Time";
            radioCustomTime.UseVisualStyleBackColor = true;
            radioCustomTime.CheckedChanged += radioCustomTime_CheckedChanged;
            // 
            // radioCurrentPCTime
            // 
            radioCurrentPCTime.AutoSize = true;
            radioCurrentPCTime.Checked = true;
            radioCurrentPCTime.Location = new Point(13, 29);
            radioCurrentPCTime.Name = "radioCurrentPCTime";
            radioCurrentPCTime.Size = new Size(102, 17);
            radioCurrentPCTime.TabIndex = 19;
            radioCurrentPCTime.TabStop = true;
            radioCurrentPCTime.Text = "Current PC Time";
            radioCurrentPCTime.UseVisualStyleBackColor = true;
            radioCurrentPCTime.CheckedChanged += radioCurrentPCTime_CheckedChanged;
            // 
            // btnSetRTUClock
            // 
            btnSetRTUClock.Location = new Point(113, 117);
            btnSetRTUClock.Name = "btnSetRTUClock";
            btnSetRTUClock.Size = new Size(137, 23);
            btnSetRTUClock.TabIndex = 4;
            btnSetRTUClock.Text = "Set RTU to PC Time";
            btnSetRTUClock.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            groupBox2.BackColor = Color.FromArgb(250, 249, 248);
            groupBox2.Controls.Add(currentRtuTimelabel);
            groupBox2.Controls.Add(label4);
            groupBox2.Location = new Point(10, 10);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(365, 98);
            groupBox2.TabIndex = 6;
            groupBox2.TabStop = false;
            groupBox2.Text = "RTU Date and Time";
            // 
            // currentRtuTimelabel
            // 
            currentRtuTimelabel.AutoSize = true;
            currentRtuTimelabel.Location = new Point(133, 47);
            currentRtuTimelabel.Name = "currentRtuTimelabel";
            currentRtuTimelabel.Size = new Size(0, 13);
            currentRtuTimelabel.TabIndex = 13;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(30, 47);
            label4.Name = "label4";
            label4.Size = new Size(96, 13);
            label4.TabIndex = 10;
            label4.Text = "Current RTU Time:";
            // 
            // tabRtuStats
            // 
            tabRtuStats.Controls.Add(multiRtuStatsControl);
            tabRtuStats.Location = new Point(4, 22);
            tabRtuStats.Name = "tabRtuStats";
            tabRtuStats.Size = new Size(386, 382);
            tabRtuStats.TabIndex = 7;
            tabRtuStats.Text = "RTU Statistics";
            tabRtuStats.UseVisualStyleBackColor = true;
            // 
            // multiRtuStatsControl
            // 
            multiRtuStatsControl.Location = new Point(0, 0);
            multiRtuStatsControl.Name = "multiRtuStatsControl";
            multiRtuStatsControl.Size = new Size(386, 382);
            multiRtuStatsControl.TabIndex = 0;
            // 
            // secondsTimer
            // 
            secondsTimer.Enabled = true;
            secondsTimer.Interval = 1000;
            secondsTimer.Tick += secondsTimer_Tick;
            // 
            // RtuStatusDialog
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(404, 452);
            Controls.Add(okButton);
            Controls.Add(tabControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RtuStatusDialog";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "RTU Status";
            tabModule.ResumeLayout(false);
            tabModule.PerformLayout();
            ((ISupportInitialize)ModuleView).EndInit();
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            tabControl1.ResumeLayout(false);
            tabGeneral.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ((ISupportInitialize)patchView).EndInit();
            tabRealTime.ResumeLayout(false);
            DateTimeDescriptionGroupBox.ResumeLayout(false);
            DateTimeDescriptionGroupBox.PerformLayout();
            SetRTUTimeGroup.ResumeLayout(false);
            SetRTUTimeGroup.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            tabRtuStats.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one grid row, adding cells in the grid's column order (image, slot, name, desc,
        /// type, version) so that lookups by column name elsewhere find the right values.
        /// </summary>
        private void AddModuleViewRow(int slot, string name, string desc, RTUModuleType type, int swVersion)
        {
           
            // The icon goes in as a bitmap: Mono's grid cannot paint Icon values.
            var icon = ModuleCollection.GetModuleImage(_rtuType, type);
            var newIconCell = new DataGridViewImageCell {Value = icon == null ? null : icon.ToBitmap()};

            // Slots are shown 1-based, so internal slot 0 appears as 1, and DisplayDetails
            // subtracts 1 again.
            var newSlotCell = new DataGridViewTextBoxCell {Value = (slot + 1).ToString(CultureInfo.InvariantCulture)};
            var newNameCell = new DataGridViewTextBoxCell {Value = name};
            var newDescCell = new DataGridViewTextBoxCell {Value = desc};
            // Stores the enum value itself; readers turn it back with Convert.ToInt32 and a cast.
            var newTypeCell = new DataGridViewTextBoxCell {Value = type};
            // A version of 0 or below shows as unknown, e.g. 0 gives unknown and 42 gives 42.
            string btxt = swVersion > 0 ? swVersion.ToString(CultureInfo.InvariantCulture) : "unknown";
            var newSwVersionCell = new DataGridViewTextBoxCell {Value = btxt};


            var newRow = new DataGridViewRow();

            newRow.Cells.Add(newIconCell);
            newRow.Cells.Add(newSlotCell);
            newRow.Cells.Add(newNameCell);
            newRow.Cells.Add(newDescCell);
            newRow.Cells.Add(newTypeCell);
            newRow.Cells.Add(newSwVersionCell);

            ModuleView.Rows.Add(newRow);
            newIconCell.ReadOnly = true;
            newSlotCell.ReadOnly = true;
            newNameCell.ReadOnly = true;
            // Added rows start unselected; ProcessModuleInfoResponse selects row 0 after sorting.
            newRow.Selected = false;
        }

        /// <summary>
        /// Cancel callback handed to the patches file request in RequestPatches.
        /// </summary>
        private bool CancelPatches()
        {
            return _cancelPatchRequest;
        }

        /// <summary>
        /// Applies the wording that depends on _rtuType; called again when the slot scan switches
        /// the RTU family.
        /// </summary>
        private void CustomizeModulesTab()
        {
            label11.Text = (_rtuType == RtuTypes.MicroRTU) ? "Modules:" : "Cards:";

            InitModuleDataGridView();
        }

        /// <summary>
        /// Shows no time zone until a status reply arrives, and records the PC's current UTC offset
        /// in minutes.
        /// </summary>
        private void CustomizeRTUDateTimeTab()
        {
            dtRTUTime.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            TimeDateDesciptionLabel.Text = "If a time zone is set in the RTU then times will be shown\n" +
                                           "with their offset from UTC (Coordinated Universal Time).";
            _timeZoneEnabled = false;
            timeZoneLabel.Text = "";
            _rtuTime = DateTime.Now;

            TimeSpan ts = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            _pcZoneMinutes = (short)ts.TotalMinutes;

            if (!_kfInit.KFInitialized)
            {
                btnSetRTUClock.Enabled = false;
                SetRTUTimeGroup.Enabled = false;
                dtRTUTime.Enabled = false;
            }
        }

        /// <summary>
        /// Without an initialised protocol, the General fields and its Refresh button are disabled.
        /// </summary>
        private void CustomizeRTUStatusTab()
        {
            if (!_kfInit.KFInitialized)
            {
                patchView.Enabled = false;
                txtRtuAddress.Enabled = false;
                txtBuildNum.Enabled = false;
                txtRAM.Enabled = false;
                txtFlash.Enabled = false;
                txtUserFlash.Enabled = false;
                btnRefreshRTUStatus.Enabled = false;
            }
        }

        /// <summary>
        /// Gives the statistics control the shared protocol object; the control is cancelled on
        /// every tab change and on close.
        /// </summary>
        private void CustomizeRtuStatisticsTab()
        {
            multiRtuStatsControl.Setup(_kfInit.KFProt);
        }

        /// <summary>
        /// Opens the details dialog for a grid row. If the slot scan is running, it is stopped
        /// first, and the UI thread then sleeps for 1 s before continuing.
        /// </summary>
        private void DisplayDetails(int rowIdx)
        {
            if (_onlineState)
            {
                StopModuleViewUpdate();
                Thread.Sleep(1000);
            }

            try
            {
                if (rowIdx >= 0 && rowIdx < ModuleView.Rows.Count)
                {
                    DataGridViewRow row = ModuleView.Rows[rowIdx];

                    // The grid shows slots 1-based; e.g. a row showing 5 becomes slot 4 here.
                    var dlgSlot = Convert.ToInt32(row.Cells["ModSlot"].Value) - 1;
                    var type = (RTUModuleType)Convert.ToInt32(row.Cells["ModType"].Value);

                    // The base RTU row has no details dialog.
                    if (type == RTUModuleType.GeneralPurposeRTU)
                    {
                        return;
                    }

                    // Unhooked while the details dialog is open, so module info replies it
                    // triggers do not reach ProcessModuleInfoResponse and add rows or advance the
                    // scan; rehooked once the dialog returns.
                    _kfInit.KFProt.KFReqModuleInfoResponse -= ReqModuleInfoProc;

                    Module module = null;
                    var configId = 0;

                    Rtu rtu = _getRtu.Invoke();

                    if (rtu != null)
                    {
                        Module rtuModule = rtu.GetModule(dlgSlot);

                        // Project configuration is passed only when the RTU's module in that slot
                        // has the row's type; otherwise configId stays 0 and module stays null.
                        if (rtuModule != null && rtuModule.Model.Type == type)
                        {
                            module = rtuModule;
                            configId = module.Id;
                        }
                    }

                    var form = new ModuleStatusDlg(_project, _rtuType, type, dlgSlot, _kfInit, configId, module);

                    // A failed module check shows a warning through the parent window's
                    // dispatcher, and the details dialog is not shown.
                    if (form.DialogStatus == ModuleStatusDialogState.ModuleCheckError)
                    {
                        string tmpStr = _project.CompClass.GetName(type);
                        string msg = _rtuType == RtuTypes.MicroRTU
                                         ? "There is no " + tmpStr + " module in slot " + (dlgSlot + 1) + "."
                                         : "There is no " + tmpStr + " card.";
                        _parentView.Dispatcher.Invoke(() => MessageBox.Show(_parentView, msg, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Warning));
                    }
                    else
                    {
                        form.StartPosition = FormStartPosition.Manual;
                        // Places the details dialog 15 pixels right of and below this one.
                        form.Location = new Point(Location.X + 15, Location.Y + 15);
                        form.ShowDialog();
                        btnModUpdate.Enabled = true;
                    }

                    _kfInit.KFProt.KFReqModuleInfoResponse += ReqModuleInfoProc;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Callback for the patches file. The bytes are read as ASCII and split on CR and LF, so
        /// CRLF endings leave empty entries that InvokedPatchRefresh drops; e.g. "a\r\nb" splits
        /// into a, an empty entry and b. Invoke runs the grid update on the UI thread and waits for
        /// it.
        /// </summary>
        private void DisplayPatches(byte[] contents)
        {
            string tmpStr = Encoding.ASCII.GetString(contents);

            char[] delimeterChars = {'\r', '\n'};
            _patchStrs = tmpStr.Split(delimeterChars);

            Invoke(new MethodInvoker(InvokedPatchRefresh));
        }

        private void InitKFProtocol()
        {
            if (_kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFReqModuleInfoResponse += ReqModuleInfoProc;
                _kfInit.KFProt.KFReqRTUStatusResponse += ReqRTUStatusProc;
                _kfInit.KFProt.KFSetRTUClockResponse += SetRTUClockProc;
            }
        }

        /// <summary>
        /// Sizes the columns: the image column is fixed at 30 px, and slot, name and version share
        /// the remaining width by weight 30:70:50. The slot column is visible only for MicroRTU.
        /// </summary>
        private void InitModuleDataGridView()
        {
            DataGridViewColumn column = ModuleView.Columns["ModImage"];

            if (column != null)
            {
                column.Width = 30;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                column.Resizable = DataGridViewTriState.False;
            }

            column = ModuleView.Columns["ModSlot"];
            if (column != null)
            {
                column.FillWeight = 30;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                column.Resizable = DataGridViewTriState.False;
                column.Visible = (_rtuType == RtuTypes.MicroRTU);
            }

            column = ModuleView.Columns["ModName"];

            if (column != null)
            {
                column.FillWeight = 70;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                column.Resizable = DataGridViewTriState.False;
                column.HeaderText = (_rtuType == RtuTypes.MicroRTU) ? "Module" : "Card";
            }

            column = ModuleView.Columns["ModSwVersion"];

            if (column != null)
            {
                column.FillWeight = 50;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                column.Resizable = DataGridViewTriState.False;
            }

            ModuleView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            if (!_kfInit.KFInitialized)
            {
                btnModUpdate.Enabled = false;
                btnModDetails.Enabled = false;
                ModuleView.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the bound list from _patchStrs, trimming each line and skipping blank ones; if
        /// nothing has been received yet, the list is only cleared.
        /// </summary>
        private void InvokedPatchRefresh()
        {
            _patches.Clear();

            if (_patchStrs != null)
            {
                foreach (string line in _patchStrs)
                {
                    string tmpStr = line.Trim();

                    if (tmpStr.Length > 0)
                    {
                        var pline = new PatchLine(tmpStr);
                        _patches.Add(pline);
                    }
                }
                patchView.DataSource = _patches;
                patchView.Refresh();
            }
        }

        /// <summary>
        /// Enables Details only when the selected row's type is not GeneralPurposeRTU; with no
        /// selection, the button keeps its current state.
        /// </summary>
        private void MaybeEnableBtnModDetails()
        {
            if (ModuleView.SelectedRows.Count > 0)
            {
                DataGridViewRow row = ModuleView.SelectedRows[0];

                var type = (RTUModuleType)Convert.ToInt32(row.Cells["ModType"].Value);

                if (type == RTUModuleType.GeneralPurposeRTU)
                {
                    btnModDetails.Enabled = false;
                    return;
                }

                btnModDetails.Enabled = true;
            }
        }

        /// <summary>
        /// HitTest gives -1 for headers and empty space, so only a double-click on a row opens
        /// details.
        /// </summary>
        private void ModuleViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hit = ModuleView.HitTest(e.X, e.Y);

            if (hit.RowIndex != -1)
            {
                DisplayDetails(hit.RowIndex);
            }
        }

        /// <summary>
        /// Shows the hidden description of the selected row and updates the Details button.
        /// </summary>
        private void ModuleViewSelectionChanged(object sender, EventArgs e)
        {
            if (ModuleView.SelectedRows.Count > 0)
            {
                DataGridViewRow row = ModuleView.SelectedRows[0];
                txtModDesc.Text = Convert.ToString(row.Cells["ModDesc"].Value);
                MaybeEnableBtnModDetails();
            }
        }

        /// <summary>
        /// Slots are compared as numbers, so 10 sorts after 9; other columns are compared as
        /// ordinal strings, where "10" would come before "9". Setting Handled replaces the grid's
        /// default comparison.
        /// </summary>
        private void ModuleViewSortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.Name.Equals("ModSlot"))
            {
                e.SortResult =
                    Convert.ToInt32(e.CellValue1.ToString()).CompareTo(Convert.ToInt32(e.CellValue2.ToString()));
            }
            else
            {
                e.SortResult = String.CompareOrdinal(e.CellValue1.ToString(), e.CellValue2.ToString());
            }

            e.Handled = true;
        }

        private void OpenHelp()
        {
            ToolboxApplication.RootForm.OpenHelp("View - Status");
        }

        /// <summary>
        /// Cancels statistics and detaches the reply handlers before releasing the protocol. The
        /// main window is marked disconnected whether or not the protocol was initialised.
        /// </summary>
        private void RTUStatusDlgFormClosing(object sender, FormClosingEventArgs e)
        {
            multiRtuStatsControl.Cancel();

            if (_kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFReqModuleInfoResponse -= ReqModuleInfoProc;
                _kfInit.KFProt.KFReqRTUStatusResponse -= ReqRTUStatusProc;
                _kfInit.KFProt.KFSetRTUClockResponse -= SetRTUClockProc;
                _kfInit.UninitKF();
            }
            ToolboxApplication.RootForm.RtuCommState = CommState.Disconnected;
        }

        private void RTUStatusDlgHelpButtonClicked(object sender, CancelEventArgs e)
        {
            OpenHelp();
        }

        private void RTUStatusDlgHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

        /// <summary>
        /// The first status request goes out as soon as the form loads.
        /// </summary>
        private void RTUStatusDlgLoad(object sender, EventArgs e)
        {
            RefreshRTUStatusData();
        }

        /// <summary>
        /// Starts the slot scan: it requests the first slot, then clears the grid and disables the
        /// buttons, and each reply in ProcessModuleInfoResponse asks for the next slot. A slot is
        /// sent as slot / 16 and slot % 16, e.g. slot 35 goes as 2 and 3.
        /// </summary>
        private void RefreshModData()
        {
            if (!_kfInit.KFInitialized)
            {
                return;
            }

            _tempSlotNo = (_rtuType == RtuTypes.MicroRTU) ? 0 : 1;

            // CommsError sets DialogResult, but the rest of this method still runs.
            if (!_kfInit.KFProt.ReqModuleInfo(_tempSlotNo / 16, _tempSlotNo % 16))
            {
                CommsError();
            }
            btnModUpdate.Enabled = false;
            btnModDetails.Enabled = false;
            ModuleView.Rows.Clear();
            txtModDesc.Text = "";
            _onlineState = true;
        }

        /// <summary>
        /// Sends the status request and marks it outstanding; the Refresh button stays disabled
        /// until ProcessRTUStatusResponse re-enables it.
        /// </summary>
        private void RefreshRTUStatusData()
        {
            if (!_kfInit.KFInitialized)
            {
                return;
            }

            _logger.Trace("RegRTUStatus");

            if (!_kfInit.KFProt.RegRTUStatus())
            {
                CommsError();
            }
            _onlineState = true;
            btnRefreshRTUStatus.Enabled = false;
        }

        /// <summary>
        /// Once DialogResult is set, by closing or by CommsError, late replies are ignored.
        /// Otherwise a reply raised on another thread is queued to the UI thread.
        /// </summary>
        private void ReqModuleInfoProc(object obj, KFReqModuleInfoEventArgs e)
        {
            if (DialogResult != DialogResult.None)
            {
                // Main window has closed down, no need to do anything
                return;
            }

            if (InvokeRequired)
            {
                var rmid = new RegModInfoDelegate(ProcessModuleInfoResponse);
                BeginInvoke(rmid, new object[] {e});
                return;
            }

            ProcessModuleInfoResponse(e);
        }

        /// <summary>
        /// Always queued with BeginInvoke, so the reply is processed on the UI thread after this
        /// handler returns.
        /// </summary>
        private void ReqRTUStatusProc(object obj, KFStatusEventArgs e)
        {
            if (DialogResult != DialogResult.None)
            {
                // Main window has closed down, no need to do anything
                return;
            }

            _logger.Debug("Request RTU status response");

            var rsd = new RegRTUStatusDelegate(ProcessRTUStatusResponse);
            BeginInvoke(rsd, new object[] {e});
        }

        /// <summary>
        /// Fetches the RTU's patches file; DisplayPatches fills the list when the transfer
        /// finishes. Called from ProcessRTUStatusResponse whenever the General tab is current.
        /// </summary>
        private void RequestPatches()
        {
            _cancelPatchRequest = false;
            var reqFile = new KfReqFile(_kfInit.KFProt, _logger);
            var finishDelegate = new KfReqFile.RequestFinishedDelegate(DisplayPatches);
            var cancelDelegate = new BaseSendReqFile.CancelDelegate(CancelPatches);
            reqFile.SetCancelDelegate(cancelDelegate);
            reqFile.SetFinishDelegate(finishDelegate);
            reqFile.Request("usr/kingfisher/etc/patches");
        }

        private void SetRTUClockProc(object obj, KFResponseEventArgs e)
        {
            if (DialogResult != DialogResult.None)
            {
                // Main window has closed down, no need to do anything
                return;
            }

            var rsd = new SetRTUClockDelegate(ProcessRTUClockResponse);
            BeginInvoke(rsd, new object[] {e});
        }

        /// <summary>
        /// Clears the pending flag before sending, so one click sets the clock once; the reply goes
        /// to ProcessRTUClockResponse.
        /// </summary>
        private void SetRTUDateTime(DateTime dt)
        {
            _setRTUClock = false;

            if (!_kfInit.KFProt.SetRTUClock(dt))
            {
                CommsError();
            }
            _onlineState = true;
        }

        /// <summary>
        /// Ends the slot scan. It clears the online flag so tab changes are allowed again,
        /// re-enables the buttons (Details only for a row that has details) and puts the selected
        /// row's description back over the progress text.
        /// </summary>
        private void StopModuleViewUpdate()
        {
            _onlineState = false;
            btnModUpdate.Enabled = true;
            btnModDetails.Enabled = true;
            MaybeEnableBtnModDetails();

            if (ModuleView.SelectedRows.Count > 0)
            {
                DataGridViewRow row = ModuleView.SelectedRows[0];
                txtModDesc.Text = Convert.ToString(row.Cells["ModDesc"].Value);
            }
        }

        private void BtnModDetailsClick(object sender, EventArgs e)
        {
            if (ModuleView.SelectedRows.Count > 0)
            {
                DisplayDetails(ModuleView.SelectedRows[0].Index);
            }
        }

        private void BtnModUpdateClick(object sender, EventArgs e)
        {
            RefreshModData();
        }

        private void BtnRefreshRTUStatusClick(object sender, EventArgs e)
        {
            RefreshRTUStatusData();
        }

        /// <summary>
        /// Only records the time to send and sets _setRTUClock; the next status reply on the Date
        /// &amp; Time tab sends it. With a zone, a custom time counts as RTU-local and is made UTC
        /// by subtracting the zone, e.g. 12:00 with a 600-minute zone becomes 02:00. PC time is
        /// sent as UTC when the RTU has a zone, otherwise as PC local time.
        /// </summary>
        private void BtnSetRTUClockClick(object sender, EventArgs e)
        {
            DateTime oldRTUTime = DateTime.Now;

            if (radioCustomTime.Checked)
            {
                _dtNewRTUTime = dtRTUTime.Value;

                if (_timeZoneEnabled)
                {
                    TimeSpan ts = TimeSpan.FromMinutes(_timeZone);
                    _dtNewRTUTime = dtRTUTime.Value - ts;
                }
            }
            else
            {
                _dtNewRTUTime = oldRTUTime;

                if (_timeZoneEnabled)
                {
                    _dtNewRTUTime = _dtNewRTUTime.ToUniversalTime();
                }
            }
            _setRTUClock = true;
        }

        /// <summary>
        /// Marks the main window's link as failed, shows the error through the parent window's
        /// dispatcher and sets DialogResult to Cancel. The reply handlers then drop further
        /// replies, and a modal dialog closes.
        /// </summary>
        private void CommsError()
        {
            ToolboxApplication.RootForm.RtuCommState = CommState.Error;
            ToolboxApplication.RootForm.CommunicatingToRTU = false;
            _parentView.Dispatcher.Invoke(() => MessageBox.Show(_parentView, "RTU is not responding.       \nCheck the RTU Number and connection settings     ", "Communications Error", MessageBoxButtons.OK, MessageBoxIcon.Error));
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// A modal dialog closes when DialogResult is set; a modeless one needs the explicit Close.
        /// </summary>
        private void OkButtonClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;

            if (!Modal)
            {
                Close();
            }
        }

        /// <summary>
        /// Clearing every selection keeps the patch list display-only.
        /// </summary>
        private void PatchViewSelectionChanged(object sender, EventArgs e)
        {
            patchView.ClearSelection();
        }

        /// <summary>
        /// Handles one slot reply and asks for the next one. A valid reply adds a row when its card
        /// id maps to a known type. A failed or empty reply calls CommsError, after which
        /// ReqModuleInfoProc drops further replies because DialogResult is set.
        /// </summary>
        private void ProcessModuleInfoResponse(KFReqModuleInfoEventArgs ex)
        {
            // Last slot scanned: 63 for MicroRTU and 2 for other types.
            int numMods = _rtuType == RtuTypes.MicroRTU ? 63 : 2;

            if ((ex.CommResult == RxResult.NoError) && (ex.KFProtocolResult == KFResult.KF_OK))
            {
                ModuleInfoData mod = ex.Module;

                if (mod != null)
                {
                    ToolboxApplication.RootForm.CommunicatingToRTU = true;
                    ToolboxApplication.RootForm.RtuCommState = CommState.Connected;

                    int modType = mod.cardID;
                    int newModType = modType + 100; // just in case its a micro card, which uses the same cardID

                    int aiNum = mod.numAnIn;
                    int aoNum = mod.numAnOut;
                    int mc30Ver = mod.mc30SwVersion;

                    ModulePoints mp;

                    // Each card id is read two ways: as a LiteRTU type at id + 100 and as a
                    // MicroRTU type at the id itself. Each reading counts as valid only if the
                    // enum defines it and its expected analog input and output counts match the
                    // reply.
                    bool newModuleTypeValid = Enum.IsDefined(typeof (RTUModuleType), (RTUModuleType) (modType + 100));
                    if (newModuleTypeValid)
                    {
                        mp = ModulePointsFactory.GetModulePointTypes(RtuTypes.LiteRTU, (RTUModuleType) newModType);
                        newModuleTypeValid = (mp.AiNum == aiNum) && (mp.AoNum == aoNum);
                    }

                    bool oldModuleTypeValid = Enum.IsDefined(typeof (RTUModuleType), (RTUModuleType) modType);
                    if (oldModuleTypeValid)
                    {
                        mp = ModulePointsFactory.GetModulePointTypes(RtuTypes.MicroRTU, (RTUModuleType) modType);
                        oldModuleTypeValid = (mp.AiNum == aiNum) && (mp.AoNum == aoNum);
                    }

                    // A MicroRTU reply that matches only the LiteRTU reading switches the dialog
                    // to LiteRTU, and the block below does the reverse; if both readings match, or
                    // neither does, _rtuType is kept.
                    if (_rtuType == RtuTypes.MicroRTU)
                    {
                        // we are assuming it must be a card and not a module
                        if ((!oldModuleTypeValid) && (newModuleTypeValid))
                        {
                            _rtuType = RtuTypes.LiteRTU;
                            CustomizeModulesTab();
                        }
                    }

                    if (_rtuType == RtuTypes.LiteRTU)
                    {
                        if (oldModuleTypeValid && !newModuleTypeValid)
                        {
                            _rtuType = RtuTypes.MicroRTU;
                            CustomizeModulesTab();
                        }
                    }

                    if (_rtuType == RtuTypes.LiteRTU)
                    {
                        // LiteRTU types sit 100 above the reported id.
                        modType += 100;
                        if (_tempSlotNo == 0)
                        {
                            // card is not in slot zero, its in Controller AB, there are no empty card slots
                            modType = -1;
                        }
                    }

                    // A value of -1 or an undefined id adds no row, but the scan still moves on.
                    if (Enum.IsDefined(typeof (RTUModuleType), modType))
                    {
                        var type = (RTUModuleType) modType;
                        string name = _project.CompClass.GetLongName(type);
                        if (type == RTUModuleType.MC30)
                        {
                            // MC30 and MC31 have changed the name and type from MC30 to MC30-MC31, so adjust the name
                            
                            name = ToolboxApplication.Brand.MC30MC31;
                        }

                        // mc30SwVersion fills the version column for every module type.
                        AddModuleViewRow(Convert.ToInt32(_tempSlotNo), name, _project.CompClass.GetCompDesc(type), type, mc30Ver);
                        DataGridViewColumn column = ModuleView.Columns["ModSlot"];

                        if (column != null)
                        {
                            // Sorting after each added row keeps slot order, using the numeric
                            // comparison in ModuleViewSortCompare.
                            ModuleView.Sort(column, ListSortDirection.Ascending);
                        }

                        if (ModuleView.Rows.Count > 0)
                        {
                            ModuleView.Rows[0].Selected = true;
                        }
                    }
                }
                else
                {
                    CommsError();
                }
            }
            else
            {
                CommsError();
            }

            // A deferred tab change ends the scan early. StopModuleViewUpdate runs before
            // SelectTab, so the online flag is already clear when Selecting fires again.
            if (_toSelectTabPage != null)
            {
                StopModuleViewUpdate();
                tabControl1.SelectTab(_toSelectTabPage);
            }
            else
            {
                // The text uses _tempSlotNo + 1 before the increment; e.g. after slot 4 it reads
                // Retrieving slot 5, and slot 5 is requested next.
                txtModDesc.Text = "Retrieving slot " + (_tempSlotNo + 1);
                _tempSlotNo += 1;

                // Past the last slot, e.g. after slot 2 on a LiteRTU, the scan stops.
                if (_tempSlotNo > numMods)
                {
                    StopModuleViewUpdate();
                }
                else
                {
                    if (!_kfInit.KFProt.ReqModuleInfo(_tempSlotNo / 16, _tempSlotNo % 16))
                    {
                        CommsError();
                    }
                }
            }
        }

        /// <summary>
        /// Clock reply: clears the online flag and always requests status again, which refreshes
        /// the shown RTU time and keeps the Date &amp; Time polling going.
        /// </summary>
        private void ProcessRTUClockResponse(KFResponseEventArgs ex)
        {
            _onlineState = false;

            if ((ex.CommResult == RxResult.NoError) && (ex.KFProtocolResult == KFResult.KF_OK))
            {
                ToolboxApplication.RootForm.RtuCommState = CommState.Connected;
            }
            else
            {
                CommsError();
            }
            RefreshRTUStatusData();
        }

        /// <summary>
        /// Fills the General fields and the RTU time labels, then opens a deferred tab or continues
        /// by current tab. On General it fetches the patches file. On Date &amp; Time it sends a
        /// pending clock set or, after 500 ms, requests status again, so the RTU time keeps
        /// updating while that tab is open. Other tabs end the chain.
        /// </summary>
        private void ProcessRTUStatusResponse(KFStatusEventArgs ex)
        {
            _logger.Debug("Received RTU status");
            _onlineState = false;
            btnRefreshRTUStatus.Enabled = true;
            btnModDetails.Enabled = true;

            if ((ex.CommResult == RxResult.NoError) && (ex.KFProtocolResult == KFResult.KF_OK))
            {
                ToolboxApplication.RootForm.CommunicatingToRTU = true;
                ToolboxApplication.RootForm.RtuCommState = CommState.Connected;
                _timeZoneEnabled = ex.TimeZoneEnabled;
                _timeZone = ex.TimeZone;
                _rtuTime = ex.RTUTime;

                var dtt = new UpdatimeDateTimeText(_timeZoneEnabled, _timeZone, _rtuTime);

                currentRtuTimelabel.Text = dtt.GetRtuCurrentTimeTxt();
                timeZoneLabel.Text = dtt.GetRtuTimeZoneTxt();
                txtRtuAddress.Text = ex.InitiatingRTU.ToString(CultureInfo.InvariantCulture);
                txtBuildNum.Text = ex.FirmwareVersion.ToString(CultureInfo.InvariantCulture);
                txtRAM.Text = ex.RAMSize.ToString(CultureInfo.InvariantCulture);
                txtFlash.Text = ex.FlashSize.ToString(CultureInfo.InvariantCulture);
                txtUserFlash.Text = ex.UserFlashFree.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                CommsError();
            }

            if (_toSelectTabPage != null)
            {
                tabControl1.SelectTab(_toSelectTabPage);
            }
            else
            {
                switch (tabControl1.SelectedTab.Name)
                {
                    case "tabGeneral":
                        RequestPatches();
                        break;
                    case "tabRealTime":
                        if (_setRTUClock)
                        {
                            SetRTUDateTime(_dtNewRTUTime);
                        }
                        else
                        {
                            // The sleep blocks the UI thread for 500 ms between polls.
                            Thread.Sleep(500);
                            RefreshRTUStatusData();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Any tab change cancels statistics. While a request is outstanding, the change is
        /// cancelled and remembered for the reply handlers to apply. Otherwise General and Modules
        /// fetch automatically only on the first visit, and Date &amp; Time requests status on
        /// every visit.
        /// </summary>
        private void TabControl1Selecting(object sender, TabControlCancelEventArgs e)
        {
            multiRtuStatsControl.Cancel();

            if (_onlineState)
            {
                e.Cancel = true;
                _toSelectTabPage = e.TabPage;
            }
            else
            {
                _toSelectTabPage = null;

                if (_kfInit.KFInitialized)
                {
                    switch (e.TabPage.Name)
                    {
                        case "tabGeneral":
                            if (!_statusRequested)
                            {
                                _statusRequested = true;
                                RefreshRTUStatusData();
                            }
                            break;
                        case "tabRealTime":
                            {
                                RefreshRTUStatusData();
                                var dtt = new UpdatimeDateTimeText(_timeZoneEnabled, _timeZone, _rtuTime);
                                // Setting the picker raises ValueChanged, which checks Custom
                                // Time, so Current PC Time is checked again afterwards.
                                dtRTUTime.Value = dtt.GetRtuCurrentTime();
                                radioCurrentPCTime.Checked = true;
                            }
                            break;
                        case "tabModule":
                            if (!_modulesRequested)
                            {
                                _modulesRequested = true;
                                RefreshModData();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the PC clock each second: as UTC with the PC's zone when the RTU has a zone,
        /// otherwise as plain local time.
        /// </summary>
        private void secondsTimer_Tick(object sender, EventArgs e)
        {
            UpdatimeDateTimeText dt;
            if (_timeZoneEnabled)
            {
                dt = new UpdatimeDateTimeText(_timeZoneEnabled, _pcZoneMinutes, DateTime.Now.ToUniversalTime());
            }
            else
            {
                dt = new UpdatimeDateTimeText(false, _pcZoneMinutes, DateTime.Now);
            }
            currentPcTime.Text = dt.GetRtuCurrentTimeTxt();
        }

        private void radioCurrentPCTime_CheckedChanged(object sender, EventArgs e)
        {
            btnSetRTUClock.Text = "Set RTU to PC Time";
        }

        private void radioCustomTime_CheckedChanged(object sender, EventArgs e)
        {
            btnSetRTUClock.Text = "Set RTU to Custom Time";
        }

        /// <summary>
        /// Any change to the picker, including one made in code, switches to Custom Time.
        /// </summary>
        private void dtRTUTime_ValueChanged(object sender, EventArgs e)
        {
            btnSetRTUClock.Text = "Set RTU to Custom Time";
            radioCustomTime.Checked = true;
        }

        private void dtRTUTime_MouseEnter(object sender, EventArgs e)
        {
            btnSetRTUClock.Text = "Set RTU to Custom Time";
            radioCustomTime.Checked = true;
        }

        /// <summary>
        /// Clicking the picker also selects Custom Time, even when the value stays the same.
        /// </summary>
        private void dtRTUTime_MouseDown(object sender, MouseEventArgs e)
        {
            btnSetRTUClock.Text = "Set RTU to Custom Time";
            radioCustomTime.Checked = true;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Delegate types used with BeginInvoke to run reply processing on the UI thread.
        /// </summary>
        private delegate void RegModInfoDelegate(KFReqModuleInfoEventArgs e);

        private delegate void RegRTUStatusDelegate(KFStatusEventArgs e);

        private delegate void SetRTUClockDelegate(KFResponseEventArgs e);

        #endregion
    }
}
