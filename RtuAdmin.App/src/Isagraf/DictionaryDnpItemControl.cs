/*
 * Edits the DNP settings of one dictionary symbol, held in a DnpSymbolParams object in _params.
 * Values flow both ways: UpdateControlsFromParams pushes _params into the combos and numerics, and
 * the control event handlers (or UpdateParamsFromControls in one batch) write user changes back.
 * Every programmatic update runs inside a counted
 * SuspendChangeNotifications/ResumeChangeNotifications pair that detaches and reattaches all
 * handlers, so loading values does not echo back into _params. The handlers are attached only when
 * that count returns to zero. The data-point type in VarType picks the layout in SetEnables.
 * SetupIoMapping fills the I/O channel list, and the trip/close lists are derived from its items.
 * OnLoad wires the validators, runs Setup, then loads the values.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ErrorValidation;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Isagraf
{
    public partial class DictionaryDnpItemControl : UserControl,
                                                    IChangeListener<DnpSymbolParams>
    {
        /// <summary>
        /// Placeholder text handed to the event, static and frozen event variation presenters; the
        /// frozen static presenter gets an empty string instead.
        /// </summary>
        private const string NotApplicableText = "Not applicable";

        /// <summary>
        /// Set from the root "DNP" logger in the parameterless constructor, or as a "DNP" child of
        /// the supplied logger otherwise.
        /// </summary>
        protected readonly ILogger Logger;
        /// <summary>
        /// Table of dictionary rows, queried by name in CorrelateFCtoBC and FindTripCloseIoSymbols;
        /// it stays null when the parameterless constructor is used.
        /// </summary>
        private readonly System.Data.DataTable _currentDataTable;
        private readonly ToolboxSymbol _symbol;
        private readonly ValidationController _validationController;
        /// <summary>
        /// Created only when VarType is "BO"; ControlActionsMask reads and writes through it.
        /// </summary>
        public DictionaryDnpItemControlActionsPanel BOControls;
        protected IIsaGrafDataSet IsaDataSet;
        protected Rtu Rtu;
        protected string VarType;
        private ComboBoxPresenter _eventVariationsPresenter;
        private ComboBoxPresenter _frozenEventVariationsPresenter;
        private ComboBoxPresenter _frozenStaticVariationsPresenter;
        /// <summary>
        /// May start null; Setup then creates one. UpdateControlsFromParams replaces it with the
        /// instance it is given.
        /// </summary>
        private DnpSymbolParams _params;
        /// <summary>
        /// Current data type. It starts as the symbol's RefDefType and is changed by SetupIoMapping
        /// and OnDataTypeChanged. It drives ThresoldDecimalPlaces and SetIoMapEnable.
        /// </summary>
        private int _refDef;
        /// <summary>
        /// Re-entrancy guard for RepopulateTripCloseCombos, so a nested call while the lists are
        /// being rebuilt does nothing.
        /// </summary>
        private bool _repopulating;
        private ComboBoxPresenter _staticVariationsPresenter;
        /// <summary>
        /// Nesting depth of SuspendChangeNotifications. Handlers are detached on the move from 0 to
        /// 1 and reattached on the move from 1 to 0.
        /// </summary>
        private int _suspendedNotificationsLevel;
        /// <summary>
        /// Separate nesting depth for the trip and close combo handlers, so
        /// RepopulateTripCloseCombos can detach them on its own as well as inside a general
        /// suspension.
        /// </summary>
        private int _tripCloseBusyCount;

        /// <summary>
        /// Leaves Rtu, IsaDataSet, _symbol and _params null and does not subscribe to Load. Only
        /// the controls and presenters are built, and SetupPresenters must follow
        /// InitializeComponent because it needs the combos.
        /// </summary>
        public DictionaryDnpItemControl()
        {
            InitializeComponent();
            Logger = ZenmezoLogger.GetRootLogger("DNP");
            SetupPresenters();
        }

        /// <summary>
        /// The fields are assigned before InitializeComponent, so VarType and _params are already
        /// known when the BO branch below resets the mapping combo and builds the actions panel.
        /// </summary>
        public DictionaryDnpItemControl(Rtu rtu, IIsaGrafDataSet isaDataSet, ToolboxSymbol symbol, System.Data.DataTable currentDataTable, ILogger logger,
                                        DnpSymbolParams dnpParams, ValidationController validationController)
        {
            Rtu = rtu;
            _symbol = symbol;
            _refDef = _symbol.RefDefType;
            VarType = _symbol.GetVarType("DNP");
            IsaDataSet = isaDataSet;
            _currentDataTable = currentDataTable;
            Logger = logger.GetChild("DNP");
            _params = dnpParams;
            _validationController = validationController;
            InitializeComponent();
            SetupPresenters();
            if (VarType == "BO")
            {
                // The panel sets the mapping mode at once, which needs the "No Mapping" item.
                ResetCombo(ioMapCombo);
                BOControls = new DictionaryDnpItemControlActionsPanel(this, _params);
            }
            // Validator wiring and filling the controls are deferred until the control is loaded.
            // Only this constructor subscribes.
            Load += OnLoad;
        }

        /// <summary>
        /// Returns 0 when there is no symbol. The setter discards values, so the type always comes
        /// from the symbol unless a derived class overrides this.
        /// </summary>
        public virtual int RefDefType
        {
            get { return _symbol != null ? _symbol.RefDefType : 0; }
            set { }
        }

        /// <summary>
        /// True when _params.UseAbsoluteValue is 0.
        /// </summary>
        public bool UseRaw
        {
            get { return _params.UseAbsoluteValue == 0; }
        }

        /// <summary>
        /// Reads as 0 and ignores writes when there is no actions panel, which is the case for
        /// every type except "BO".
        /// </summary>
        private int ControlActionsMask
        {
            get { return BOControls == null ? 0 : BOControls.ControlActionsMask; }
            set
            {
                if (BOControls != null)
                {
                    BOControls.ControlActionsMask = value;
                }
            }
        }

        /// <summary>
        /// Item 0 is the "No Mapping" string, not a symbol, so only a selection above 0 is cast.
        /// Anything else yields null.
        /// </summary>
        private ToolboxIoSymbol MappedIoSymbol
        {
            get { return ioMapCombo.SelectedIndex > 0 ? (ToolboxIoSymbol) ioMapCombo.SelectedItem : null; }
        }

        private ToolboxIoSymbol MappedIoSymbolClose
        {
            get { return ioMapCloseCombo.SelectedIndex > 0 ? (ToolboxIoSymbol) ioMapCloseCombo.SelectedItem : null; }
        }

        private ToolboxIoSymbol MappedIoSymbolTrip
        {
            get { return ioMapTripCombo.SelectedIndex > 0 ? (ToolboxIoSymbol) ioMapTripCombo.SelectedItem : null; }
        }

        /// <summary>
        /// Absolute thresholds show 3 decimals for the IoPoint_R data type and whole numbers for
        /// every other type.
        /// </summary>
        private int ThresoldDecimalPlaces
        {
            get { return _refDef == IsaDataSet.IoPoint_R ? 3 : 0; }
        }

        #region IChangeListener<DnpSymbolParams> Members

        /// <summary>
        /// The argument is not used. The thresholds are refreshed first, then all controls are
        /// reloaded from _params.
        /// </summary>
        public void OnChange(DnpSymbolParams dnpParams)
        {
            UpdateDisplayedThresholds();
            UpdateControlsFromParams();
        }

        #endregion

        /// <summary>
        /// Copies the class, frozen class, absolute thresholds, the three I/O mappings and the
        /// action mask into _params in one batch and returns the same object. The percentage
        /// thresholds are not copied here; they reach _params only through their ValueChanged
        /// handlers.
        /// </summary>
        public DnpSymbolParams UpdateParamsFromControls()
        {
            // Keeps the control handlers detached while _params is written, so nothing the write
            // triggers re-enters the handlers.
            SuspendChangeNotifications();

            _params.Class.Value = classCombo.SelectedIndex;
            _params.FrozenClass.Value = frozenClassCombo.SelectedIndex;
            _params.DeadbandNumeric.Value = deadbandAbsNumeric.Value;
            _params.HighLimitNumeric.Value = highLimitAbsNumeric.Value;
            _params.LowLimitNumeric.Value = lowLimitAbsNumeric.Value;

            ToolboxIoSymbol symbol = MappedIoSymbol;
            if (symbol != null)
            {
                _params.Slot = symbol.Slot;
                _params.Card = symbol.ComponentNum;
                _params.Channel = symbol.Channel;
                _params.Offset = symbol.Offset;
            }
            else
            {
                // An unmapped point gets -1 in all four location fields. The trip and close blocks
                // below follow the same rule.
                _params.Slot = -1;
                _params.Card = -1;
                _params.Channel = -1;
                _params.Offset = -1;
            }

            ToolboxIoSymbol symbolTrip = MappedIoSymbolTrip;
            if (symbolTrip != null)
            {
                _params.SlotTrip = symbolTrip.Slot;
                _params.CardTrip = symbolTrip.ComponentNum;
                _params.ChannelTrip = symbolTrip.Channel;
                _params.OffsetTrip = symbolTrip.Offset;
            }
            else
            {
                _params.SlotTrip = -1;
                _params.CardTrip = -1;
                _params.ChannelTrip = -1;
                _params.OffsetTrip = -1;
            }

            ToolboxIoSymbol symbolClose = MappedIoSymbolClose;
            if (symbolClose != null)
            {
                _params.SlotClose = symbolClose.Slot;
                _params.CardClose = symbolClose.ComponentNum;
                _params.ChannelClose = symbolClose.Channel;
                _params.OffsetClose = symbolClose.Offset;
            }
            else
            {
                _params.SlotClose = -1;
                _params.CardClose = -1;
                _params.ChannelClose = -1;
                _params.OffsetClose = -1;
            }

            // Without an actions panel this writes 0.
            _params.ControlActions = ControlActionsMask;

            ResumeChangeNotifications();

            return _params;
        }

        /// <summary>
        /// In trip/close mode the single mapping is reset to "No Mapping", and in single mode the
        /// trip and close mappings are, so a point never keeps both kinds of mapping.
        /// </summary>
        public void MapIoModeChanged(bool tripClose)
        {
            // Disabling a combo does not clear it, so the selections are reset explicitly below.
            ioMapCombo.Enabled = !tripClose;
            ioMapTripCombo.Enabled = tripClose;
            ioMapCloseCombo.Enabled = tripClose;
            if (!ioMapCombo.Enabled)
            {
                ioMapCombo.SelectedIndex = (0);
            }
            if (!tripClose)
            {
                // The trip and close combos may still be empty before they are first filled, and
                // setting SelectedIndex to 0 on an empty combo would throw.
                if (ioMapTripCombo.Items.Count > 0)
                {
                    ioMapTripCombo.SelectedIndex = (0);
                }
                if (ioMapCloseCombo.Items.Count > 0)
                {
                    ioMapCloseCombo.SelectedIndex = (0);
                }
            }
        }

        public virtual void SaveParams()
        {
            _params.Save();
        }

        /// <summary>
        /// Rebuilds ioMapCombo as "No Mapping" followed by the candidate I/O symbols, and
        /// preselects the one already tied to this symbol. It runs suspended, so the preselection
        /// does not call _params.OnIOSymbolChanged.
        /// </summary>
        public void SetupIoMapping(int refDef)
        {
            SuspendChangeNotifications();

            _refDef = refDef;

            ioMapCombo.Items.Clear();
            ioMapCombo.Items.Add("No Mapping");
            ioMapCombo.SelectedIndex = (0);
            ioMapCombo.DisplayMember = "Description";
            ioMapCombo.Sorted = false;

            // "FC" points get only the "No Mapping" entry.
            if ((_symbol != null) && (VarType != "FC"))
            {
                DataDirection varDir = DataDirection.Input;
                // The second letter of the type decides the direction. For example "BO", "AO" and
                // also "CO" look for outputs, while "BI", "AI" and "BC" look for inputs.
                if ((VarType != null) && ((VarType.Length >= 2) && (Char.ToUpper(VarType[1]) == 'O')))
                {
                    varDir = DataDirection.Output;
                }

                ToolboxIoSymbol[] mappableSymbols = ToolboxIoSymbols.FindAllToolboxIoSymbols(Rtu, IsaDataSet, varDir, refDef);
                List<ToolboxIoSymbol> tripCloseSymbols = FindTripCloseIoSymbols();

                if (mappableSymbols != null)
                {
                    foreach (ToolboxIoSymbol loopIoSym in mappableSymbols)
                    {
                        // Only symbols that are unattached, or attached to this symbol's own
                        // RefSymbols, are offered.
                        if (loopIoSym.IsUnattached || (loopIoSym.RefSymbols == _symbol.RefSymbols))
                        {
                            int index = (0);
                            // Binary counter points list only counter channels that have a module.
                            // "CO" does not take this branch.
                            if (VarType.Equals("BC"))
                            {
                                Modules.Module module = loopIoSym.ToolboxModule;
                                if ((module != null) && loopIoSym.IsCounter)
                                {
                                    index = ioMapCombo.Items.Add(loopIoSym);
                                }
                            }
                            else
                            {
                                // Any other type drops channels that another binary output already
                                // uses as a trip or close mapping. The list is empty unless
                                // VarType is "BO".
                                var bFound = false;
                                foreach (ToolboxIoSymbol loopTCsym in tripCloseSymbols)
                                {
                                    // This is needed because sometimes the mapped symbols are not the specific trip/close
                                    // symbols, but the symbols that they are built from
                                    if (loopTCsym.Name == loopIoSym.Name)
                                    {
                                        bFound = true;
                                        break;
                                    }
                                }
                                if (!bFound)
                                {
                                    index = ioMapCombo.Items.Add(loopIoSym);
                                }
                            }
                            // If the own symbol was skipped by the filters above, index stays 0,
                            // so "No Mapping" is selected.
                            if (loopIoSym.RefSymbols == _symbol.RefSymbols)
                            {
                                ioMapCombo.SelectedIndex = (index);
                            }
                        }
                    }
                }
            }

            // Enabling depends on how many items were just added, so it must follow the fill.
            SetIoMapEnable();
            // The actions panel of a binary output is made once (the form shows it on its own
            // tab) and refreshed here. Without it the ControlActionsMask setter does nothing.
            if (VarType == "BO")
            {
                if (BOControls == null)
                {
                    BOControls = new DictionaryDnpItemControlActionsPanel(this, _params);
                }
                ControlActionsMask = _params.ControlActions;
            }

            ResumeChangeNotifications();
        }

        /// <summary>
        /// Entry point for a data type change made outside this control. _refDef is set before
        /// SetIoMapEnable and UpdateDisplayedThresholds because both read it. None of these steps
        /// is suspended, so a selection reset in SetIoMapEnable reaches _params through
        /// IOMapComboSelectedIndexChanged whenever the handlers are attached.
        /// </summary>
        public void OnDataTypeChanged(int refDefType)
        {
            _params.RefDefType = refDefType;
            _refDef = refDefType;
            SetEnables(refDefType);
            SetEventVariationEnabling();
            SetIoMapEnable();
            UpdateDisplayedThresholds();
        }

        /// <summary>
        /// Binds each variation combo to a presenter and to the callback that writes its selection
        /// into _params.
        /// </summary>
        private void SetupPresenters()
        {
            _eventVariationsPresenter = new ComboBoxPresenter(eventVarCombo, EventVarComboSelectedIndexChanged, NotApplicableText, Logger);
            _staticVariationsPresenter = new ComboBoxPresenter(staticVarCombo, StaticVarComboSelectedIndexChanged, NotApplicableText, Logger);
            _frozenEventVariationsPresenter = new ComboBoxPresenter(frozenEventVarCombo, FrozenEventVarComboSelectedIndexChanged, NotApplicableText, Logger);
            _frozenStaticVariationsPresenter = new ComboBoxPresenter(frozenStaticVarCombo, FrozenStaticVarComboSelectedIndexChanged, "", Logger);
        }

        /// <summary>
        /// Runs once when the control is first loaded. Setup comes before UpdateControlsFromParams
        /// so that _params exists and the mapping list is filled before any selection is made. The
        /// closing Resume brings the level from 1 back to 0, which is what first attaches all
        /// handlers.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            SuspendChangeNotifications();

            AutoValidate = _validationController.AutoValidationMode;

            // Both numerics of a pair use the same check, so either one reports when the pair is
            // out of order.
            new NumericUpDownValidator(highLimitPercentNumeric, _validationController, () => HighLowLimitPercentagsAreValid(), "The high limit must be greater than the low limit.");
            new NumericUpDownValidator(lowLimitPercentNumeric, _validationController, () => HighLowLimitPercentagsAreValid(), "The low limit must be less than the high limit.");
            new NumericUpDownValidator(highLimitAbsNumeric, _validationController, () => HighLowLimitAbsAreValid(), "The high limit must be greater than the low limit.");
            new NumericUpDownValidator(lowLimitAbsNumeric, _validationController, () => HighLowLimitAbsAreValid(), "The low limit must be less than the high limit.");

            Setup();
            UpdateControlsFromParams(_params);
            ResumeChangeNotifications();
        }

        /// <summary>
        /// The comparison is strict, so equal limits such as 50 and 50 fail validation.
        /// </summary>
        private bool HighLowLimitPercentagsAreValid()
        {
            return highLimitPercentNumeric.Value > lowLimitPercentNumeric.Value;
        }

        private bool HighLowLimitAbsAreValid()
        {
            return highLimitAbsNumeric.Value > lowLimitAbsNumeric.Value;
        }

        private void SetEnables()
        {
            SetEnables(RefDefType);
        }

        /// <summary>
        /// Lays out the panel for VarType. Binary inputs and outputs and analog outputs put the I/O
        /// map at y 136. Counters and unknown types put it at 274. Analog inputs place it below the
        /// threshold panel, and frozen counters hide it.
        /// </summary>
        private void SetEnables(int refDef)
        {
            SuspendChangeNotifications();

            // Made visible here first; Enablize may hide it again.
            classCombo.Visible = true;
            classLabel.Visible = true;

            switch (VarType)
            {
                case "BI":
                    Enablize(false, false);
                    MoveIoMap(136);
                    break;
                case "BO":
                    SetupBO();
                    break;
                case "BC":
                case "CO":
                    SetupBC();
                    break;
                case "FC":
                    Enablize(true, false);
                    ioMapPanel.Visible = false;
                    break;
                case "AI":
                    SetupAI(refDef);
                    break;
                case "AO":
                    SetupAO(refDef);
                    break;
                default:
                    MoveIoMap(274);
                    break;
            }

            ResumeChangeNotifications();
        }

        /// <summary>
        /// Points of the IoPoint_R type cannot be mapped, so they are forced to "No Mapping".
        /// Otherwise the combo is enabled only when at least one real symbol follows the "No
        /// Mapping" entry.
        /// </summary>
        private void SetIoMapEnable()
        {
            if (_refDef == IsaDataSet.IoPoint_R)
            {
                ioMapCombo.SelectedIndex = (0);
                ioMapCombo.Enabled = false;
            }
            else
            {
                ioMapCombo.Enabled = ioMapCombo.Items.Count > 1;
            }
        }

        /// <summary>
        /// Matches by slot, card and channel; the offset is not compared. The search starts at 1 to
        /// skip "No Mapping". An unmapped or unmatched point falls back to index 0, unless the
        /// combo is empty.
        /// </summary>
        private void UpdateMappedIoSelection(DnpSymbolParams param)
        {
            if (param.SlotCard >= 0)
            {
                for (var i = 1; i < ioMapCombo.Items.Count; i++)
                {
                    var symbol = (ToolboxIoSymbol) ioMapCombo.Items[i];
                    if ((symbol != null) && ((symbol.Slot == param.Slot) && ((symbol.ComponentNum == param.Card) && (symbol.Channel == param.Channel))))
                    {
                        ioMapCombo.SelectedIndex = (i);
                        return;
                    }
                }
            }

            if (ioMapCombo.Items.Count > 0)
            {
                ioMapCombo.SelectedIndex = (0);
            }
        }

        /// <summary>
        /// aiPanel is placed at y 136 and the I/O map 10 pixels below its bottom. With the designer
        /// height of 140 the bottom is 276, so the map lands at 286.
        /// </summary>
        private void SetupAI(int refDef)
        {
            if (refDef == IsaDataSet.IoPoint_D)
            {
                Enablize(false, true);
            }
            else
            {
                Enablize(false, true);
            }

            aiPanel.Location = new System.Drawing.Point(3, 136);
            SetupHighLowLimits();
            MoveIoMap(aiPanel.Bottom + 10);
        }

        /// <summary>
        /// A frozen counter copies the Hook of its matching binary counter row. The name is mapped
        /// by replacing "DNPFC" with "DNPBC", and single quotes are doubled for the DataTable
        /// filter. If no row matches, Hook keeps its value.
        /// </summary>
        private void CorrelateFCtoBC()
        {
            if (VarType.Equals("FC"))
            {
                string bcName = _symbol.Name.Replace("DNPFC", "DNPBC");
                System.Data.DataRow[] rows = _currentDataTable.Select(string.Format("Name = '{0}'", bcName.Replace("'", "''")), "", System.Data.DataViewRowState.CurrentRows);
                if (rows.Length > 0)
                {
                    _symbol.Hook = ((int) (rows[0]["Hook"]));
                }
            }
        }

        /// <summary>
        /// Shows or hides the class, variation and frozen rows, and the threshold panel. The class
        /// and variation rows are hidden for "FC" or when no static variations exist. With frozen
        /// rows shown, the visible label/combo pairs are stacked 46 pixels apart.
        /// </summary>
        private void Enablize(bool showFrozen, bool enableDeadband)
        {
            // Always enabled here; SetEventVariationEnabling may disable it again based on the
            // class.
            eventVarCombo.Enabled = (true);
            // The presenters must be loaded before HasItems is read below.
            UpdateVariationCombos();

            bool showVar = (VarType != "FC") && (_staticVariationsPresenter.HasItems);
            classCombo.Visible = (showVar);
            classLabel.Visible = (showVar);
            _staticVariationsPresenter.Visible = showVar;
            staticVarLabel.Visible = showVar;
            _eventVariationsPresenter.Visible = showVar;
            eventVarLabel.Visible = showVar;

            frozenClassCombo.Visible = (showFrozen);
            frozenClassLabel.Visible = (showFrozen);
            frozenStaticVarCombo.Visible = (showFrozen);
            frozenStaticVarLabel.Visible = (showFrozen);
            frozenEventVarCombo.Visible = (showFrozen);
            frozenEventVarLabel.Visible = (showFrozen);

            if (showFrozen)
            {
                int yAdjust = 0;
                if (showVar)
                {
                    // With both groups shown the label rows sit at 0, 46, 92, 138, 184 and 230,
                    // interleaving normal and frozen entries. Without the normal group the frozen
                    // labels sit at 0, 46 and 92.
                    classLabel.Location = new System.Drawing.Point(3, yAdjust);
                    classCombo.Location = new System.Drawing.Point(6, yAdjust + 16);
                    yAdjust += 46;
                }
                frozenClassLabel.Location = new System.Drawing.Point(3, yAdjust);
                frozenClassCombo.Location = new System.Drawing.Point(6, yAdjust + 16);
                yAdjust += 46;
                if (showVar)
                {
                    staticVarLabel.Location = new System.Drawing.Point(3, yAdjust);
                    staticVarCombo.Location = new System.Drawing.Point(6, yAdjust + 16);
                    yAdjust += 46;
                }

                frozenStaticVarLabel.Location = new System.Drawing.Point(3, yAdjust);
                frozenStaticVarCombo.Location = new System.Drawing.Point(6, yAdjust + 16);
                yAdjust += 46;
                if (showVar)
                {
                    eventVarLabel.Location = new System.Drawing.Point(3, yAdjust);
                    eventVarCombo.Location = new System.Drawing.Point(6, yAdjust + 16);
                    yAdjust += 46;
                }
                frozenEventVarLabel.Location = new System.Drawing.Point(3, yAdjust);
                frozenEventVarCombo.Location = new System.Drawing.Point(6, yAdjust + 16);
                yAdjust += 46;
            }

            aiPanel.Visible = enableDeadband;
        }

        /// <summary>
        /// Reloads all four variation lists and selections from _params while handlers are
        /// detached, so loading a list does not write its selection back.
        /// </summary>
        private void UpdateVariationCombos()
        {
            SuspendChangeNotifications();
            _staticVariationsPresenter.Load(_params.StaticVariation, _params.AvailableStaticVariations, _params.StaticVariations);
            _eventVariationsPresenter.Load(_params.EventVariation.Value, _params.AvailableEventVariations, _params.EventVariations);
            _frozenStaticVariationsPresenter.Load(_params.FrozenStaticVariation.Value, _params.AvailableFrozenStaticVariations, _params.FrozenStaticVariations);
            _frozenEventVariationsPresenter.Load(_params.FrozenEventVariation.Value, _params.AvailableFrozenEventVariations, _params.FrozenEventVariations);
            ResumeChangeNotifications();
        }

        /// <summary>
        /// For a binary output, collects the trip and close symbols used by every other binary
        /// output row. Rows are found by the "DNPBO" name prefix, and the symbol's own name is
        /// excluded. A null name is treated as empty. For other types the list is empty.
        /// </summary>
        private List<ToolboxIoSymbol> FindTripCloseIoSymbols()
        {
            var ioSymbols = new List<ToolboxIoSymbol>();
            if (VarType.Equals("BO"))
            {
                System.Data.DataRow[] rows =
                    _currentDataTable.Select(string.Format("Name LIKE 'DNPBO%' and Name <> '{0}'", (_symbol.Name ?? string.Empty).Replace("'", "''")), "", System.Data.DataViewRowState.CurrentRows);
                foreach (System.Data.DataRow row in rows)
                {
                    var tripSymbol = row["MappingTrip"] as ToolboxIoSymbol;
                    if (tripSymbol != null)
                    {
                        ioSymbols.Add(tripSymbol);
                    }

                    var closeSymbol = row["MappingClose"] as ToolboxIoSymbol;
                    if (closeSymbol != null)
                    {
                        ioSymbols.Add(closeSymbol);
                    }
                }
            }

            return ioSymbols;
        }

        /// <summary>
        /// The trip and close panels follow at +46 and +92, all at the single map panel's X. For
        /// example, 136 gives 136, 182 and 228.
        /// </summary>
        private void MoveIoMap(int labely)
        {
            ioMapPanel.Location = new System.Drawing.Point(ioMapPanel.Location.X, labely);
            ioMapTripPanel.Location = new System.Drawing.Point(ioMapPanel.Location.X, labely + 46);
            ioMapClosePanel.Location = new System.Drawing.Point(ioMapPanel.Location.X, labely + 92);
        }

        private void SetEventVariationEnabling()
        {
            // Index 0 is the "None" class, which disables the event variation.
            eventVarCombo.Enabled = classCombo.SelectedIndex != 0;
        }

        /// <summary>
        /// The same rule applied to the frozen class and the frozen event variation.
        /// </summary>
        private void SetFrozenEventVariationEnabling()
        {
            frozenEventVarCombo.Enabled = frozenClassCombo.SelectedIndex != 0;
        }

        /// <summary>
        /// Counters show the frozen rows without thresholds, with the I/O map at y 274.
        /// </summary>
        private void SetupBC()
        {
            Enablize(true, false);
            MoveIoMap(274);
            ioMapPanel.Enabled = (true);
        }

        /// <summary>
        /// Only delegates to UpdateDisplayedThresholds.
        /// </summary>
        private void SetupHighLowLimits()
        {
            UpdateDisplayedThresholds();
        }

        /// <summary>
        /// Uses type 0 when there is no symbol.
        /// </summary>
        private void SetupIoMapping()
        {
            int refDef = 0;
            if (_symbol != null)
            {
                refDef = _symbol.RefDefType;
            }

            SetupIoMapping(refDef);
        }

        /// <summary>
        /// Also re-evaluates the event variation enabling, because choosing "None" disables it.
        /// </summary>
        private void ClassComboSelectedIndexChanged(object sender, EventArgs e)
        {
            _params.Class.Value = classCombo.SelectedIndex;
            SetEventVariationEnabling();
        }

        /// <summary>
        /// Reads RefDefType, which comes from the symbol and not from the combo unless overridden,
        /// then reruns the whole Setup.
        /// </summary>
        private void DataTypeComboSelectedIndexChanged(object sender, EventArgs e)
        {
            _params.RefDefType = RefDefType;
            Setup();
        }

        private void LowLimitAbsValueChanged(object sender, EventArgs e)
        {
            _params.LowLimitNumeric.Value = lowLimitAbsNumeric.Value;
        }

        private void HighLimitAbsValueChanged(object sender, EventArgs e)
        {
            _params.HighLimitNumeric.Value = highLimitAbsNumeric.Value;
        }

        private void DeadbandAbsValueChanged(object sender, EventArgs e)
        {
            _params.DeadbandNumeric.Value = deadbandAbsNumeric.Value;
        }

        private void DeadbandPercentageValueChanged(object sender, EventArgs e)
        {
            _params.DeadbandPercent.Value = deadbandPercentNumeric.Value;
        }

        private void FrozenClassComboSelectedIndexChanged(object sender, EventArgs e)
        {
            _params.FrozenClass.Value = frozenClassCombo.SelectedIndex;
        }

        private void HighLimitPercentageValueChanged(object sender, EventArgs e)
        {
            _params.HighLimitPercent.Value = highLimitPercentNumeric.Value;
        }

        /// <summary>
        /// After storing the close mapping, both lists are rebuilt so that the chosen channel is
        /// removed from the trip list.
        /// </summary>
        private void IOMapCloseComboSelectedIndexChanged(object sender, EventArgs e)
        {
            _params.MappingClose = MappedIoSymbolClose;
            RepopulateTripCloseCombos();
            SetupHighLowLimits();
        }

        /// <summary>
        /// Hands the new single mapping (or null for "No Mapping") to _params, then refreshes the
        /// thresholds, whose ranges come from _params.
        /// </summary>
        private void IOMapComboSelectedIndexChanged(object sender, EventArgs e)
        {
            _params.OnIOSymbolChanged(MappedIoSymbol);
            SetupHighLowLimits();
        }

        private void IOMapTripComboSelectedIndexChanged(object sender, EventArgs e)
        {
            _params.MappingTrip = MappedIoSymbolTrip;
            RepopulateTripCloseCombos();
            SetupHighLowLimits();
        }

        private void LowLimitPercentageValueChanged(object sender, EventArgs e)
        {
            _params.LowLimitPercent.Value = lowLimitPercentNumeric.Value;
        }

        private void PopulateTripCloseCombos(DnpSymbolParams param)
        {
            RepopulateTripCloseCombos(param.MappingTrip, param.MappingClose);
        }

        /// <summary>
        /// Rebuilds both lists from the symbols in ioMapCombo. Each list leaves out the channel
        /// chosen in the other, so one channel cannot be both trip and close. For example, with A,
        /// B and C, trip A and close B, the trip list is No Mapping, A, C and the close list is No
        /// Mapping, B, C. A mapping missing from ioMapCombo leaves its list at "No Mapping".
        /// </summary>
        private void RepopulateTripCloseCombos(ToolboxIoSymbol ioSymbolMappedTrip, ToolboxIoSymbol ioSymbolMappedClose)
        {
            if (!_repopulating)
            {
                _repopulating = true;

                // Selections made while rebuilding must not fire the trip and close handlers,
                // which would call back into this method.
                SuspendTripCloseComboReporting();
                ResetCombo(ioMapTripCombo);
                ResetCombo(ioMapCloseCombo);
                foreach (object itemObj in ioMapCombo.Items)
                {
                    var item = itemObj as ToolboxIoSymbol;
                    if (item != null)
                    {
                        if ((ioSymbolMappedClose == null) || (!item.Equals(ioSymbolMappedClose)))
                        {
                            ioMapTripCombo.Items.Add(item);
                            if (item.Equals(ioSymbolMappedTrip))
                            {
                                ioMapTripCombo.SelectedItem = (item);
                            }
                        }

                        if ((ioSymbolMappedTrip == null) || (!item.Equals(ioSymbolMappedTrip)))
                        {
                            ioMapCloseCombo.Items.Add(item);
                            if (item.Equals(ioSymbolMappedClose))
                            {
                                ioMapCloseCombo.SelectedItem = (item);
                            }
                        }
                    }
                }
                ResumeTripCloseComboReporting();

                _repopulating = false;
            }
        }

        /// <summary>
        /// Only the first nested call detaches, and ResumeTripCloseComboReporting reattaches on the
        /// last one.
        /// </summary>
        private void SuspendTripCloseComboReporting()
        {
            if (Interlocked.Increment(ref _tripCloseBusyCount) == 1)
            {
                ioMapTripCombo.SelectedIndexChanged -= IOMapTripComboSelectedIndexChanged;
                ioMapCloseCombo.SelectedIndexChanged -= IOMapCloseComboSelectedIndexChanged;
            }
        }

        private void ResumeTripCloseComboReporting()
        {
            if (Interlocked.Decrement(ref _tripCloseBusyCount) == 0)
            {
                ioMapTripCombo.SelectedIndexChanged += IOMapTripComboSelectedIndexChanged;
                ioMapCloseCombo.SelectedIndexChanged += IOMapCloseComboSelectedIndexChanged;
            }
        }

        /// <summary>
        /// Item 0 is a plain string. DisplayMember makes the symbol items added later show their
        /// Description, and unsorted keeps "No Mapping" at index 0.
        /// </summary>
        private void ResetCombo(ComboBox comboBox)
        {
            comboBox.Items.Clear();
            comboBox.Items.Add("No Mapping");
            comboBox.SelectedIndex = (0);
            comboBox.DisplayMember = "Description";
            comboBox.Sorted = false;
        }

        /// <summary>
        /// Passes the current selections, or null where "No Mapping" is selected.
        /// </summary>
        private void RepopulateTripCloseCombos()
        {
            RepopulateTripCloseCombos(ioMapTripCombo.SelectedIndex > 0 ? ioMapTripCombo.SelectedItem as ToolboxIoSymbol : null,
                                      ioMapCloseCombo.SelectedIndex > 0 ? ioMapCloseCombo.SelectedItem as ToolboxIoSymbol : null);
        }

        /// <summary>
        /// The static variation is applied together with the mapped I/O symbol, then the thresholds
        /// are redrawn because their ranges come from _params.
        /// </summary>
        private void StaticVarComboSelectedIndexChanged()
        {
            _params.SetStaticVariation(_staticVariationsPresenter.SelectedValue, MappedIoSymbol);
            SetupHighLowLimits();
            UpdateDisplayedThresholds();
        }

        /// <summary>
        /// Sets the ranges, precision and step of every threshold numeric from _params, then their
        /// values. Ranges are set before values so each value is applied against its new bounds.
        /// Percentage fields are hidden for real-valued points.
        /// </summary>
        private void UpdateDisplayedThresholds()
        {
            SuspendChangeNotifications();

            deadbandPercentNumeric.Maximum = 100;
            deadbandPercentNumeric.Minimum = 0;
            highLimitPercentNumeric.Maximum = _params.MaximumPercentage;
            highLimitPercentNumeric.Minimum = _params.MinimumPercentage;
            lowLimitPercentNumeric.Maximum = _params.MaximumPercentage;
            lowLimitPercentNumeric.Minimum = _params.MinimumPercentage;
            deadbandPercentNumeric.DecimalPlaces = 0;
            highLimitPercentNumeric.DecimalPlaces = 0;
            lowLimitPercentNumeric.DecimalPlaces = 0;
            // GetIncrement(100) picks the key 1000, so the deadband percentage steps by 5.
            deadbandPercentNumeric.Increment = (GetIncrement(100));
            highLimitPercentNumeric.Increment = Math.Max(GetIncrement(_params.LimitsRangePercentage), 1);
            lowLimitPercentNumeric.Increment = Math.Max(GetIncrement(_params.LimitsRangePercentage), 1);
            UiUtils.SetValue(deadbandPercentNumeric, (decimal) _params.DeadbandPercent);
            UiUtils.SetValue(highLimitPercentNumeric, (decimal) _params.HighLimitPercent);
            UiUtils.SetValue(lowLimitPercentNumeric, (decimal) _params.LowLimitPercent);

            deadbandAbsNumeric.Maximum = _params.DeadbandRangeNumeric;
            deadbandAbsNumeric.Minimum = 0;
            // Taking the larger and smaller of the two bounds keeps Minimum at or below Maximum
            // even when the numeric range is reversed. For example, maximum -10 and minimum 50
            // give -10..50.
            highLimitAbsNumeric.Maximum = Math.Max((decimal) _params.MaximumNumeric, (decimal) _params.MinimumNumeric);
            highLimitAbsNumeric.Minimum = Math.Min((decimal) _params.MaximumNumeric, (decimal) _params.MinimumNumeric);
            lowLimitAbsNumeric.Maximum = Math.Max((decimal) _params.MaximumNumeric, (decimal) _params.MinimumNumeric);
            lowLimitAbsNumeric.Minimum = Math.Min((decimal) _params.MaximumNumeric, (decimal) _params.MinimumNumeric);
            deadbandAbsNumeric.DecimalPlaces = (ThresoldDecimalPlaces);
            highLimitAbsNumeric.DecimalPlaces = (ThresoldDecimalPlaces);
            lowLimitAbsNumeric.DecimalPlaces = (ThresoldDecimalPlaces);
            deadbandAbsNumeric.Increment = Math.Max(GetIncrement(_params.DeadbandRangeNumeric), 1);
            highLimitAbsNumeric.Increment = Math.Max(GetIncrement(_params.LimitsRangeAbs), 1);
            lowLimitAbsNumeric.Increment = Math.Max(GetIncrement(_params.LimitsRangeAbs), 1);
            UiUtils.SetValue(deadbandAbsNumeric, (decimal) _params.DeadbandNumeric);
            UiUtils.SetValue(highLimitAbsNumeric, (decimal) _params.HighLimitNumeric);
            UiUtils.SetValue(lowLimitAbsNumeric, (decimal) _params.LowLimitNumeric);

            bool showPercent = !_params.IsReal;
            lowLimitPercentNumeric.Visible = (showPercent);
            highLimitPercentNumeric.Visible = (showPercent);
            deadbandPercentNumeric.Visible = (showPercent);
            percentLabel1.Visible = (showPercent);
            percentLabel2.Visible = (showPercent);
            percentLabel3.Visible = (showPercent);
            percentLabel4.Visible = (showPercent);
            percentLabel5.Visible = (showPercent);
            percentLabel6.Visible = (showPercent);

            ResumeChangeNotifications();
        }

        /// <summary>
        /// Only the outermost call, when the level drops to 0, reattaches the handlers and resumes
        /// the trip/close and presenter notifications.
        /// </summary>
        private void ResumeChangeNotifications()
        {
            if (Interlocked.Decrement(ref _suspendedNotificationsLevel) == 0)
            {
                classCombo.SelectedIndexChanged += (ClassComboSelectedIndexChanged);
                frozenClassCombo.SelectedIndexChanged += (FrozenClassComboSelectedIndexChanged);
                dataTypeCombo.SelectedIndexChanged += (DataTypeComboSelectedIndexChanged);
                deadbandPercentNumeric.ValueChanged += (DeadbandPercentageValueChanged);
                highLimitPercentNumeric.ValueChanged += (HighLimitPercentageValueChanged);
                lowLimitPercentNumeric.ValueChanged += (LowLimitPercentageValueChanged);
                deadbandAbsNumeric.ValueChanged += (DeadbandAbsValueChanged);
                highLimitAbsNumeric.ValueChanged += (HighLimitAbsValueChanged);
                lowLimitAbsNumeric.ValueChanged += (LowLimitAbsValueChanged);
                ioMapCombo.SelectedIndexChanged += (IOMapComboSelectedIndexChanged);
                ResumeTripCloseComboReporting();
                _eventVariationsPresenter.ResumeNotifications();
                _staticVariationsPresenter.ResumeNotifications();
                _frozenStaticVariationsPresenter.ResumeNotifications();
                _frozenEventVariationsPresenter.ResumeNotifications();
            }
        }

        /// <summary>
        /// Only the outermost call, when the level rises to 1, detaches. Removing a handler that
        /// was never attached is a no-op, which matters for the first call made before any Resume.
        /// </summary>
        private void SuspendChangeNotifications()
        {
            if (Interlocked.Increment(ref _suspendedNotificationsLevel) == 1)
            {
                classCombo.SelectedIndexChanged -= (ClassComboSelectedIndexChanged);
                frozenClassCombo.SelectedIndexChanged -= (FrozenClassComboSelectedIndexChanged);
                dataTypeCombo.SelectedIndexChanged -= (DataTypeComboSelectedIndexChanged);
                deadbandPercentNumeric.ValueChanged -= (DeadbandPercentageValueChanged);
                highLimitPercentNumeric.ValueChanged -= (HighLimitPercentageValueChanged);
                lowLimitPercentNumeric.ValueChanged -= (LowLimitPercentageValueChanged);
                deadbandAbsNumeric.ValueChanged -= (DeadbandAbsValueChanged);
                highLimitAbsNumeric.ValueChanged -= (HighLimitAbsValueChanged);
                lowLimitAbsNumeric.ValueChanged -= (LowLimitAbsValueChanged);
                ioMapCombo.SelectedIndexChanged -= (IOMapComboSelectedIndexChanged);
                SuspendTripCloseComboReporting();
                _eventVariationsPresenter.SuspendNotifications();
                _staticVariationsPresenter.SuspendNotifications();
                _frozenStaticVariationsPresenter.SuspendNotifications();
                _frozenEventVariationsPresenter.SuspendNotifications();
            }
        }

        /// <summary>
        /// Returns the step listed for the first key strictly greater than the range, with the keys
        /// visited in the order listed. For example, 50 gives 0.5, 100 gives 5 and 2500 gives 50. A
        /// range of 2500000 or more gives 100000. Most callers raise the result to at least 1.
        /// </summary>
        private decimal GetIncrement(decimal range)
        {
            var data = new Dictionary<decimal, decimal> {
                                                            {.001m, .000005m},
                                                            {.01m, .00005m},
                                                            {.1m, .0005m},
                                                            {1m, .005m},
                                                            {10, .05m},
                                                            {25, .1m},
                                                            {100, .5m},
                                                            {1000, 5m},
                                                            {2500, 10m},
                                                            {10000, 50m},
                                                            {25000, 100m},
                                                            {100000, 500m},
                                                            {250000, 1000m},
                                                            {1000000, 5000m},
                                                            {2500000, 10000m}
                                                        };

            foreach (decimal key in data.Keys)
            {
                if (key > range)
                {
                    return data[key];
                }
            }
            return 100000;
        }

        private void EventVarComboSelectedIndexChanged()
        {
            // Writes the presenter's selected value into _params.EventVariation.
            _params.EventVariation.Value = _eventVariationsPresenter.SelectedValue;
        }

        private void FrozenStaticVarComboSelectedIndexChanged()
        {
            _params.FrozenStaticVariation.Value = _frozenStaticVariationsPresenter.SelectedValue;
        }

        private void FrozenEventVarComboSelectedIndexChanged()
        {
            _params.FrozenEventVariation.Value = _frozenEventVariationsPresenter.SelectedValue;
        }

        /// <summary>
        /// Reloads from the current _params; OnChange reaches the controls through this overload.
        /// </summary>
        protected virtual void UpdateControlsFromParams()
        {
            UpdateControlsFromParams(_params);
        }

        /// <summary>
        /// Creates _params if none was supplied, passing this control to it. It then links a frozen
        /// counter to its counter, lays out the panel, and fills the I/O mapping list, in that
        /// order.
        /// </summary>
        protected void Setup()
        {
            if (_params == null)
            {
                _params = new DnpSymbolParams(Rtu, IsaDataSet, VarType, RefDefType, Logger, this);
            }
            CorrelateFCtoBC();
            SetEnables();
            SetupIoMapping();
        }

        /// <summary>
        /// Order matters here. The variation lists load first. Class is set before
        /// SetEventVariationEnabling reads it, and the mapping list, which SetupIoMapping must
        /// already have filled, is selected before the trip/close lists are derived from it. Class
        /// values must lie within the combo's four items. Outside a suspended section, these
        /// selections fire their handlers, which write the same values back into _params.
        /// </summary>
        protected virtual void UpdateControlsFromParams(DnpSymbolParams param)
        {
            _params = param;

            UpdateVariationCombos();

            classCombo.SelectedIndex = (param.Class.Value);
            frozenClassCombo.SelectedIndex = (param.FrozenClass.Value);

            UpdateMappedIoSelection(param);

            PopulateTripCloseCombos(param);

            UpdateDisplayedThresholds();

            ControlActionsMask = param.ControlActions;

            SetEventVariationEnabling();
        }

        /// <summary>
        /// Analog outputs put the I/O map at y 136 and hide the threshold panel that Enablize just
        /// made visible.
        /// </summary>
        protected void SetupAO(int refDef)
        {
            if (refDef == IsaDataSet.IoPoint_D)
            {
                Enablize(false, true);
            }
            else
            {
                Enablize(false, true);
            }
            MoveIoMap(136);
            aiPanel.Visible = false;
        }

        /// <summary>
        /// A binary output with a symbol shows the trip and close panels next to the single map, at
        /// y 182 and 228.
        /// </summary>
        protected void SetupBO()
        {
            Enablize(false, false);

            if (_symbol != null)
            {
                ioMapTripPanel.Visible = (true);
                ioMapClosePanel.Visible = (true);
                MoveIoMap(136);
            }
        }
    }
}
