/*
 * Edits an RTU module, or adds a new one, in a tabbed dialog and leaves the chosen type, slot and
 * settings in its public fields when OK is pressed. The constructor sets a restore point on the
 * legacy interop layer before anything else runs, and OnClosed either discards that point on OK or
 * pops it back, so every port and protocol change made while the dialog is open is kept or rolled
 * back as one unit. CustomInitialize fills the type and slot lists; for an existing module it also
 * builds the Ports tab through a PortListViewPresenter, a per-type configuration tab and, for
 * modules with real analog points, a Scaling tab. The port buttons open dialogs from the port
 * config factory, then update the grid, the legacy layer and the HART protocol entry.
 * RefreshModuleData and RefreshModuleSettingsData read the same per-type controls that
 * CustomizeConfTab created, so those switches must be kept in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.DiagControls;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.IoScaling;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views.Ports;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Class ModuleConfigDlg.
    /// </summary>
    public partial class ModuleConfigDlg : ConfigDialogBase
    {
        /// <summary>
        /// The module description
        /// </summary>
        public string ModuleDescription;

        /// <summary>
        /// The module name
        /// </summary>
        public string ModuleName;

        /// <summary>
        /// The module number
        /// </summary>
        public int ModuleNumber;

        /// <summary>
        /// The module settings
        /// </summary>
        public SettingsDictionary ModuleSettings;

        /// <summary>
        /// The module slot id
        /// </summary>
        public int ModuleSlotID;

        /// <summary>
        /// The module type
        /// </summary>
        public RTUModuleType ModuleType;
        protected readonly Module Module;
        protected readonly ToolboxProject Project;
        /// <summary>
        /// True when adding a new module; in that mode no Ports or configuration tab is built and
        /// the module settings are not collected.
        /// </summary>
        protected readonly bool _createNew;
        /// <summary>
        /// Rows giving ComponentType, ComponentID and a zero-based SlotNumber for the RTU's
        /// modules; used to count CP30 modules, find the current slot and hide slots that are
        /// already taken.
        /// </summary>
        protected readonly DataTable _dtRtuModules;
        protected readonly Rtu _rtu;
        /// <summary>
        /// Primary configuration control, set only by MakeConfigTab; RefreshModuleSettingsData
        /// casts it to the control type that CustomizeConfTab creates for the module type.
        /// </summary>
        protected UserControl _configCtrl;
        /// <summary>
        /// Secondary control, set only for GeneralDI in developer mode, where it writes its values
        /// into the same dictionary as the primary control.
        /// </summary>
        protected UserControl _configCtrl2;
        protected UserControl _configCtrl3;
        protected UserControl _configCtrl4;
        protected UserControl _configCtrl5;
        private readonly ILegacyEntitiesInterop _legacyInterop;
        private readonly ILogger _logger;
        private readonly ModuleCollection _modules;
        private readonly IOwningWindow _parentView;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        /// <summary>
        /// Processor of the RTU; stays 0 when no RTU is passed in. It scopes settings, protocols
        /// and port lookups.
        /// </summary>
        private readonly int _processorId;
        private readonly bool _readOnly;
        /// <summary>
        /// Number of port types the component class lists for this module type; RefreshPortButtons
        /// compares the count of distinct card slots in the grid against it.
        /// </summary>
        private int _maxNumberOfPorts;
        private PortListViewPresenter _portListViewPresenter;
        /// <summary>
        /// Set when SetupSlotCombo last used CP30 slot stepping, so that switching the type away
        /// from CP30 rebuilds the slot list with the normal one-step numbering.
        /// </summary>
        private bool _previouslyCp30;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleConfigDlg" /> class.
        /// </summary>
        /// <param name="createNew">if set to <c>true</c> [create new].</param>
        /// <param name="mod">The module.</param>
        /// <param name="rtu">The RTU.</param>
        /// <param name="project">The project.</param>
        /// <param name="dtRtuModules">The dt RTU modules.</param>
        /// <param name="readOnly">if set to <c>true</c> [read only].</param>
        public ModuleConfigDlg(IOwningWindow parentView, bool createNew, Module mod, Rtu rtu, ToolboxProject project,
            DataTable dtRtuModules, bool readOnly, PortConfigDialogFactory portConfigDialogFactory, ILegacyEntitiesInterop legacyInterop, ModuleCollection modules, ILogger logger, IAccessControl accessController)
            : base(accessController)
        {
            // The fields are all stored before the restore point is taken and before
            // CustomInitialize, which reads most of them.
            _parentView = parentView;
            Module = mod;
            _createNew = createNew;
            _rtu = rtu;
            if (_rtu != null)
            {
                _processorId = _rtu.ProcessorId;
            }
            Project = project;
            _dtRtuModules = dtRtuModules;
            _readOnly = readOnly;
            _portConfigDialogFactory = portConfigDialogFactory;
            _legacyInterop = legacyInterop;
            _logger = logger;
            _modules = modules;

            // Taken before any control or port is touched, so that OnClosed can undo every legacy
            // change made while the dialog is open.
            _legacyInterop.SetRestorePoint();

            InitializeComponent();

            // Handlers are attached before CustomInitialize, so the selections it makes already
            // fire them: setting the type index updates the description, and setting the slot
            // index rewrites SlotNumber on every port the presenter has put into the grid.
            moduleSlotCombo.SelectedIndexChanged += moduleSlotCombo_SelectedIndexChanged;
            moduleTypeCombo.SelectedIndexChanged += ModuleTypeComboSelectedIndexChanged;
            PortsView.MouseDoubleClick += PortsViewMouseDoubleClick;
            PortsView.SelectionChanged += PortsViewSelectionChanged;

            btnRemovePort.Click += BtnRemovePortClick;
            btnAddPort.Click += BtnAddPortClick;
            btnEditPort.Click += BtnEditPortClick;
            okButton.Click += OkButtonClick;
            HelpButtonClicked += BtnConfigDlgHelpClicked;
            HelpRequested += ConfigDlgHelpRequested;
            // Must be assigned before CustomInitialize, which checks the UnlockConfiguration
            // permission for an existing module.
            _accessController = accessController;
            CustomInitialize();

            // Runs after CustomInitialize because that is where ReadOnlyMode gets its value for an
            // existing module.
            okButton.Enabled = !ReadOnlyMode && !_readOnly;
            Closed += OnClosed;
        }

        // design time only ctor 
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed. Suppression is OK here."), System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected ModuleConfigDlg()
        {
            // Only builds the controls; no fields are set, so none of the dialog logic can run on
            // this instance.
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new list from the PortData cell of each grid row, in the grid's current order,
        /// every time it is read.
        /// </summary>
        public List<IPortData> Ports
        {
            get { return GetModulePortData(); }
        }

        /// <summary>
        /// Hands the dialog's OK button to ConfigDialogBase.
        /// </summary>
        protected override Button OkButton
        {
            get { return okButton; }
        }

        protected IAccessControl _accessController { get; private set; }

        /// <summary>
        /// Utilities specific to derived dialogs.
        /// </summary>
        protected virtual void CustomInitialize()
        {
            // The designer icon is replaced with the icon of the running executable.
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            // The Ports tab is taken out here and only added back by CustomizePortsTab for an
            // existing module that has ports.
            tabControl1.Controls.Remove(PortsTab);
            // Counts CP30 modules already on the RTU so the type list can stop offering a further
            // CP30 once two exist.
            int NoMains = 0;
            foreach (DataRow R in _dtRtuModules.Rows)
                if (Convert.ToInt32(R["ComponentType"]) == (int)RTUModuleType.CP30)
                    NoMains++;

            LinkedList<DataRow> newRows = Project.CompClass.GetDisplayableRows(RtuTypes.DNP3);
            // Each displayable DNP3 component becomes one ModData entry. The CP30 entry is dropped
            // only when creating and two CP30 modules exist; for example NoMains = 2 with
            // _createNew true hides it, while editing always shows it.
            foreach (DataRow R in newRows)
            {
                RTUModuleType ModType = ComponentClass.ModuleType(R);
                ComponentClass.RtuType(R);
                string LongName = ComponentClass.LongName(R);
                string Desc = ComponentClass.Description(R);

                //this If structure added in build 75 to allow no more than 2 processors on a CP30 module
                if (!_createNew || ModType != RTUModuleType.CP30 || NoMains < 2)
                {
                    ModData mmd = new ModData(ModType, LongName, Desc);
                    moduleTypeCombo.Items.Add(mmd);
                }
            }

            // Slots are shown one-based, while SlotNumber in the table is zero-based, so a stored
            // 3 is shown as "4".
            int curSlot = 0;
            if (!_createNew)
            {
                // Existing Module Edit
                string Title = "";
                if (Module.IsCard())
                    Title = "Edit Card";
                else
                    Title = "Edit Module";
                Text = Title;

                string filter = "ComponentID = " + Module.Id;
                // Expects the module's own row to be present in the module table; its SlotNumber
                // gives the slot to preselect.
                DataRow[] dr = _dtRtuModules.Select(filter);
                curSlot = Convert.ToInt32(dr[0]["SlotNumber"]) + 1;

                // A local variable, not the public ModuleName field; it holds the long name the
                // type entry is matched against.
                string ModuleName = Project.CompClass.GetLongName(Module.Type);
                // Exact text match; the type cannot be changed afterwards, only the slot and the
                // per-type settings.
                moduleTypeCombo.SelectedIndex = moduleTypeCombo.FindStringExact(ModuleName);
                moduleTypeCombo.Enabled = false;
                // Ports is added before the configuration tab, so the tabs appear as General,
                // Ports, then the configuration tabs.
                CustomizePortsTab();
                CustomizeConfTab();
                // Read-only comes from the permission check only in the edit path; a new module
                // keeps the base class's value.
                ReadOnlyMode = !_accessController.HasPermission(PermissionID.UnlockConfiguration);
                if (ReadOnlyMode)
                {
                    Text += " (Read Only)";
                }
            }
            else
            {
                // New Module
                moduleTypeCombo.SelectedIndex = 0;
                moduleTypeCombo.Select();
                curSlot = 0;
            }
            // Run after the type is chosen, because the slot numbering depends on whether the
            // selected type is CP30.
            SetupSlotCombo(curSlot);

            if (moduleTypeCombo.SelectedIndex > -1)
            {
                ModData mod = (ModData)moduleTypeCombo.Items[moduleTypeCombo.SelectedIndex];
                moduleDescriptionLabel.Text = mod.Desc;
            }
            else
            {
                moduleDescriptionLabel.Text = "";
            }
            // The Scaling tab is removed and added back last, and only for an existing module
            // other than TRIO_PS11 that has at least one real analog offset.
            if (tabControl1.TabPages.Contains(ioScalingTab))
                tabControl1.TabPages.Remove(ioScalingTab);
            if (Module != null && !_createNew && Module.Type != RTUModuleType.TRIO_PS11 && Module.ModPoints.RealAnalogOffsets.Count > 0)
            {
                // Real Analog IO scalings
                ioScalingModuleControl.Setup(Module);
                tabControl1.TabPages.Add(ioScalingTab);
            }            
        }

        /// <summary>
        /// Chooses a configuration control for the module type; types that leave ctrl null get no
        /// configuration tab.
        /// </summary>
        protected virtual void CustomizeConfTab()
        {
            UserControl ctrl = null; // primary configuration controller
            string primaryTabName = "Configuration";
            SettingsDictionary ModSettings = GetModuleSettings(Module.Id);
            _configCtrl2 = null; // secondary configuration controller
            string ctrl2TabName = null;

            switch (Module.Type)
            {
                case RTUModuleType.GeneralAI:
                    ctrl = new ConfigCtrl_AI4(_parentView, ModSettings, _processorId);
                    break;
                case RTUModuleType.GeneralLLAI:
                    ctrl = new ConfigCtrl_AI10(ModSettings, _processorId);
                    break;
                case RTUModuleType.PCM:
                case RTUModuleType.TRIO_PCM:
                    ctrl = null;
                    break;
                case RTUModuleType.CP30:
                    // A CP30 only gets its Advanced control when the RTU has several processors
                    // and is not mirrored; RefreshModuleSettingsData checks _configCtrl for null
                    // for this reason.
                    if (_rtu.HasMultipleProcessors && !_rtu.IsMirrored)
                    {
                        ctrl = new ConfigCtrl_CP30(Module, ModSettings, _processorId);
                        primaryTabName = "Advanced";
                    }
                    else
                    {
                        ctrl = null;
                    }
                    break;
                case RTUModuleType.GeneralDI:
                    ctrl = new ConfigCtrl_DI10(ModSettings, _processorId);
                    // In developer mode a DI module gets an extra Advanced tab that shares the
                    // settings dictionary with the main control.
                    if (ToolboxApplication.ShowDeveloper)
                    {
                        _configCtrl2 = new ConfigCtrl_AdvancedDI(ModSettings, _processorId);
                        ctrl2TabName = "Advanced";
                    }
                    break;
                case RTUModuleType.GeneralDIDict:
                    // Outside developer mode a GeneralDIDict module has no configuration tab at
                    // all.
                    if (ToolboxApplication.ShowDeveloper)
                    {
                        ctrl = new ConfigCtrl_AdvancedDI(ModSettings, _processorId);
                        primaryTabName = "Advanced";
                    }
                    break;
                case RTUModuleType.TRIO_HCM:
                    ctrl = null;
                    break;
                case RTUModuleType.GeneralDO:
                    ctrl = new ConfigCtrl_IODO(ModSettings, _processorId);
                    break;
                case RTUModuleType.GeneralBIO:
                    ctrl = new ConfigCtrl_IODO(ModSettings, _processorId);
                    break;
                case RTUModuleType.GeneralCounter:
                case RTUModuleType.TRIO_CI6E:
                case RTUModuleType.TRIO_PI6E:
                case RTUModuleType.GeneralCounterWithAnalogDiag:
                    ctrl = new ConfigCtrl_IODO(ModSettings, _processorId);
                    break;
                case RTUModuleType.TRIO_PS11:
                    ctrl = new ConfigCtrl_PS11(ModSettings, _processorId);
                    break;
                default:
                    // Only _configCtrl is cleared here; ctrl is already null, so no tab is made.
                    _configCtrl = null;
                    break;
            }

            if (ctrl != null)
            {
                // Also records the control in _configCtrl, which RefreshModuleSettingsData later
                // reads.
                MakeConfigTab(ctrl, Module.Name, primaryTabName);
            }

            if (_configCtrl2 != null)
            {
                MakeTab(_configCtrl2, ctrl2TabName, 2);
            }
        }

        /// <summary>
        /// Shows the Ports tab only for an existing module whose type has port types, skipping a
        /// processor whose redundancy level differs from the project's when the RTU has several
        /// processors.
        /// </summary>
        protected void CustomizePortsTab()
        {
            List<RTUPortType> ports = Project.CompClass.GetCompPortTypesList(Module.Type);
            if (ports.Count == 0)
            {
                return;
            }
            if (Module.IsProcessor() && Module.ProcessorRedundancy() != Project.RedundLevel && _rtu.HasMultipleProcessors)
            {
                return; // skipping displaying ports for the CP30 which currently has no processor of this type
            }
            if (this._createNew)
            {
                return;
            }

            // The tab is added at the end, and the presenter fills PortsView from the module
            // before the buttons are set.
            _maxNumberOfPorts = ports.Count;
            tabControl1.Controls.Add(PortsTab);
            _portListViewPresenter = new PortListViewPresenter(PortsView, Module, moduleSlotCombo, Project, _legacyInterop, _logger);
            _portListViewPresenter.InitDataGridView();
            RefreshPortButtons();
        }

        /// <summary>
        /// Builds a settings dictionary from every ParamTable row whose ID matches. When two rows
        /// share a name, the first one Select returns is kept; for example rows "Mode"=1 then
        /// "Mode"=2 give Mode = 1.
        /// </summary>
        protected SettingsDictionary GetModuleSettings(int CompID)
        {
            SettingsDictionary ModSettings = new SettingsDictionary(_processorId);

            string filter = "ID = " + CompID;
            DataRow[] rows = Project.Modules.ParamTable.Select(filter);

            foreach (DataRow Row in rows)
            {
                string Key = Row["Name"].ToString();
                string Value = Row["Val"].ToString();

                if (!ModSettings.ContainsExactKey(Key))
                {
                    ModSettings.Add(Key, Value);
                }
            }

            return ModSettings;
        }

        /// <summary>
        /// The control fills a new page and the page is appended after the existing tabs; index
        /// only sets the page's TabIndex, not its position.
        /// </summary>
        protected void MakeTab(Control ctrl, string name, int index)
        {
            ctrl.Location = new Point(0, 0);
            ctrl.Size = new Size(385, 380);
            ctrl.TabIndex = 0;

            // Tab page holding configuration controller
            TabPage tabPage = new TabPage();

            tabPage.SuspendLayout();
            tabPage.Controls.Add(ctrl);
            tabPage.Location = new Point(4, 22);
            tabPage.Name = "Tab_" + name;
            tabPage.Size = new Size(386, 382);
            tabPage.TabIndex = index;
            tabPage.Text = name;
            tabPage.UseVisualStyleBackColor = true;
            tabPage.ResumeLayout();

            tabControl1.Controls.Add(tabPage);
        }

        /// <summary>
        /// Maps the module type to a help topic; a null module and any type not listed fall back to
        /// ModuleConfiguration, and the topic is shown from the user guide file.
        /// </summary>
        protected virtual void OpenHelp()
        {
            HelpTopics Topic = HelpTopics.None;
            if (Module == null)
            {
                Topic = HelpTopics.ModuleConfiguration;
            }
            else if (Module.Type == RTUModuleType.GeneralAI)
            {
                Topic = HelpTopics.Card_Configuration_Wide_Analogue_Input;
            }
            else if (Module.Type == RTUModuleType.GeneralLLAI)
            {
                Topic = HelpTopics.Card_Configuration_Low_Level_Analogue_Input;
            }
            else if (Module.Type == RTUModuleType.PCM || Module.Type == RTUModuleType.TRIO_PCM)
            {
                Topic = HelpTopics.Card_Configuration_PCM;
            }
            else if (Module.Type == RTUModuleType.GeneralDI)
            {
                Topic = HelpTopics.Card_Configuration_Wide_Digital_Input;
            }
            else if (Module.Type == RTUModuleType.TRIO_HCM || Module.Type == RTUModuleType.GeneralDIDict)
            {
                Topic = HelpTopics.Card_Configuration_Digital_Input_Dictionary;
            }
            else if (Module.Type == RTUModuleType.GeneralDO || Module.Type == RTUModuleType.GeneralBIO || Module.Type == RTUModuleType.GeneralCounter)
            {
                Topic = HelpTopics.Wide_Digital_Output;
            }
            else if (Module.Type == RTUModuleType.TRIO_CI6E || Module.Type == RTUModuleType.TRIO_PI6E || Module.Type == RTUModuleType.GeneralCounterWithAnalogDiag)
            {
                Topic = HelpTopics.Card_Configuration_Input_Counter;
            }
            else if (Module.Type == RTUModuleType.TRIO_PS11)
            {
                Topic = HelpTopics.PS11_Power_Supply_Card_Configuration;
            }
            else if (Module.Type == RTUModuleType.CP30)
            {
                Topic = HelpTopics.CP30_config_dialog;
            }
            else if (Module.Type == RTUModuleType.GeneralHCM || Module.Type == RTUModuleType.GeneralBIO_GeneralHCM || Module.Type == RTUModuleType.GeneralAI_GeneralHCM)
            {
                Topic = HelpTopics.Index;
            }
            else
            {
                Topic = HelpTopics.ModuleConfiguration;
            }
            var contextHelp = new ContextHelp(new UserGuide(this, "User Guide.chm"));
            contextHelp.Show(Topic);
        }

        /// <summary>
        /// Copies the dialog's choices into the public fields. It returns false without going on
        /// when no type is selected, the component row is missing or no slot row exists; in the
        /// last case the name, type and description fields have already been updated.
        /// </summary>
        protected virtual bool RefreshModuleData()
        {
            if (moduleTypeCombo.SelectedIndex < 0)
            {
                return false;
            }
            ModData mod = (ModData)moduleTypeCombo.Items[moduleTypeCombo.SelectedIndex];
            RTUModuleType type = mod.Type;
            string name = mod.Name;

            DataRow row = Project.CompClass.GetCompRow(type);
            if (row == null)
            {
                return false;
            }
            ModuleName = name;
            ModuleType = ComponentClass.ModuleType(row);
            ModuleDescription = ComponentClass.Description(row);
            // Always reset to 0 here.
            ModuleNumber = 0;
            // The shown slot is one-based; for example "5" gives slot 4, which GetRowForSlot maps
            // to a SlotID.
            int slot = Convert.ToInt32(moduleSlotCombo.Items[moduleSlotCombo.SelectedIndex]) - 1;
            DataRow r = Project.GetRowForSlot(_rtu.Id, slot);
            if (r == null)
            {
                return false;
            }
            ModuleSlotID = (int)r["SlotID"];
            if (Module != null)
            {
                // Called even when the slot did not change, with the module's current SlotId and
                // the newly chosen one.
                _rtu.UpdateRoutesFromSlot(Module.SlotId, ModuleSlotID);
            }

            // A new module has no configuration controls, so the settings and labels are only
            // gathered when editing.
            if (!_createNew)
            {
                RefreshModuleSettingsData();
                RefreshModuleLabelData();
            }
            return true;
        }

        /// <summary>
        /// Empty hook that derived dialogs can override; it runs after the settings are gathered in
        /// edit mode.
        /// </summary>
        protected virtual void RefreshModuleLabelData()
        {
        }

        /// <summary>
        /// Reads ModuleSettings back from the controls made by CustomizeConfTab; each cast must
        /// match the control type created there for the same module type.
        /// </summary>
        protected virtual void RefreshModuleSettingsData()
        {
            switch (Module.Type)
            {
                case RTUModuleType.GeneralAI:
                    ModuleSettings = ((ConfigCtrl_AI4)_configCtrl).GetModuleSettings();
                    break;
                case RTUModuleType.GeneralLLAI:
                    ModuleSettings = ((ConfigCtrl_AI10)_configCtrl).GetModuleSettings();
                    break;
                case RTUModuleType.PCM:
                    ModuleSettings = null;
                    break;
                case RTUModuleType.TRIO_PCM:
                    ModuleSettings = null;
                    break;
                case RTUModuleType.CP30:
                    if (_configCtrl == null)
                    {
                        ModuleSettings = null;
                    }
                    else
                    {
                        ModuleSettings = ((ConfigCtrl_CP30)_configCtrl).GetModuleSettings();
                    }
                    break;
                case RTUModuleType.GeneralDI:
                    // The advanced DI control, when present, adds its values into the dictionary
                    // the main DI control returned.
                    ModuleSettings = ((ConfigCtrl_DI10)_configCtrl).GetModuleSettings();
                    if (_configCtrl2 != null)
                    {
                        ((ConfigCtrl_AdvancedDI)_configCtrl2).UpdateSettings(ModuleSettings);
                    }
                    break;
                case RTUModuleType.GeneralDIDict:
                    // Starts from an empty dictionary, which stays empty unless the developer-mode
                    // control was created.
                    ModuleSettings = new SettingsDictionary(_processorId);
                    if (_configCtrl != null) // in developer mode only
                    {
                        ((ConfigCtrl_AdvancedDI)_configCtrl).UpdateSettings(ModuleSettings);
                    }
                    break;
                case RTUModuleType.TRIO_HCM:
                    ModuleSettings = null;
                    break;
                case RTUModuleType.GeneralDO:
                    ModuleSettings = ((ConfigCtrl_IODO)_configCtrl).GetModuleSettings();
                    break;
                case RTUModuleType.GeneralBIO:
                    ModuleSettings = ((ConfigCtrl_IODO)_configCtrl).GetModuleSettings();
                    break;
                case RTUModuleType.GeneralCounter:
                case RTUModuleType.TRIO_CI6E:
                case RTUModuleType.TRIO_PI6E:
                case RTUModuleType.GeneralCounterWithAnalogDiag:
                    ModuleSettings = ((ConfigCtrl_IODO)_configCtrl).GetModuleSettings();
                    break;
                case RTUModuleType.TRIO_PS11:
                    ModuleSettings = ((ConfigCtrl_PS11)_configCtrl).GetModuleSettings();
                    break;
                case RTUModuleType.GeneralHCM:
                case RTUModuleType.GeneralBIO_GeneralHCM:
                case RTUModuleType.GeneralAI_GeneralHCM:
                    ModuleSettings = null;
                    break;
                default:
                    ModuleSettings = null;
                    break;
            }
        }

        /// <summary>
        /// Changes nothing when no row is selected. With a selection it shows the port description,
        /// turns Add off once the distinct card slot count reaches _maxNumberOfPorts (card slots 0,
        /// 0, 1 give 2, so with two port types Add is off), and turns Remove off for onboard ports.
        /// </summary>
        protected void RefreshPortButtons()
        {
            if (PortsView.SelectedRows.Count > 0)
            {
                // When we have at least one port selected, disable the Add if we already have all the board's ports.  
                // Cards can have multiple ports but the board only has one, disable the add if any ports are present.  
                // Always enable edit and remove for a selected row.
                DataGridViewRow selected = PortsView.SelectedRows[0];
                var portData = (IPortData)selected.Cells["PortData"].Value;

                txtPortDesc.Text = portData.Description;
                int numberOfCardsPresent = PortsView.Rows.Cast<DataGridViewRow>().Select(x => x.Cells["CardSlotNumber"].Value).Distinct().Count();
                btnAddPort.Enabled = !ReadOnlyMode && (numberOfCardsPresent != _maxNumberOfPorts) && !_readOnly;
                btnRemovePort.Enabled = !ReadOnlyMode && (!portData.Onboard) && !_readOnly;
            }
        }

        /// <summary>
        /// Turns the given port into number 1 of a pair and adds a copy as number 2: a new legacy
        /// model, a copied serial configuration and the same card slot. The copy's row is added to
        /// the grid, and the copy is returned so the caller can push it to the legacy layer.
        /// </summary>
        private IPortData AddSecondI2Port(IPortData portData)
        {
            portData.PortNumber = 1;
            var protocolPort = new PortData(portData)
            {
                Model = _legacyInterop.Ports.GetNew(_rtu.Model),
                PortConfig = new PortConfigSerial(portData.PortConfig as PortConfigSerial, _logger),
                PortNumber = 2,
                CardSlotNumber = portData.CardSlotNumber
            };

            _portListViewPresenter.AddPortsViewRow(protocolPort.PortNumber, protocolPort.Name, protocolPort);
            return protocolPort;
        }

        /// <summary>
        /// Creates a port model through the legacy layer and opens the port dialog for it; on OK
        /// the port is registered and shown, on cancel the model is deleted again.
        /// </summary>
        private void BtnAddPortClick(object sender, EventArgs e)
        {
            _logger.Info("Add port button clicked.");
            IPortModel model = _legacyInterop.Ports.GetNew(_rtu.Model);
            model.Rtu = _rtu.Model;

            var portData = new PortData(model);
            // The ownership fields are set inside the model's update scope, with SlotNumber taken
            // from the shown slot minus one, or 0 when no slot is selected.
            using (model.GetUpdateScope())
            {
                portData.ComponentId = Module.Id;
                portData.ComponentType = Module.Type;
                portData.ModuleName = Module.Name;
                int sel = moduleSlotCombo.SelectedIndex;
                if (sel >= 0)
                {
                    portData.SlotNumber = Convert.ToInt32(moduleSlotCombo.Items[sel]) - 1;
                }
                else
                {
                    portData.SlotNumber = 0;
                }
                portData.ProcessorId = _processorId;
                portData.RedundLevel = Project.RedundLevel;
                portData.PortConfig = new PortConfig(_logger);
            }

            // The dialog gets this module's grid ports and every port of the RTU, so it can check
            // the new port against them.
            var modulePortDatas = new List<IPortData>();
            foreach (DataGridViewRow dr in PortsView.Rows)
            {
                modulePortDatas.Add((IPortData)dr.Cells["PortData"].Value);
            }
            List<ProtocolData> protocols = GetAvailableProtocols();
            var portDialog = _portConfigDialogFactory.Create(_parentView, true, Project, portData, modulePortDatas, GetRtuPortData(), protocols, _rtu, _readOnly, _logger, 0, _legacyInterop, _modules, _accessController);
            if (portDialog.ShowDialog() == DialogResult.OK)
            {
                // After OK the port is marked as not onboard and gets a fixed PortId of -10000,
                // and its configuration is replaced by the project default for its settings.
                portData.PortId = -10000;
                portData.Onboard = false;
                portData.PortConfig = Project.Ports.GetDefaultPortConfig(portData, GetRtuPortData());

                Module module = Project.Modules.GetModule(portData.ComponentId);
                _legacyInterop.Ports.OnNew(_rtu, module, portData);

                // special handling for D20MX Hart ports, which require a pair of port data records.
                IPortData secondI2Port = null;
                // Must run before the first port's row is added, because AddSecondI2Port renumbers
                // that port to 1.
                if (portData.PortType == RTUPortType.I2_Port_Type)
                {
                    secondI2Port = AddSecondI2Port(portData);
                }

                _portListViewPresenter.AddPortsViewRow(portData.PortNumber, portData.Name, portData);
                // The grid is sorted by location and the new port's row is found again by
                // LocationOnModule so that it becomes the selection.
                PortsView.Sort(PortsView.Columns["PortNumberExt"], ListSortDirection.Ascending);
                foreach (DataGridViewRow r in PortsView.Rows)
                {
                    if (Convert.ToString(r.Cells["PortNumberExt"].Value) == portData.LocationOnModule)
                    {
                        r.Selected = true;
                    }
                }
                // Rechecks HART before the legacy layer is updated for the new port and its pair,
                // then the RTU is marked changed.
                UpdateHart();
                _legacyInterop.Ports.UpdateFrom(_rtu, Module, portData);
                
                if (secondI2Port != null)
                {
                    _legacyInterop.Ports.UpdateFrom(_rtu, module, secondI2Port);
                }
                
                _legacyInterop.Rtus.OnChanged(_rtu);
            }
            else
            {
                _legacyInterop.Ports.Delete(model);
            }
            RefreshPortButtons();
        }

        private void BtnConfigDlgHelpClicked(object sender, CancelEventArgs e)
        {
            OpenHelp();
        }

        /// <summary>
        /// Edits only the first selected row; with nothing selected the click is ignored.
        /// </summary>
        private void BtnEditPortClick(object sender, EventArgs e)
        {
            _logger.Info("Edit port button clicked.");
            if (PortsView.SelectedRows.Count > 0)
            {
                DataGridViewRow selected = PortsView.SelectedRows[0];
                EditPortRow(selected);
            }
        }

        /// <summary>
        /// Removes the selected port together with every other port of the same module on the same
        /// card slot, so both records of a pair go at once, then rechecks HART.
        /// </summary>
        private void BtnRemovePortClick(object sender, EventArgs e)
        {
            _logger.Info("Remove port button clicked.");
            if (PortsView.SelectedRows.Count > 0)
            {
                var portData = (IPortData)PortsView.SelectedRows[0].Cells["PortData"].Value;

                Module module = Project.Modules.GetModule(portData.ComponentId);
                IEnumerable<IPortData> portsBelongingToCard = FindPortsInCardSlot(portData.CardSlotNumber, module);
                foreach (var cardPortData in portsBelongingToCard)
                {
                    DeletePort(cardPortData);
                }
                UpdateHart();
                RefreshPortButtons();
            }
        }

        private void ConfigDlgHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

        /// <summary>
        /// Removes the grid row and selects the first remaining row so RefreshPortButtons has a
        /// selection; the legacy layer is told only after the grid is updated.
        /// </summary>
        private void DeletePort(IPortData portData)
        {
            DataGridViewRow row = FindGridRow(portData);
            PortsView.Rows.Remove(row);
            if (PortsView.Rows.Count > 0)
            {
                PortsView.Rows[0].Selected = true;
            }
            RefreshPortButtons();

            _legacyInterop.Ports.OnDeleted(portData);
        }

        /// <summary>
        /// Opens the port dialog just offset from this dialog and, on OK, updates the row and the
        /// other ports on the same card.
        /// </summary>
        private void EditPortRow(DataGridViewRow gridRow)
        {
            var modulePortDatas = new List<IPortData>();
            foreach (DataGridViewRow dr in PortsView.Rows)
            {
                modulePortDatas.Add((IPortData)dr.Cells["PortData"].Value);
            }
            List<ProtocolData> protocols = GetAvailableProtocols();
            var portData = (IPortData)gridRow.Cells["PortData"].Value;

            Form portDialog = _portConfigDialogFactory.Create(_parentView, false, Project, portData, modulePortDatas, GetRtuPortData(), protocols, _rtu, _readOnly, _logger, 0, _legacyInterop, _modules, _accessController);
            portDialog.StartPosition = FormStartPosition.Manual;
            portDialog.Location = new Point(Location.X + 15, Location.Y + 15);

            // Read before the dialog opens because the dialog may change CardSlotNumber, and
            // OnPortChanged needs the old value to find the other ports on that card.
            int priorCardSlotNumber = portData.CardSlotNumber;
            if (portDialog.ShowDialog() == DialogResult.OK)
            {
                UpdateGridRow(portData);
                OnPortChanged(portData, priorCardSlotNumber);
            }
            RefreshPortButtons();
        }

        private DataGridViewRow FindGridRow(IPortData portData)
        {
            // Matches by object identity; Single throws when no row, or more than one row, holds
            // this exact object.
            return PortsView.Rows.Cast<DataGridViewRow>().Single(x => ReferenceEquals(portData, x.Cells["PortData"].Value));
        }

        /// <summary>
        /// Returns the first row whose port has the given type, or null when there is none.
        /// </summary>
        private DataGridViewRow FindPortRow(RTUPortType portType)
        {
            DataGridViewRow row = null;

            foreach (DataGridViewRow r in PortsView.Rows)
            {
                var portData = (IPortData)r.Cells["PortData"].Value;
                if (portData.PortType == portType)
                {
                    row = r;
                    break;
                }
            }
            return row;
        }

        private IEnumerable<IPortData> FindPortsInCardSlot(int cardSlotNumber, IModule module)
        {
            // ToArray takes the list before callers remove or change rows, so the query is not run
            // again over a grid that is being changed.
            return PortsView.Rows.Cast<DataGridViewRow>()
                .Select(row => (PortData) row.Cells["PortData"].Value)
                .Where(portData => portData.ComponentId == module.Id && portData.CardSlotNumber == cardSlotNumber)
                .Cast<IPortData>()
                .ToArray();
        }

        /// <summary>
        /// Lists the protocols set up for this RTU and processor, each joined with its protocol
        /// class row; protocols with no class row are left out.
        /// </summary>
        private List<ProtocolData> GetAvailableProtocols()
        {
            string protocolFilter = "RTUID = " + _rtu.Id + " AND ProcessorId = " + _processorId;
            DataRow[] rows = Project.Database.TblProtocol.Select(protocolFilter);

            var theList = new List<ProtocolData>();
            foreach (DataRow p in rows)
            {
                DataRow R = Project.ProtocolClass.GetProtRow((RtuProtocolType)p["ProtocolType"]);
                if (R != null)
                {
                    var protocolData = new ProtocolData();
                    protocolData.ProtocolName = Convert.ToString(R["Name"]);
                    protocolData.ProtocolType = (RtuProtocolType)p["ProtocolType"];
                    protocolData.ProtocolDesc = (string)R["Description"];
                    protocolData.PreInstalled = Convert.ToBoolean(R["PreInstalled"]);
                    // If the Categories value cannot be cast (for example DBNull), all category
                    // bits are set.
                    try
                    {
                        protocolData.Categories = (uint)(int)R["Categories"];
                    }
                    catch
                    {
                        protocolData.Categories = uint.MaxValue;
                    }
                    protocolData.ProtocolId = Convert.ToInt32(p["ProtocolId"]);
                    protocolData.ProtConfig = new ProtocolConfig { ProcessorId = (int)p["ProcessorId"] };
                    theList.Add(protocolData);
                }
            }
            return theList;
        }

        private List<IPortData> GetModulePortData()
        {
            var result = new List<IPortData>();
            foreach (DataGridViewRow dr in PortsView.Rows)
            {
                result.Add((IPortData)dr.Cells["PortData"].Value);
            }
            return result;
        }

        /// <summary>
        /// Returns a complete list of all RTU and Module port data
        /// </summary>
        /// <returns></returns>
        private List<IPortData> GetRtuPortData()
        {
            // Grid ports come first, then the RTU's ports on other slots, then the shared port
            // when the RTU has redundancy.
            List<IPortData> result = GetModulePortData();
            // add all other port data from rtu not for this module
            List<IPortData> rtuPortsData = PortCollection.GetPortData(_rtu, _processorId);
            // Uses the module's stored slot, not the slot currently chosen in the combo.
            int slotNumber = Module.GetSlotNumber();
            foreach (IPortData portData in rtuPortsData)
                if (portData.SlotNumber != slotNumber)
                    result.Add(portData);
            if (_rtu.HasRedundancy)
                result.Add(_rtu.SharedPortData);
            return result;
        }

        /// <summary>
        /// A HART port is present when either I2C port type 0 or type 2 appears in the grid.
        /// </summary>
        private bool HasHartPort()
        {
            bool port1 = FindPortRow(RTUPortType.I2C_Port_0_Type) != null;
            bool port2 = FindPortRow(RTUPortType.I2C_Port_2_Type) != null;

            if (port1 || port2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The control is named after the module, placed on a new tab and recorded as the primary
        /// control.
        /// </summary>
        private void MakeConfigTab(UserControl ctrl, string name, string tabName)
        {
            ctrl.Name = "configCtrl_" + name;
            MakeTab(ctrl, tabName, 2);
            _configCtrl = ctrl;
        }

        private void ModuleTypeComboSelectedIndexChanged(object sender, EventArgs e)
        {
            ModData selectedItem = null;
            if (moduleTypeCombo.SelectedIndex > -1)
            {
                selectedItem = (ModData)moduleTypeCombo.Items[moduleTypeCombo.SelectedIndex];
                moduleDescriptionLabel.Text = selectedItem.Desc;
            }
            else
            {
                moduleDescriptionLabel.Text = "";
            }

            // The slot list is rebuilt when switching to CP30 or away from it. Passing 0 keeps no
            // current slot, so the next free slot is picked; during CustomInitialize,
            // SetupSlotCombo(curSlot) runs afterwards and sets the real slot.
            if ((selectedItem != null && selectedItem.Type == RTUModuleType.CP30) || _previouslyCp30)
            {
                SetupSlotCombo(0); // check slot values
            }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            // The result of RefreshModuleData is not checked here; scaling items are stored and
            // the dialog returns OK in either case.
            RefreshModuleData();
            Project.IoScalings.StoreIoScalingItems(ioScalingModuleControl.IoScalings);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Keeps the legacy changes on OK and rolls them back to the constructor's restore point on
        /// any other result.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                _legacyInterop.DiscardRestorePoint();
            }
            else
            {
                _legacyInterop.PopRestorePoint();
            }
        }

        /// <summary>
        /// Pushes the edited port to the legacy layer, then moves every port that was on the old
        /// card slot to the port's new card slot and pushes each of them, before focusing the
        /// edited port.
        /// </summary>
        private void OnPortChanged(IPortData portData, int priorCardSlotNumber)
        {
            Module module = Project.Modules.GetModule(portData.ComponentId);
            _legacyInterop.Ports.UpdateFrom(_rtu, module, portData);

            // sync settings for remaining card ports with primary modified port
            IEnumerable<IPortData> portsBelongingToCard = FindPortsInCardSlot(priorCardSlotNumber, module);
            foreach (var cardPortData in portsBelongingToCard)
            {
                cardPortData.CardSlotNumber = portData.CardSlotNumber;
                UpdateGridRow(cardPortData);
                _legacyInterop.Ports.UpdateFrom(_rtu, module, cardPortData);
            }
            _legacyInterop.Ports.OnFocused(portData);
        }

        private void PortsViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a double-click on a data row opens the editor, by going through the Edit
            // button's click.
            var hitTest = PortsView.HitTest(e.X, e.Y);
            if (hitTest.RowIndex != -1)
            {
                btnEditPort.PerformClick();
            }
        }

        private void PortsViewSelectionChanged(object sender, EventArgs e)
        {
            if (PortsView.SelectedRows.Count > 0)
            {
                RefreshPortButtons();
            }
        }

        /// <summary>
        /// Rebuilds the slot list and selects a slot, marking the result as CP30 stepping where
        /// that applies.
        /// </summary>
        private void SetupSlotCombo(int selectedSlot)
        {
            int minSlot = 1;
            int maxSlot = 1;
            string selectedModStr = moduleTypeCombo.SelectedText;
            int sel = moduleTypeCombo.SelectedIndex;
            ModData selectedI = null;
            if (sel >= 0)
            {
                selectedI = (ModData)moduleTypeCombo.Items[sel];
            }
            _previouslyCp30 = false;

            // First we need to determine the start slot and increment value for the combo box
            if (selectedI != null && selectedI.Type == RTUModuleType.CP30)
            {
                if (_rtu.HasMultipleProcessors && !_createNew) //Has a CP30 and we've not just created the RTU
                {
                    _previouslyCp30 = true; // it's a quick fix - but careful in case of 'just created RTU' - how to know?                    
                    maxSlot = 2;
                    if ((selectedSlot / 2 * 2) == selectedSlot)
                    {
                        minSlot = 2;
                    }
                    else
                    {
                        minSlot = 1;
                    }
                }
                // When creating, the start is the opposite parity of the first CP30 in the table;
                // an existing CP30 in shown slot 3 gives 2, 4 … 64. With no CP30 rows the list
                // starts at 1.
                if (_createNew) // Build 75
                {
                    maxSlot = 2;
                    _previouslyCp30 = true; // it's a quick fix - but careful in case of 'just created RTU' - how to know?
                    foreach (DataRow R in _dtRtuModules.Rows)
                    {
                        int Type = Convert.ToInt32(R["ComponentType"]);
                        if (Type == (int)RTUModuleType.CP30)
                        {
                            Module TheModule = _modules.GetModule(Project, R);
                            int n = TheModule.GetSlotNumber() + 1;
                            if ((n / 2 * 2) != n)
                            {
                                minSlot = 2;
                                break;
                            }
                            else
                            {
                                minSlot = 1;
                                break;
                            }
                        }
                    }
                }
            }

            // Plain modules get every slot from 1 to 64.
            moduleSlotCombo.Items.Clear();
            for (int i = minSlot; i <= 64; i += maxSlot)
            {
                moduleSlotCombo.Items.Add(i.ToString());
            }
            // Removes slots taken by other modules, leaving the current one, and keeps MaxSoFar as
            // the highest slot that was actually removed from the list.
            int MaxSoFar = 1;
            foreach (DataRow R in _dtRtuModules.Rows)
            {
                int slt = Convert.ToInt32(R["SlotNumber"]) + 1;
                if (slt != selectedSlot)
                {
                    int i = moduleSlotCombo.FindStringExact(slt.ToString());
                    if (i != -1)
                    {
                        moduleSlotCombo.Items.RemoveAt(i);
                        if (slt > MaxSoFar)
                        {
                            MaxSoFar = slt;
                        }
                    }
                }
            }
            // Falls back to the slot after the highest taken one and then to the first entry; for
            // example with slots 1, 2 and 3 taken and selectedSlot 0 the list starts at 4 and "4"
            // is chosen.
            moduleSlotCombo.SelectedIndex = moduleSlotCombo.FindStringExact(selectedSlot.ToString());
            if (moduleSlotCombo.SelectedIndex < 0)
            {
                moduleSlotCombo.SelectedIndex = moduleSlotCombo.FindStringExact((MaxSoFar + 1).ToString());
                if (moduleSlotCombo.SelectedIndex < 0)
                {
                    moduleSlotCombo.SelectedIndex = 0;
                }
            }
            // Slot changes are allowed only when not read-only and ISaGRAF is installed.
            moduleSlotCombo.Enabled = !ReadOnlyMode && ToolboxApplication.IsaGrafInstalled;
        }

        /// <summary>
        /// Writes the port's card slot, number and location text back into its own row.
        /// </summary>
        private void UpdateGridRow(IPortData portData)
        {
            DataGridViewRow row =  FindGridRow(portData);
            row.Cells["CardSlotNumber"].Value = portData.CardSlotNumber.ToString();
            row.Cells["PortNumber"].Value = portData.PortNumber.ToString();
            row.Cells["PortNumberExt"].Value = portData.LocationOnModule;
        }

        /// <summary>
        /// Adds the HART protocol for this processor when a HART port is present and removes it
        /// otherwise; it is called after every add and remove.
        /// </summary>
        private void UpdateHart()
        {
            bool add = HasHartPort();
            if (add)
            {
                _rtu.AddProtocol(RtuProtocolType.HART, _processorId);
            }
            else
            {
                _rtu.RemoveProtocol(RtuProtocolType.HART, _processorId);
            }
        }

        /// <summary>
        /// Each port in the grid takes the new zero-based slot, so choosing "7" sets SlotNumber 6
        /// on all of them.
        /// </summary>
        private void moduleSlotCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (DataGridViewRow dr in PortsView.Rows)
            {
                var portData = (IPortData)dr.Cells["PortData"].Value;
                portData.SlotNumber = Convert.ToInt32(moduleSlotCombo.Items[moduleSlotCombo.SelectedIndex]) - 1;
            }
        }
    }
}
