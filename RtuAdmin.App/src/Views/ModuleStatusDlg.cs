/*
 * Asks the RTU over the Kingfisher protocol for information about one slot, waits for the reply,
 * and then fills its panel with a diagnostic control picked by RTU type and module type. The
 * constructor subscribes to the response event, sends the request, and then polls DialogStatus
 * while ReqModInfoProc sets it from the reply. Unless the reply marks the dialog Initialized, the
 * handler is removed again. CustomizeConfTab then builds the control for CP30 or G30 RTUs. Closing
 * the form removes the handler and disposes that control.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NLog;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.DiagControls;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Module status form.
    /// </summary>
    public class ModuleStatusDlg : Form
    {
        /// <summary>
        /// KingFish interface
        /// </summary>
        private readonly KfInitialiser _kfInit;

        /// <summary>
        /// Module type
        /// </summary>        
        private readonly RTUModuleType _modType;

        /// <summary>
        /// Module passed unchanged to every diagnostic control built here.
        /// </summary>
        private readonly Module _module;

        /// <summary>
        /// Used to find the module's parameter rows in the project; 0 skips that lookup.
        /// </summary>
        private readonly int _moduleId;

        /// <summary>
        /// Toolbox projec reference for access the common project data
        /// </summary>
        private readonly ToolboxProject _project;
        
        /// <summary>
        /// RTU type
        /// </summary>        
        private readonly RtuTypes _rtuType;

        /// <summary>
        /// Selected slot number
        /// </summary>
        private readonly int _slotNo;

        /// <summary>
        /// Module information from RTU
        /// </summary>
        public KFReqModuleInfoEventArgs ModuleInfo;

        /// <summary>
        /// The diagnostic control placed in basePanel, kept so UnsubscribeEvents can dispose it.
        /// </summary>
        private DiagCtrl _statusCtrl;

        private readonly IContainer components;
        private Panel basePanel;
        private Button closeButton;

        /// <summary>
        /// Dialog state
        /// </summary>
        public ModuleStatusDialogState DialogStatus = ModuleStatusDialogState.Initializing;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ModuleStatusDlg(ToolboxProject project, RtuTypes rtuType, RTUModuleType modType, int slotNo,
            KfInitialiser kfInit, int moduleId, Module mod)
        {
            _project = project;
            _rtuType = rtuType;
            _modType = modType;
            _slotNo = slotNo;
            _kfInit = kfInit;
            _moduleId = moduleId;
            _module = mod;

            InitializeComponent();

            // Runs after InitializeComponent, so the executable's icon replaces the icon loaded
            // from resources.
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            var isCard = Module.IsCard(_rtuType, _modType);
            var type = "";
            var typeText = "";
            var typeName = "";
            // Without a project the type name stays empty, so the title begins with " Card" or "
            // Module".
            if (_project != null)
            {
                typeName = _project.CompClass.GetName(_modType);
            }
            if (isCard)
            {
                type = " Card";
                typeText = typeName + type + " Status";
            }
            else
            {
                type = " Module";
                // The slot is shown one-based: typeName "AI4" with _slotNo 2 gives "AI4 Module
                // Status - Slot 3".
                typeText = typeName + type + " Status" + " - Slot " + (_slotNo + 1);
            }
            Text = typeText;

            // Subscribed before the request is sent so that an early response still reaches
            // ReqModInfoProc.
            SubscribeEvents();

            // The slot is split into a group of 16 and a position within it, e.g. slot 35 is sent
            // as 2 and 3. The request is only sent when both _kfInit and KFProt exist, and a false
            // return counts as a connection error.
            if (_kfInit == null || _kfInit.KFProt == null || _kfInit.KFProt.ReqModuleInfo(_slotNo/16, _slotNo%16) == false)
            {
                DialogStatus = ModuleStatusDialogState.ConnectionError;
            }
            else
            {
                // Waits at most 100 × 100 ms (about 10 s) and stops early once ReqModInfoProc
                // changes the state. Because this blocks the constructing thread, the state only
                // changes during the wait if the response event is raised on another thread. On
                // timeout the state stays Initializing.
                for (var i = 0; DialogStatus == ModuleStatusDialogState.Initializing && i < 100; i++)
                {
                    Thread.Sleep(100);
                }
            }

            // Timeout, ConnectionError and ModuleCheckError all remove the handler here;
            // _statusCtrl is still null at this point, so nothing is disposed.
            if (DialogStatus != ModuleStatusDialogState.Initialized)
            {
                UnsubscribeEvents();
            }

            // The diagnostic control is built whatever DialogStatus ended up as.
            CustomizeConfTab();
        }

        /// <summary>
        /// Maps each CP30 module type to its diagnostic control; any other type leaves the panel
        /// empty. The MC30 family also receives ModuleInfo, which is null if no response arrived.
        /// </summary>
        private void ConfTabCP30()
        {
            var pointType = ModulePointsFactory.GetModulePointTypes(_rtuType, _modType);

            DiagCtrl ctrl = null;
            switch (_modType)
            {
                case RTUModuleType.ModAI4: // AI4
                    ctrl = new DiagCtrl_AI4(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModAI10I: // AI10I
                    ctrl = new DiagCtrl_AI10(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModAO2: // AO2
                    ctrl = new DiagCtrl_AO2(_kfInit, _slotNo, pointType, _module);
                    break;
                case RTUModuleType.ModAO3: // AO3
                    ctrl = new DiagCtrl_AO3(_kfInit, _slotNo, pointType, _module);
                    break;
                case RTUModuleType.ModDI10: // DI10
                    ctrl = new DiagCtrl_DI10(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModDI5I:
                case RTUModuleType.ModDI5IP:
                    ctrl = new DiagCtrl_DI5(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModDO1:
                    ctrl = new DiagCtrl_DO1(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModDO5I: // DO5
                    ctrl = new DiagCtrl_DO5(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModIO2:
                    ctrl = new DiagCtrl_IO2(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModIO3:
                    ctrl = new DiagCtrl_IO3(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModIO4:
                    ctrl = new DiagCtrl_IO4(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModIO5I:
                    ctrl = new DiagCtrl_IO5(_kfInit, _slotNo, pointType, _module);
                    break;

                case RTUModuleType.ModMAC30:
                case RTUModuleType.ModMC30:
                case RTUModuleType.ModMC31DI:
                    ctrl = new DiagCtrl_MC30(_kfInit, _slotNo, pointType, _module, ModuleInfo);
                    break;

                case RTUModuleType.ModPS21:
                    ctrl = new DiagCtrl_PS21(_kfInit, _slotNo, pointType, _module);
                    break;
            }


            if (ctrl != null)
            {
                // Dock Fill overrides this location and size once the control sits in basePanel.
                ctrl.Location = new Point(10, 10);
                ctrl.Size = new Size(394, 408);
                ctrl.TabIndex = 0;
                ctrl.Name = "diagCtrlTab";
                ctrl.Dock = DockStyle.Fill;
                basePanel.Controls.Add(ctrl);
                _statusCtrl = ctrl;
            }
        }

        /// <summary>
        /// Maps G30 module types to their controls. The MX variants also get the output-mode
        /// configuration, which the "as" cast turns into null when none is found.
        /// </summary>
        private void ConfTabG30()
        {
            var pointType = ModulePointsFactory.GetModulePointTypes(_rtuType, _modType);
            DiagCtrl ctrl = null;
            switch (_modType)
            {
                case RTUModuleType.G30ModMX2:
                    ctrl = new G30SA.DiagControlsG30.DiagCtrl_MX2(_kfInit, _slotNo, pointType,  GetModuleConfigData() as MXConfigData, _module);
                    break;
                case RTUModuleType.G30ModMX3:
                    ctrl = new G30SA.DiagControlsG30.DiagCtrl_MX3(_kfInit, _slotNo, pointType, GetModuleConfigData() as MXConfigData, _module);
                    break;
                case RTUModuleType.G30ModMX4:
                    ctrl = new G30SA.DiagControlsG30.DiagCtrl_MX4(_kfInit, _slotNo, pointType, GetModuleConfigData() as MXConfigData, _module);
                    break;
                case RTUModuleType.G30ModACR:
                    ctrl = new G30SA.DiagControlsG30.DiagCtrl_ACR(_kfInit, _slotNo, pointType, _module);
                    break;
                case RTUModuleType.G30ModDCR:
                    ctrl = new G30SA.DiagControlsG30.DiagCtrl_DCR(_kfInit, _slotNo, pointType, _module);
                    break;
                case RTUModuleType.G30ModDCU:
                    ctrl = new G30SA.DiagControlsG30.DiagCtrl_DCU(_kfInit, _slotNo, pointType, _module);
                    break;
            }


            if(ctrl != null)
            {
                ctrl.Location = new Point(10, 10);
                ctrl.Size = new Size(394, 408);
                ctrl.TabIndex = 0;
                ctrl.Name = "diagCtrlTab";
                ctrl.Dock = DockStyle.Fill;
                basePanel.Controls.Add(ctrl);
                _statusCtrl = ctrl;
            }
        }

        /// <summary>
        /// RTU types other than CP30 and G30 get no diagnostic control.
        /// </summary>
        private void CustomizeConfTab()
        {
            switch(_rtuType)
            {
                case RtuTypes.CP30:
                    ConfTabCP30();
                    break;
                case RtuTypes.G30:
                    ConfTabG30();
                    break;
            }
        }

        /// <summary>
        /// Reads the S_OutputMode parameter for MX2, MX3 and MX4 modules. For _moduleId 12 the
        /// filter is "ID = 12 AND Name = 'S_OutputMode'", and the first matching row's Val builds
        /// the MXConfigData. It returns null for other types, for _moduleId 0, without a project,
        /// or when no row matches.
        /// </summary>
        private ModConfigData GetModuleConfigData()
        {
            ModConfigData configData = null;
            switch (_modType)
            {
                case RTUModuleType.G30ModMX2:
                case RTUModuleType.G30ModMX3:
                case RTUModuleType.G30ModMX4:
                    {
                        if(_moduleId != 0 && _project != null)
                        {
                            string filter = "ID = " + _moduleId + " AND Name = 'S_OutputMode'";
                            DataRow[] outputModeParams = _project.Modules.ParamTable.Select(filter);
                            if (outputModeParams.Length > 0)
                                configData = new MXConfigData(outputModeParams[0]["Val"].ToString());
                        }                                                
                    }
                    break;
            }

            return configData;
        }

        /// <summary>
        /// Removes the response handler and disposes the diagnostic control as the form closes.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            UnsubscribeEvents();
        }

        private void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            OpenHelp();
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

        /// <summary>
        /// Help from both the title-bar button and F1 opens through the application's root form.
        /// </summary>
        private void OpenHelp()
        {
            ToolboxApplication.RootForm.OpenHelp();
        }

        private void ReqModInfoProc(object obj, KFReqModuleInfoEventArgs ex)
        {
            // Stored before any checks, so ModuleInfo also holds failed or mismatched replies.
            ModuleInfo = ex;

            // If the request is successful then make sure that it is received from the selected module
            if (ex.CommResult == RxResult.Ok && ex.KFProtocolResult == KFResult.Response)
            {
                var module = ex.Module;
                if (module != null)
                {
                    int modType;
                    // CP30 card IDs compare directly with RTUModuleType; other RTUs are offset by
                    // 100, so cardID 5 compares as 105.
                    if (_rtuType == RtuTypes.CP30)
                    {
                        modType = module.cardID;
                    }
                    else
                    {
                        modType = module.cardID + 100;
                    }

                    // Root module (RTU)
                    if (modType == (int) RTUModuleType.ModMC30 && _modType == RTUModuleType.ModMAC30 ||
                        modType == (int) _modType)
                    {
                        DialogStatus = ModuleStatusDialogState.Initialized;
                    }
                        // Invalid type of the root module  
                    else
                    {
                        DialogStatus = ModuleStatusDialogState.ModuleCheckError;
                    }
                }
                    // Unable to request from selected module
                else
                {
                    // A successful reply without module data is treated the same as a type
                    // mismatch.
                    DialogStatus = ModuleStatusDialogState.ModuleCheckError;
                }
            }
                // Connection error
            else
            {
                DialogStatus = ModuleStatusDialogState.ConnectionError;
            }
        }

        /// <summary>
        /// The handler is attached only when the Kingfisher interface reports itself initialized.
        /// </summary>
        private void SubscribeEvents()
        {
            // Request module info
            if (_kfInit != null && _kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFReqModuleInfoResponse += ReqModInfoProc;
            }
        }

        /// <summary>
        /// Removes the handler and disposes the diagnostic control, both only while the interface
        /// reports itself initialized.
        /// </summary>
        private void UnsubscribeEvents()
        {
            if (_kfInit != null && _kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFReqModuleInfoResponse -= ReqModInfoProc;
                if (_statusCtrl != null)
                {
                    _statusCtrl.Dispose();
                }
            }
        }

        /// <summary>
        /// closeButton is also the form's CancelButton, so Escape closes the dialog the same way.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only forwards to the base class; closing cleanup is in OnFormClosing and
        /// UnsubscribeEvents.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components, if any, before the base form releases its own
            // resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed-size, top-most dialog: a panel sized 394×408 to match the diagnostic
        /// control, and a Close button below it. The title and icon set here are replaced by the
        /// constructor.
        /// </summary>
        protected void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof (ModuleStatusDlg));
            closeButton = new Button();
            basePanel = new Panel();
            SuspendLayout();

            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Location = new Point(328, 424);
            closeButton.Name = "closeButton";
            closeButton.Size = new Size(75, 23);
            closeButton.TabIndex = 7;
            closeButton.Text = "Close";
            closeButton.Click += closeButton_Click;

            basePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            basePanel.Location = new Point(8, 8);
            basePanel.Margin = new Padding(2);
            basePanel.Name = "basePanel";
            basePanel.Size = new Size(394, 408);
            basePanel.TabIndex = 8;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = closeButton;
            ClientSize = new Size(404, 451);
            Controls.Add(basePanel);
            Controls.Add(closeButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon) resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ModuleStatusDlg";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Module Status";
            TopMost = true;
            ResumeLayout(false);
        }
    }
}
