/*
 * Hosts a modal dialog that creates or edits dictionary variables, either one symbol on the single
 * tab (name, group, initial value, type, retain flag, comment and optional DNP3, Modbus or IEC
 * tabs) or a batch through the multi control. The constructor waits for the data set to finish
 * loading and wraps the given row in a ToolboxSymbol. The Load event then fills the controls and
 * adds the protocol tabs. Key presses, tab switches and DNP parameter changes re-run validation,
 * which together with the external error state decides whether OK is enabled. OK writes the
 * controls back under a lock on the data set, Cancel reverts group edits, and two static fields
 * carry the last chosen type and tab over to the next dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ErrorValidation;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Isagraf.Views;
using RtuAdmin.App.Isagraf.Views.Dictionary.ProtocolsTable;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
    public class DictionaryItemForm : Form, IChangeListener<DnpSymbolParams>, IChangeListener<ErrorStateId>
    {
        /// <summary>
        /// Tab codes used by SelectedTab; its getter and setter map only SINGLETAB and MULTITAB, so
        /// every other value falls back to the single tab.
        /// </summary>
        public const int PROTOCOLTAB = 2;
        public const int MULTITAB = 1;
        public const int SINGLETAB = 0;
        /// <summary>
        /// Passed unchanged to the DNP control when its tab is built.
        /// </summary>
        private readonly DataTable _currentDataTable;
        private readonly IIsaGrafDataSet _isaDataSet;
        private readonly ILogger _logger;
        private readonly bool _newSymbol;
        private readonly bool _readonly;
        private readonly DataRow _row;
        private readonly Rtu _rtu;
        private readonly ValidationController _validationController;
        private DictionaryDnpItemControl _dnpControl;
        /// <summary>
        /// Backing field for EditMode; it also picks the help topic and status text.
        /// </summary>
        private bool _editMode;
        /// <summary>
        /// Set by NameBoxKeyDown and read by the following KeyPress to decide whether the typed
        /// character is kept.
        /// </summary>
        private bool _goodNewKey;
        private DictionaryIecItemControl _iecControl;
        /// <summary>
        /// Result of the last CheckEverything run; Error blocks the OK button.
        /// </summary>
        private ErrorStateId _localErrorState;
        private DictionaryModbusItemControl _modbusControl;
        private ToolboxSymbol _symbol;
        /// <summary>
        /// Last state pushed through IChangeListener&lt;ErrorStateId&gt;; Error blocks the OK
        /// button independently of the local checks.
        /// </summary>
        private ErrorStateId _validationManagerState;

        /// <summary>
        /// Read-only variant: the chained constructor runs first and builds the controls, so the
        /// panel and OK button exist when they are disabled here.
        /// </summary>
        public DictionaryItemForm(IIsaGrafDataSet isaDataSet, DataRow row, Rtu rtu, bool newSymbol, bool readOnly, DataTable currentDataTable, ILogger logger)
            : this(isaDataSet, row, rtu, newSymbol, currentDataTable, logger)
        {
            _readonly = readOnly;

            _logger = logger.GetChild("Symbol");
            singlePanel.Enabled = !_readonly;
            okButton.Enabled = !_readonly;
        }

        public DictionaryItemForm(IIsaGrafDataSet isaDataSet, DataRow row, Rtu rtu, bool newSymbol, DataTable currentDataTable, ILogger logger)
        {
            _logger = logger.GetChild("Symbol");
            // Polls every half second until LoadState leaves Loading, ticking the waiting logger
            // on each pass; the loop ends only when the data set changes state, and the symbol
            // below is built afterwards.
            using (var waitingLogger = new WaitingLogger(TimeSpan.FromSeconds(5), "ISaGRAF data set to load", _logger))
            {
                while (isaDataSet.LoadState == LoadState.Loading)
                {
                    Thread.Sleep(500);
                    waitingLogger.Tick();
                }
            }

            _row = row;
            _isaDataSet = isaDataSet;
            _dnpControl = null;
            _rtu = rtu;
            // The symbol is created before InitializeComponent, so the designer code runs with a
            // symbol already present; CustomInit reads it later on Load.
            _symbol = new ToolboxSymbol(_rtu, _isaDataSet, _row, _logger);
            _newSymbol = newSymbol;
            _currentDataTable = currentDataTable;
            InitializeComponent();
            // Must follow InitializeComponent because errorProvider is created there.
            _validationController = new ValidationController(errorProvider, this);
        }

        /// <summary>
        /// Edit mode removes the multi tab, so afterwards SelectedTab can only report SINGLETAB and
        /// MultiItemControl is null. New mode preselects the type stored in the static
        /// _previousRefDefType by the last single-mode OK. If this is set before the form loads,
        /// CustomInit later reassigns the combo and value box from the symbol.
        /// </summary>
        public bool EditMode
        {
            get { return _editMode; }
            set
            {
                _editMode = value;
                if (_editMode)
                {
                    Text = "Edit Variable";
                    tabControl.TabPages.Remove(multiTab);
                }
                else
                {
                    Text = "New Variable";
                    typeCombo.SelectedValue = _previousRefDefType;
                    valueBox.RefDefType = _previousRefDefType;
                }
            }
        }


        /// <summary>
        /// Precondition: the multi tab must be selected, otherwise MultiItemControl is null.
        /// </summary>
        public string[] MultiHeaders
        {
            get { return MultiItemControl.GetVariableHeaders(); }
        }


        /// <summary>
        /// Returns the multi control only while the multi tab is selected, and null for the single
        /// and protocol tabs.
        /// </summary>
        public IMultiItemControl MultiItemControl
        {
            get
            {
                var result = SelectedTab;

                switch (result)
                {
                    case MULTITAB:
                        return multiControl;
                    default:
                        return null;
                }
            }
        }

        public int SelectedTab
        {
            get
            {
                // Any tab other than the multi tab, including the DNP3, Modbus, IEC and Controls
                // tabs, reports as SINGLETAB.
                var selectedTab = SINGLETAB;
                if (tabControl.SelectedTab == multiTab)
                {
                    selectedTab = MULTITAB;
                }
                return selectedTab;
            }
            set
            {
                TabPage tab;
                switch (value)
                {
                    case MULTITAB:
                        tab = multiTab;
                        break;
                    default:
                        tab = singleTab;
                        break;
                }
                tabControl.SelectedTab = tab;
            }
        }

        /// <summary>
        /// Raised by the DNP change broadcaster registered in AddDnpTab, so edits on the DNP tab
        /// re-run the name and limit checks.
        /// </summary>
        public void OnChange(DnpSymbolParams state)
        {
            CheckEverything();
        }

        public void OpenHelp()
        {
            _logger.Info("Opening help.");
            var contextHelp = new ContextHelp(new UserGuide(this, "User Guide.chm"));
            // Only the single tab gets the edit or new topic; every other tab, protocol tabs
            // included, opens the multi-variable topic.
            if (tabControl.SelectedTab == singleTab)
            {
                contextHelp.Show(_editMode ? HelpTopics.IsaGrafEditVariables : HelpTopics.IsaGrafNewVariable);
            }
            else
            {
                contextHelp.Show(HelpTopics.IsaGrafVariablesMulti);
            }
        }

        /// <summary>
        /// The type may be changed only when the symbol has no protocol and is not an I/O symbol.
        /// </summary>
        public bool RefDefTypeEditable()
        {
            var protocol = ProtocolVarInfos.GetProtocol(_symbol);
            var hasProtocol = protocol != ProtocolVarInfos.NOPROTOCOL;
            return !hasProtocol && !_symbol.IsIoSymbol;
        }

        /// <summary>
        /// Builds a DataView RowFilter for the type combo. For an editable symbol it gives
        /// "(Editable = true) and (Name &lt;&gt; 'LREAL' ...)". For a symbol with RefDefType 5 that
        /// cannot change type it gives "(RefDefType = 5) and (...)". A DNP symbol in group AI or AO
        /// is restricted to the two fixed RefDefType values instead. The seven excluded names are
        /// always appended.
        /// </summary>
        public string TypeFilter()
        {
            var filterEditable = @"Editable = true";
            if (!RefDefTypeEditable())
            {
                filterEditable = @"RefDefType = " + _symbol.RefDefType;
            }
            if (ProtocolVarInfos.IsProtocol(_symbol, ProtocolVarInfos.DNP))
            {
                var dnpGroup = _symbol.GetVarType("DNP");
                if (dnpGroup.Equals("AI") || dnpGroup.Equals("AO"))
                {
                    filterEditable = @"RefDefType = 56 OR RefDefType = 57";
                }
            }
            filterEditable = @"(" + filterEditable + @")" +
                             @" and (Name <> 'LREAL' and Name <> 'LINT' and Name <> 'ULINT' and Name <> 'BYTE' and Name <> 'WORD' and Name <> 'DWORD' and Name <> 'LWORD')";
            return filterEditable;
        }

        /// <summary>
        /// Explicit implementation, so callers reach it only through the interface; it only records
        /// the state and refreshes the OK button.
        /// </summary>
        void IChangeListener<ErrorStateId>.OnChange(ErrorStateId state)
        {
            _validationManagerState = state;
            UpdateOkButtonEnable();
        }

        /// <summary>
        ///     Validates the single variable inputs and updates the OK button.
        /// </summary>
        private void CheckEverything()
        {
            _logger.Debug("Validating.");
            var hadError = false;
            // The later checks overwrite the label text, so the double-underscore message wins
            // over the reserved-word message, which wins over the duplicate-name message. The
            // label is hidden only in the unique branch.
            var result = NameIsUnique();
            if (result)
            {
                nameBox.ForeColor = Color.Black;
                nameErrorLabel.Visible = false;
                hadError = false;
            }
            else
            {
                nameErrorLabel.Text = @"Name already exists";
                nameErrorLabel.Visible = true;
                hadError = true;
            }

            // Single quotes are doubled for the DataTable.Select expression, so O'Brien is queried
            // as Name='O''Brien'.
            var reservedWord = _isaDataSet.TblReservedWords.Select(@"Name='" + nameBox.Text.Replace("'", "''") + @"'");
            if (reservedWord != null && reservedWord.Length > 0)
            {
                nameErrorLabel.Text = @"Reserved word";
                nameErrorLabel.Visible = true;
                hadError = true;
            }

            //names may not start with a double underscore
            if (nameBox.Text.Length > 1 && nameBox.Text[0] == '_' && nameBox.Text[1] == '_')
            {
                nameErrorLabel.Text = @"Cannot start a name with ""__""";
                nameErrorLabel.Visible = true;
                hadError = true;
            }

            // Both DNP limit texts must parse as decimals, and low must be strictly below high.
            // For example, 10 and 10 or "abc" and 5 mark the form as failed, but no label text is
            // set for them.
            if (_dnpControl != null)
            {
                var lowLimovertext = _dnpControl.lowLimitAbsNumeric.Text;
                var highLimoverText = _dnpControl.highLimitAbsNumeric.Text;
                var lowLim = 0M;
                var highLim = 0M;
                result = decimal.TryParse(lowLimovertext, out lowLim);
                if (result)
                {
                    result = decimal.TryParse(highLimoverText, out highLim);
                }
                hadError = hadError || !result || !(lowLim < highLim);
            }

            // An empty name fails silently: no message is shown, but OK stays disabled.
            if (nameBox.Text.Length == 0)
            {
                hadError = true;
            }

            _localErrorState = hadError ? ErrorStateId.Error : ErrorStateId.Clear;
            UpdateOkButtonEnable();
        }

        /// <summary>
        /// Runs on Load, once the controls exist. Setting the combo's DataSource and SelectedValue
        /// can raise TypeComboSelectedIndexChanged, and at that point no DNP control has been
        /// created yet.
        /// </summary>
        private void CustomInit()
        {
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            multiControl.Setup(_rtu, _isaDataSet, okButton, _logger);
            nameBox.Text = _symbol.Name;
            singleTab.Text = _newSymbol ? @"Single" : @"General";

            /// get list of data types

            var dv = new DataView(_isaDataSet.TblDefinitionType);
            var filter = TypeFilter();
            dv.RowFilter = filter;
            // ValueMember is set before DataSource so the binding yields RefDefType values rather
            // than row views.
            typeCombo.ValueMember = @"RefDefType";
            typeCombo.DataSource = dv;
            typeCombo.DisplayMember = @"Name";
            var index = _symbol.RefDefType;
            typeCombo.SelectedValue = index;

            valueBox.RefDefType = index;
            var value = _symbol.Value;
            // The value box is filled only when the symbol value is a string; otherwise it keeps
            // its designer value.
            if (value.GetType().Equals(typeof (string)))
            {
                valueBox.Val = (string) value;
            }
            // I/O symbols are forced to non-retained before the checkbox is set, so the box shows
            // unchecked and cannot be changed.
            if (_symbol.IsIoSymbol)
            {
                _symbol.IsRetain = false;
                retainCheck.Enabled = false;
            }
            retainCheck.Checked = _symbol.IsRetain;
            // Assigned after retainCheck.Checked because setting Checked can raise
            // RetainCheckCheckedChanged, which applies only the retain rule. The value is editable
            // only if the symbol is not retained, has no wiring, RefAttribute is not 1 and
            // RefVarInstance is 1.
            valueBox.Enabled = !retainCheck.Checked && _symbol.Wiring.Length == 0 && _symbol.RefAttribute != 1 && _symbol.RefVarInstance == 1;
            typeCombo.Enabled = _symbol.RefVarInstance == 1;
            // Protocol tabs are added only for local symbols; each Add method guards against
            // adding its tab twice.
            if (_symbol.IsLocal())
            {
                if (ProtocolVarInfos.IsProtocol(_symbol, ProtocolVarInfos.DNP))
                {
                    AddDnpTab();
                }
                if (ProtocolVarInfos.IsProtocol(_symbol, ProtocolVarInfos.MODBUS))
                {
                    AddModbusTab();
                }
                if (ProtocolVarInfos.IsProtocol(_symbol, ProtocolVarInfos.IEC))
                {
                    AddIecTab();
                }
            }
            groupControl.Setup(_isaDataSet.Groups, _symbol, _logger);
            commentBox.Text = _symbol.SingleTextLine;
        }

        /// <summary>
        /// Builds a per-dialog broadcaster with two listeners, the DNP control and this form. Both
        /// are notified once by hand so the control shows the current parameters and
        /// CheckEverything, now seeing a non-null _dnpControl, validates the limits immediately.
        /// </summary>
        private void AddDnpTab()
        {
            if (_dnpControl == null)
            {
                _logger.Debug("Adding DNP tab");
                var changeBroadcaster = new ChangeBroadcaster<DnpSymbolParams>();
                var state = new DnpSymbolParams(_rtu, _symbol, _symbol.GetVarType("DNP"), _logger, changeBroadcaster);
                state.Symbol = _symbol;
                _dnpControl = new DictionaryDnpItemControl(_rtu, _isaDataSet, _symbol, _currentDataTable, _logger, state, _validationController);
                changeBroadcaster.AddListener(_dnpControl);
                var dnpPage = new TabPage("DNP3") {Name = "dnpTab"};
                dnpPage.Controls.Add(_dnpControl);
                tabControl.Controls.Add(dnpPage);
                changeBroadcaster.AddListener(this);
                _dnpControl.OnChange(state);
                OnChange(state);

                // A Controls tab is added only when the DNP control exposes binary-output
                // controls.
                if (_dnpControl.BOControls != null)
                {
                    var controlsPage = new TabPage("Controls");
                    controlsPage.Controls.Add(_dnpControl.BOControls);
                    tabControl.Controls.Add(controlsPage);
                }
            }
        }

        /// <summary>
        /// The IEC tab is created only when the symbol's IEC address belongs to this RTU. Otherwise
        /// _iecControl stays null and DoSingleModeOk takes no I/O symbol from it.
        /// </summary>
        private void AddIecTab()
        {
            if (_iecControl == null)
            {
                _logger.Debug("Adding IEC tab.");
                var varRtu = _symbol.GetAddress(ProtocolVarInfos.IecInfo.Prefix);
                var proto = ProtocolVarInfos.IsProtocol(_symbol, ProtocolVarInfos.IEC);
                if (proto)
                {
                    if (varRtu == _rtu.Number)
                    {
                        _iecControl = new DictionaryIecItemControl(_rtu, _isaDataSet, _symbol, _logger);
                        var iecPage = new TabPage("IEC");
                        iecPage.Controls.Add(_iecControl);
                        tabControl.Controls.Add(iecPage);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the IEC tab, with the address read under the "MOD" prefix; without a
        /// matching RTU number no Modbus tab or control exists.
        /// </summary>
        private void AddModbusTab()
        {
            if (_modbusControl == null)
            {
                _logger.Debug("Adding Modbus tab.");
                var varRtu = _symbol.GetAddress("MOD");
                var proto = ProtocolVarInfos.IsProtocol(_symbol, ProtocolVarInfos.MODBUS);
                if (proto)
                {
                    if (varRtu == _rtu.Number)
                    {
                        _modbusControl = new DictionaryModbusItemControl(_rtu, _isaDataSet, _symbol);
                        var modbusPage = new TabPage("Modbus");
                        modbusPage.Controls.Add(_modbusControl);
                        tabControl.Controls.Add(modbusPage);
                    }
                }
            }
        }

        private void DictionaryItemFormHelpButtonClicked(object sender, CancelEventArgs e)
        {
            OpenHelp();
        }

        private void DictionaryItemFormHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

        /// <summary>
        /// For new symbols, the tab last chosen in any dialog instance, held in the static
        /// _selectedTab, is reselected before the status text is set.
        /// </summary>
        private void DictionaryItemFormLoad(object sender, EventArgs e)
        {
            _logger.Info("Loading dictionary symbol dialog.");
            CustomInit();

            if (_newSymbol)
            {
                if ((_selectedTab == SINGLETAB) || (_selectedTab == MULTITAB))
                {
                    SelectedTab = _selectedTab;
                }
            }

            if (EditMode)
            {
                ToolboxApplication.RootForm.SetStatusText("Editing variable");
            }
            else if (_newSymbol)
            {
                ToolboxApplication.RootForm.SetStatusText("Adding variable");
            }
            else
            {
                ToolboxApplication.RootForm.ClearStatusText();
            }
        }

        /// <summary>
        /// Only confirms the batch size and creates nothing itself. At 2500 rows or more the user
        /// is asked, so 3000 rows prompts and 2499 does not; Cancel returns false.
        /// </summary>
        private bool DoMultiModeOk()
        {
            var numRows = MultiItemControl.GetNumRows();

            if (numRows >= 2500)
            {
                var message = "You are about to create " + numRows + " variables.\r\nProceed?";
                var result = MessageBox.Show(message, "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the single-tab controls into the symbol and its row. The protocol is captured
        /// before any change and compared with the protocol computed after the name, type and group
        /// are written, so a change of protocol can be detected.
        /// </summary>
        private void DoSingleModeOk()
        {
            var currentProtocol = ProtocolVarInfos.GetProtocol(_symbol);


            var item = typeCombo.SelectedValue;
            if (item != null)
            {
                var typeAtInt = (int) item;
                _symbol.RefDefType = typeAtInt;
                // The CRC column is written without a Contains guard, unlike the optional columns
                // below.
                _row["CRCInitValueType"] = _isaDataSet.GetCrc(typeAtInt);
            }
            _symbol.Name = nameBox.Text;
            if (valueBox.Enabled)
            {
                _symbol.Value = valueBox.Val;
            }
            else
            {
                // A disabled value box clears the stored initial value to an empty string.
                _symbol.Value = @"";
            }
            _symbol.IsRetain = retainCheck.Checked;
            // Remembered in a static field so the next new-variable dialog preselects this type.
            _previousRefDefType = _symbol.RefDefType;
            // Optional row columns are written only if present, and failures are logged as
            // warnings so the OK path continues.
            try
            {
                if (_row.Table.Columns.Contains(@"RefDefName"))
                {
                    _row[@"RefDefName"] = typeCombo.Text;
                }
            }
            catch (Exception ex)
            {
                _logger.WarnException("Exception thrown while updating Description column.", ex);
            }
            try
            {
                if (_row.Table.Columns.Contains(@"Image"))
                {
                    _row[@"Image"] = @"Image." + DictionaryOutlookTable.SymbolIconNum(_symbol);
                }
            }
            catch (Exception ex)
            {
                _logger.WarnException("Exception thrown while updating Image column.", ex);
            }

            _symbol.RefGroup = groupControl.RefGroup;
            // Commits group edits made in the group control; CancelButtonClick reverts them
            // instead.
            _isaDataSet.Groups.Accept();

            var oldIoSym = _symbol.ToolboxIoSym;
            ToolboxIoSymbol newIoSym = null;

            var newProtocol = ProtocolVarInfos.GetProtocol(_symbol);
            ProtocolVariableInfo info = null;
            // info stays null without a protocol; the branches below that use it run only when the
            // new protocol is DNP, Modbus or IEC.
            if (newProtocol != ProtocolVarInfos.NOPROTOCOL)
            {
                info = ProtocolVarInfos.Infos[newProtocol];
            }

            // On entering DNP the current I/O symbol becomes the DNP mapping, the group is set
            // from the protocol info, and the DNP parameters are saved.
            if (currentProtocol != ProtocolVarInfos.DNP && newProtocol == ProtocolVarInfos.DNP)
            {
                _symbol.DnpParams.Mapping = _symbol.ToolboxIoSym;
                _symbol.RefGroup = info.GetGroupId(_symbol);
                newIoSym = _symbol.ToolboxIoSym;
                _symbol.DnpParams.Save();
            }
            if ((currentProtocol != ProtocolVarInfos.MODBUS && newProtocol == ProtocolVarInfos.MODBUS)
                || (currentProtocol != ProtocolVarInfos.IEC && newProtocol == ProtocolVarInfos.IEC))
            {
                _symbol.RefGroup = info.GetGroupId(_symbol);
                newIoSym = _symbol.ToolboxIoSym;
            }
            // An existing protocol tab takes precedence: its selected I/O symbol replaces any
            // value chosen by the transition branches above.
            if (_dnpControl != null && newProtocol == ProtocolVarInfos.DNP)
            {
                var dnpPayload = _dnpControl.UpdateParamsFromControls();
                _dnpControl.SaveParams();
                newIoSym = dnpPayload.Mapping;
            }
            if (_modbusControl != null && newProtocol == ProtocolVarInfos.MODBUS)
            {
                newIoSym = _modbusControl.SelectedIoSymbol;
            }
            if (_iecControl != null && newProtocol == ProtocolVarInfos.IEC)
            {
                newIoSym = _iecControl.SelectedIoSymbol;
                _iecControl.SaveParams();
            }
            _symbol.SingleTextLine = commentBox.Text;

            try
            {
                if (_row.Table.Columns.Contains(@"Description"))
                {
                    _row[@"Description"] = _symbol.Description;
                }
            }
            catch (Exception ex)
            {
                _logger.WarnException("Exception thrown while updating Description column.", ex);
            }

            // Relinking runs only for existing symbols. New I/O link: the I/O symbol absorbs the
            // symbol, and _symbol is replaced by the returned instance. Different link: the symbol
            // is released from the old one and the released symbol is absorbed into the new one.
            // Link removed: the symbol is released from the old one.
            if (!_newSymbol)
            {
                if (oldIoSym == null && newIoSym != null)
                {
                    _symbol = newIoSym.Absorb(_symbol);
                }
                else if ((oldIoSym != null) && (newIoSym != null) && (oldIoSym.RefSymbols != newIoSym.RefSymbols))
                {
                    var abandonedSym = oldIoSym.Unabsorb(_symbol);
                    if (abandonedSym != null)
                    {
                        newIoSym.Absorb(abandonedSym);
                    }
                }
                //deleting old io symbol if no protocol tab specified for it
                else if (oldIoSym != null && newIoSym == null)
                {
                    oldIoSym.Unabsorb(_symbol);
                }
            }
        }

        /// <summary>
        ///     Checks if the symbol name proposed for symbol is valid.
        /// </summary>
        /// <returns>True if the name is valid or unchanged</returns>
        private bool NameIsUnique()
        {
            var textBoxText = nameBox.Text;
            if (textBoxText.Equals(_symbol.Name))
            {
                return true;
            }
            var item = _isaDataSet.Symbols.Get(textBoxText, _symbol.RefScope, _symbol.RefResourcePOU);
            return item == null;
        }


        /// <summary>
        /// The Cancel button's DialogResult closes the form; this handler only reverts group edits.
        /// </summary>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            _logger.Info("User has elected to cancel.");
            _isaDataSet.Groups.Revert();
        }

        /// <summary>
        /// Decides at KeyDown whether the character from the next KeyPress is kept. Letters are
        /// accepted with any modifier, but digits only without one. An underscore comes from
        /// Shift+OemMinus and is refused when the caret is at 1 after a leading '_'. Space is
        /// accepted except at the start.
        /// </summary>
        private void NameBoxKeyDown(object sender, KeyEventArgs e)
        {
            _goodNewKey = false;

            var isLetter = e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z;
            var isNumber = ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)) && e.Modifiers == Keys.None;
            var isDelete = e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete;
            var isShiftKey = e.KeyCode == Keys.ShiftKey;
            var selectionStart = nameBox.SelectionStart;
            var isUnderBar = e.KeyValue == (int) Keys.OemMinus && e.Shift;
            if (isUnderBar && selectionStart == 1 && nameBox.Text[0] == '_')
            {
                isUnderBar = false;
            }
            var isSpace = e.KeyCode == Keys.Space && selectionStart > 0;
            // A lone Shift press leaves the flag false.
            if (!isShiftKey)
            {
                _goodNewKey = isLetter || isNumber || isDelete || isUnderBar || isSpace;
            }

            // Marks Backspace or Delete as rejected when the first and third characters are '_'.
            // For example, deleting x from "_x_y" would give "__y".
            if (nameBox.Text.Length > 2)
            {
                if (isDelete && nameBox.Text[0] == '_' && nameBox.Text[2] == '_')
                {
                    _goodNewKey = false;
                }
            }

            // Marks Delete as rejected when the second and third characters are '_'. For example,
            // deleting a from "a__b" would give "__b".
            if ((nameBox.Text.Length > 2) && (e.KeyCode == Keys.Delete) && (nameBox.Text[1] == '_') && (nameBox.Text[2] == '_'))
            {
                _goodNewKey = false;
            }
        }

        /// <summary>
        /// Spaces are stored as underscores, and keys rejected at KeyDown are swallowed here.
        /// </summary>
        private void nameBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                e.KeyChar = '_';
            }
            if (!_goodNewKey)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs on key release, after the text box has applied the edit, so validation sees the new
        /// text.
        /// </summary>
        private void nameBox_KeyUp(object sender, KeyEventArgs e)
        {
            CheckEverything();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            _logger.Info("OK button clicked.");
            // Locks on the data set object so the write-back is serialised with any other code
            // that locks the same instance.
            lock (_isaDataSet)
            {
                // Every tab except the multi tab, protocol tabs included, goes through single
                // mode. DialogResult None keeps the dialog open when the batch is declined;
                // otherwise the OK button's DialogResult closes it.
                if (tabControl.SelectedTab == multiTab)
                {
                    if (!DoMultiModeOk())
                    {
                        DialogResult = DialogResult.None;
                    }
                }
                else
                {
                    DoSingleModeOk();
                }
            }

            if (EditMode)
            {
                ToolboxApplication.RootForm.SetStatusText("Variable edited");
            }
            else
            {
                ToolboxApplication.RootForm.ClearStatusText();
            }
        }

        /// <summary>
        /// Applies only the retain rule; the wiring, attribute and instance conditions from
        /// CustomInit are not rechecked here.
        /// </summary>
        private void RetainCheckCheckedChanged(object sender, EventArgs e)
        {
            valueBox.Enabled = !retainCheck.Checked;
        }

        /// <summary>
        /// Stores the choice in the static _selectedTab for the next new-symbol dialog, then
        /// re-validates the tab now shown.
        /// </summary>
        private void TabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            var tab = tabControl.SelectedTab;
            _selectedTab = SelectedTab;
            if (tab == singleTab)
            {
                CheckEverything();
            }
            if (tab == multiTab)
            {
                multiControl.CheckEverything();
            }
        }

        /// <summary>
        /// A null or non-integer selection falls back to type 6. The chosen type is passed to the
        /// value box and, when a DNP tab exists, to the DNP control.
        /// </summary>
        private void TypeComboSelectedIndexChanged(object sender, EventArgs e)
        {
            var item = typeCombo.SelectedValue;
            var typeAtInt = 6;
            if (item != null)
            {
                if (item.GetType().Equals(typeof (int)))
                {
                    typeAtInt = (int) item;
                }
                else
                {
                    typeAtInt = 6;
                }
            }

            valueBox.RefDefType = typeAtInt;
            if (_dnpControl != null)
            {
                _dnpControl.OnDataTypeChanged(typeAtInt);
            }
        }

        /// <summary>
        /// OK is enabled only when neither the external state nor the local checks report Error and
        /// the form is not read-only.
        /// </summary>
        private void UpdateOkButtonEnable()
        {
            okButton.Enabled = (_validationManagerState != ErrorStateId.Error) && (_localErrorState != ErrorStateId.Error) && !_readonly;
        }

        #region Windows Form Designer generated code

        #region Private Methods and Operators

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof (DictionaryItemForm));
            okButton = new Button();
            tabControl = new TabControl();
            singleTab = new TabPage();
            nameErrorLabel = new Label();
            singlePanel = new Panel();
            nameBox = new TextBox();
            topLabel = new Label();
            commentBox = new TextBox();
            nameLabel = new Label();
            commentLabel = new Label();
            typeLabel = new Label();
            label1 = new Label();
            valueLabel = new Label();
            groupControl = new GroupControl();
            typeCombo = new ComboBox();
            retainCheck = new CheckBox();
            label11 = new Label();
            valueBox = new SymbolDataControl();
            multiTab = new TabPage();
            multiControl = new DictionaryItemMultiControl();
            cancelButton = new Button();
            errorProvider = new ErrorProvider(components);
            tabControl.SuspendLayout();
            singleTab.SuspendLayout();
            singlePanel.SuspendLayout();
            multiTab.SuspendLayout();
            ((ISupportInitialize) (errorProvider)).BeginInit();
            SuspendLayout();
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(248, 424);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 5;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // tabControl
            // 
            tabControl.Controls.Add(singleTab);
            tabControl.Controls.Add(multiTab);
            tabControl.Location = new Point(10, 10);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(394, 408);
            tabControl.TabIndex = 3;
            tabControl.SelectedIndexChanged += new EventHandler(TabControlSelectedIndexChanged);
            // 
            // singleTab
            // 
            singleTab.BackColor = SystemColors.ButtonHighlight;
            singleTab.Controls.Add(nameErrorLabel);
            singleTab.Controls.Add(singlePanel);
            singleTab.Location = new Point(4, 22);
            singleTab.Name = "singleTab";
            singleTab.Padding = new Padding(3);
            singleTab.Size = new Size(386, 382);
            singleTab.TabIndex = 0;
            singleTab.Text = "Single";
            // 
            // nameErrorLabel
            // 
            nameErrorLabel.AutoSize = true;
            nameErrorLabel.ForeColor = Color.Red;
            nameErrorLabel.Location = new Point(150, 59);
            nameErrorLabel.Name = "nameErrorLabel";
            nameErrorLabel.Size = new Size(0, 13);
            nameErrorLabel.TabIndex = 29;
            // 
            // singlePanel
            // 
            singlePanel.Controls.Add(nameBox);
            singlePanel.Controls.Add(topLabel);
            singlePanel.Controls.Add(commentBox);
            singlePanel.Controls.Add(nameLabel);
            singlePanel.Controls.Add(commentLabel);
            singlePanel.Controls.Add(typeLabel);
            singlePanel.Controls.Add(label1);
            singlePanel.Controls.Add(valueLabel);
            singlePanel.Controls.Add(groupControl);
            singlePanel.Controls.Add(typeCombo);
            singlePanel.Controls.Add(retainCheck);
            singlePanel.Controls.Add(label11);
            singlePanel.Controls.Add(valueBox);
            singlePanel.Location = new Point(0, 0);
            singlePanel.Name = "singlePanel";
            singlePanel.Size = new Size(380, 366);
            singlePanel.TabIndex = 1004;
            // 
            // nameBox
            // 
            nameBox.Location = new Point(23, 56);
            nameBox.MaxLength = 128;
            nameBox.Name = "nameBox";
            nameBox.Size = new Size(121, 20);
            nameBox.TabIndex = 1;
            nameBox.KeyDown += new KeyEventHandler(NameBoxKeyDown);
            nameBox.KeyPress += new KeyPressEventHandler(nameBox_KeyPress);
            nameBox.KeyUp += new KeyEventHandler(nameBox_KeyUp);
            // 
            // topLabel
            // 
            topLabel.AutoSize = true;
            topLabel.ForeColor = SystemColors.ActiveCaption;
            topLabel.Location = new Point(10, 10);
            topLabel.Name = "topLabel";
            topLabel.Size = new Size(70, 13);
            topLabel.TabIndex = 26;
            topLabel.Text = "New Variable";
            // 
            // commentBox
            // 
            commentBox.Location = new Point(23, 240);
            commentBox.MaxLength = 128;
            commentBox.Name = "commentBox";
            commentBox.Size = new Size(300, 20);
            commentBox.TabIndex = 1003;
            // 
            // nameLabel
            // 
            nameLabel.AutoSize = true;
            nameLabel.Location = new Point(20, 40);
            nameLabel.Name = "nameLabel";
            nameLabel.Size = new Size(38, 13);
            nameLabel.TabIndex = 1;
            nameLabel.Text = "Name:";
            // 
            // commentLabel
            // 
            commentLabel.AutoSize = true;
            commentLabel.Location = new Point(20, 224);
            commentLabel.Name = "commentLabel";
            commentLabel.Size = new Size(54, 13);
            commentLabel.TabIndex = 1002;
            commentLabel.Text = "Comment:";
            // 
            // typeLabel
            // 
            typeLabel.AutoSize = true;
            typeLabel.Location = new Point(20, 178);
            typeLabel.Name = "typeLabel";
            typeLabel.Size = new Size(34, 13);
            typeLabel.TabIndex = 3;
            typeLabel.Text = "Type:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(20, 86);
            label1.Name = "label1";
            label1.Size = new Size(39, 13);
            label1.TabIndex = 1001;
            label1.Text = "Group:";
            // 
            // valueLabel
            // 
            valueLabel.AutoSize = true;
            valueLabel.Location = new Point(20, 132);
            valueLabel.Name = "valueLabel";
            valueLabel.Size = new Size(64, 13);
            valueLabel.TabIndex = 8;
            valueLabel.Text = "Initial Value:";
            // 
            // groupControl
            // 
            groupControl.Location = new Point(23, 102);
            groupControl.Name = "groupControl";
            groupControl.RefGroup = 0;
            groupControl.Size = new Size(190, 23);
            groupControl.TabIndex = 1000;
            // 
            // typeCombo
            // 
            typeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            typeCombo.FormattingEnabled = true;
            typeCombo.Location = new Point(23, 194);
            typeCombo.Name = "typeCombo";
            typeCombo.Size = new Size(120, 21);
            typeCombo.TabIndex = 3;
            typeCombo.SelectedIndexChanged += new EventHandler(TypeComboSelectedIndexChanged);
            // 
            // retainCheck
            // 
            retainCheck.AutoSize = true;
            retainCheck.Location = new Point(23, 280);
            retainCheck.Name = "retainCheck";
            retainCheck.Size = new Size(232, 17);
            retainCheck.TabIndex = 4;
            retainCheck.Text = "Retain variable value across system restarts";
            retainCheck.UseVisualStyleBackColor = true;
            retainCheck.CheckedChanged += new EventHandler(RetainCheckCheckedChanged);
            // 
            // label11
            // 
            label11.BorderStyle = BorderStyle.Fixed3D;
            label11.Location = new Point(44, 16);
            label11.Name = "label11";
            label11.Size = new Size(310, 2);
            label11.TabIndex = 27;
            // 
            // valueBox
            // 
            valueBox.Location = new Point(23, 148);
            valueBox.Name = "valueBox";
            valueBox.Size = new Size(120, 20);
            valueBox.TabIndex = 2;
            valueBox.Val = "0";
            // 
            // multiTab
            // 
            multiTab.Controls.Add(multiControl);
            multiTab.Location = new Point(4, 22);
            multiTab.Name = "multiTab";
            multiTab.Size = new Size(386, 382);
            multiTab.TabIndex = 1;
            multiTab.Text = "Multiple";
            multiTab.UseVisualStyleBackColor = true;
            // 
            // multiControl
            // 
            multiControl.BackColor = Color.Transparent;
            multiControl.Location = new Point(0, 0);
            multiControl.Name = "multiControl";
            multiControl.RefDefType = 3;
            multiControl.Size = new Size(386, 382);
            multiControl.TabIndex = 1;
            multiControl.VarType = "R";
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(329, 424);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new EventHandler(CancelButtonClick);
            // 
            // errorProvider
            // 
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider.ContainerControl = this;
            // 
            // DictionaryItemForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(412, 456);
            Controls.Add(cancelButton);
            Controls.Add(tabControl);
            Controls.Add(okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon) (resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DictionaryItemForm";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "New Variable";
            HelpButtonClicked += new CancelEventHandler(DictionaryItemFormHelpButtonClicked);
            Load += new EventHandler(DictionaryItemFormLoad);
            HelpRequested += new HelpEventHandler(DictionaryItemFormHelpRequested);
            tabControl.ResumeLayout(false);
            singleTab.ResumeLayout(false);
            singleTab.PerformLayout();
            singlePanel.ResumeLayout(false);
            singlePanel.PerformLayout();
            multiTab.ResumeLayout(false);
            ((ISupportInitialize) (errorProvider)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Static and shared by every dialog instance; DoSingleModeOk updates it and EditMode reads
        /// it in new mode.
        /// </summary>
        private static int _previousRefDefType = 3;

        /// <summary>
        /// Static and shared by every dialog instance; set on each tab change and restored on Load
        /// for new symbols.
        /// </summary>
        private static int _selectedTab = SINGLETAB;

        private IContainer components;
        /// <summary>
        /// Handed to the ValidationController in the constructor.
        /// </summary>
        private ErrorProvider errorProvider;

        #endregion

        private Button cancelButton;
        private TextBox commentBox;
        private Label commentLabel;
        private GroupControl groupControl;
        private Label label1;
        private Label label11;
        private DictionaryItemMultiControl multiControl;
        private TabPage multiTab;
        private TextBox nameBox;
        private Label nameErrorLabel;
        private Label nameLabel;
        private Button okButton;
        private CheckBox retainCheck;
        private Panel singlePanel;
        private TabPage singleTab;
        private TabControl tabControl;
        private Label topLabel;
        private ComboBox typeCombo;
        private Label typeLabel;
        private SymbolDataControl valueBox;
        private Label valueLabel;
    }
}
