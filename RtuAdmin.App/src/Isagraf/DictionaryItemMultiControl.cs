/*
 * A WinForms user control lets the user define a contiguous range of dictionary variables for an
 * RTU and hands the rows to a host dialog through IMultiItemControl. The host must call Setup
 * first, passing the RTU, the IsaGraf data set and its OK button. Setup fills the data type list,
 * restores remembered settings and selects a mode. The mode's change handler then sets the prefix,
 * group, type list and start register for that protocol. Change handlers funnel into
 * CheckEverything, which gates the OK button and refreshes a preview of the first and last names.
 * Static fields carry the mode, prefix, end register and per-mode type code over to the next
 * instance, and GetMultiRows passes the collected values to the RTU's MultiSym.SimpleCreate.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.Framework;

namespace RtuAdmin.App.Isagraf
{
    public class DictionaryItemMultiControl : UserControl, IMultiItemControl
    {
        /// <summary>
        /// Mode values equal the positions of the entries Setup puts in modeCombo, and they also
        /// index _varType.
        /// </summary>
        public const int DNPMODE = 1;
        private const int FREEMODE = 0;
        public const int IECMODE = 4;
        private const int KINGFISHERMODE = 3;
        public const int MODBUSMODE = 2;
        /// <summary>
        /// Static, so the last chosen mode is shared by all instances and reselected by the next
        /// Setup.
        /// </summary>
        private static int _modeIndex;

        #region Variables

        #region Static

        /// <summary>
        /// Starts as the brand's base prefix, is overwritten with the prefix text on each
        /// GetMultiRows call, and is put back into prefixBox by the next Setup.
        /// </summary>
        private static string _initialPrefix = ToolboxApplication.Brand.BaseProtocolPrefix;
        /// <summary>
        /// Last end register, saved on every change of register2UpDown and restored at the end of
        /// Setup.
        /// </summary>
        private static int _register2 = 1;
        private static readonly char[] _spaceChars = " ".ToCharArray();
        /// <summary>
        /// One remembered type code per mode, indexed by the mode constants.
        /// TypeComboSelectedIndexChanged overwrites the current mode's entry, and Setup and mode
        /// switches feed it back into VarType. Its five entries cover every index that Setup's
        /// clamp allows.
        /// </summary>
        private static readonly string[] _varType = {"AI", "AI", "H", "MSP", "AI"};

        #endregion

        /// <summary>
        /// Set by the key filter's KeyDown handler and read by the KeyPress handler that follows
        /// it.
        /// </summary>
        private bool _goodPrefixKey;
        private IIsaGrafDataSet _isagraf;
        private Button _okButton;
        private Rtu _rtu;

        #endregion

        #region Constructors

        public DictionaryItemMultiControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties Region

        /// <summary>
        /// Reads the RefDefType column of the selected data type row, because Setup makes that
        /// column the ValueMember. Returns 3 when nothing is selected.
        /// </summary>
        public int RefDefType
        {
            get
            {
                object myRefDefType = datatypeCombo.SelectedValue;
                if (myRefDefType != null)
                {
                    return (int) myRefDefType;
                }
                return 3;
            }
            set { datatypeCombo.SelectedValue = value; }
        }

        public string VarType
        {
            get
            {
                string result = "?";

                if (_modeIndex == FREEMODE)
                {
                    result = typeBox.Text;
                }
                else if (_modeIndex == DNPMODE || (_modeIndex == MODBUSMODE) || (_modeIndex == KINGFISHERMODE) ||
                         (_modeIndex == IECMODE))
                {
                    result = typeCombo.Text;
                }
                // Keeps only the code before the first space, so "AI (Analog Input)" yields "AI".
                // Free-mode text without spaces comes back whole, and empty text gives an empty
                // string.
                string[] parts = result.Split(_spaceChars);
                if (parts.Length > 0)
                {
                    result = parts[0];
                }
                return result;
            }
            set
            {
                if (_modeIndex == FREEMODE)
                {
                    typeBox.Text = value;
                }
                else if (_modeIndex == DNPMODE || (_modeIndex == MODBUSMODE) || (_modeIndex == KINGFISHERMODE) ||
                         (_modeIndex == IECMODE))
                {
                    if (typeCombo.Items.Count > 0)
                    {
                        // Selects the first item up front so that a value matching no entry still
                        // leaves a selection. The loop then picks the first item that starts with
                        // the value, so "H" selects "H (Holding)". Each selection change runs
                        // TypeComboSelectedIndexChanged, which writes the code back into _varType
                        // and picks the data type.
                        typeCombo.SelectedIndex = 0;
                        for (int i = 0; i < typeCombo.Items.Count; i++)
                        {
                            string item = (string) typeCombo.Items[i];
                            if (item.StartsWith(value))
                            {
                                typeCombo.SelectedIndex = i;
                                return;
                            }
                        }
                    }
                }
            }
        }

        public int Mode
        {
            get { return _modeIndex; }
        }

        #endregion

        #region IMultiItemControl Members

        /// <summary>
        /// Needs Setup to have run, since it reads _rtu. Remembering the prefix here means the next
        /// Setup reopens with the prefix that was actually used.
        /// </summary>
        public DataRow[] GetMultiRows()
        {
            _initialPrefix = prefixBox.Text;
            int groupId = groupControl.RefGroup;
            return _rtu.IsaGraf.MultiSym.SimpleCreate(prefixBox.Text, (int) addressUpDown.Value, VarType,
                                                      (int) register1UpDown.Value, (int) register2UpDown.Value,
                                                      RefDefType, groupId, _rtu.ProcessorId);
        }

        public int GetNumRows()
        {
            // The range is inclusive, so 5 to 8 gives 4. A reversed range such as 8 to 5 gives -2,
            // which is raised to 1.
            int numRows = ((int) register2UpDown.Value - (int) register1UpDown.Value) + 1;
            if (numRows < 1)
            {
                numRows = 1;
            }
            return numRows;
        }

        public string[] GetVariableHeaders()
        {
            string[] variables = ToolboxSymbol.CreateNameHeaders(prefixBox.Text, (int) addressUpDown.Value);
            return variables;
        }

        public void CheckEverything()
        {
            // Before Setup, _okButton is null, so changes raised then do nothing. This also keeps
            // UpdateDescription from running without an RTU.
            if (_okButton != null && register1UpDown != null && register2UpDown != null)
            {
                // Equal start and end registers are allowed and describe a single variable.
                _okButton.Enabled = register2UpDown.Value >= register1UpDown.Value;
                UpdateDescription();
            }
        }

        public void Setup(Rtu rtu, IIsaGrafDataSet isa, Button okButton, ILogger logger)
        {
            // These are assigned before any control is touched, because the changes below raise
            // handlers that reach CheckEverything and UpdateDescription, which read them.
            _rtu = rtu;
            _isagraf = isa;
            _okButton = okButton;

            // Only editable definition types are listed. The SelectedIndex positions used in
            // TypeComboSelectedIndexChanged count rows of this filtered view.
            var view = new DataView(_isagraf.TblDefinitionType);
            view.RowFilter = "Editable=true";
            datatypeCombo.DataSource = view;
            datatypeCombo.DisplayMember = "Name";
            datatypeCombo.ValueMember = "RefDefType";
            RefDefType = 3;

            prefixBox.Text = _initialPrefix;
            // addressUpDown accepts 1 to 65535, and NumericUpDown throws
            // ArgumentOutOfRangeException for a number outside that range.
            addressUpDown.Value = _rtu.Number.Value;
            groupControl.Setup(_isagraf.Groups, logger);

            modeCombo.Items.Clear();
            // Entry order must match the mode constants, from Free at 0 to IEC at 4.
            modeCombo.Items.AddRange(new object[] {"Free", "DNP3", "Modbus", ToolboxApplication.Brand.BaseProtocol, "IEC"});
            // Clamps the remembered mode to 0..4 so that it indexes both modeCombo and _varType.
            if (_modeIndex >= modeCombo.Items.Count)
            {
                _modeIndex = modeCombo.Items.Count - 1;
            }
            if (_modeIndex < 0)
            {
                _modeIndex = 0;
            }
            // The list has just been refilled with no selection, so this changes SelectedIndex and
            // runs ModeComboSelectedIndexChanged, which configures the chosen protocol.
            modeCombo.SelectedIndex = _modeIndex;

            VarType = _varType[_modeIndex];
            // Restored after the mode setup, which resets the start register but not the end
            // register.
            register2UpDown.Value = _register2;
        }

        #endregion

        /// <summary>
        /// Builds the preview from two CreateName calls that share the prefix, address and type and
        /// differ only in register, joined as "first to last".
        /// </summary>
        private void UpdateDescription()
        {
            string free1 = ToolboxSymbol.CreateName(prefixBox.Text, (int) addressUpDown.Value, VarType,
                                                    (int) register1UpDown.Value, _rtu);
            string free2 = ToolboxSymbol.CreateName(prefixBox.Text, (int) addressUpDown.Value, VarType,
                                                    (int) register2UpDown.Value, _rtu);
            string description = free1 + " to " + free2;
            descriptionLabel.Text = description;
        }

        private void DictionaryItemMultiControlEnter(object sender, EventArgs e)
        {
            CheckEverything();
        }

        /// <summary>
        /// Each protocol setup follows one pattern. It fixes a read-only prefix and a protocol
        /// group, moves typeCombo onto typeBox's position, and fills it with entries that begin
        /// with the code VarType extracts. It then sets the start register and locks the data type,
        /// which TypeComboSelectedIndexChanged picks instead.
        /// </summary>
        private void SetupDnp()
        {
            protocolDescriptionLabel.Text = "Create DNP Protocol Register Variables";
            prefixBox.Text = "DNP";
            prefixBox.ReadOnly = true;
            groupControl.RefGroup = _isagraf.Groups.DnpGroup;
            typeCombo.Visible = true;
            typeBox.Visible = false;
            typeCombo.Items.Clear();
            typeCombo.Location = typeBox.Location;
            typeCombo.Items.Add("AI (Analog Input)");
            typeCombo.Items.Add("AO (Analog Output)");
            typeCombo.Items.Add("BC (Binary Counter)");
            typeCombo.Items.Add("FC (Frozen Counter)");
            typeCombo.Items.Add("BI (Binary Input)");
            typeCombo.Items.Add("BO (Binary Output)");
            // DNP and IEC ranges start at register 0, and Modbus and the base protocol start at 1.
            register1UpDown.Value = 0;
            datatypeCombo.Enabled = false;
        }

        /// <summary>
        /// Leaves the prefix text that the previous mode set, only making it editable again.
        /// </summary>
        private void SetupFree()
        {
            protocolDescriptionLabel.Text = "Create a user defined range of Variables";
            prefixBox.ReadOnly = false;
            groupControl.RefGroup = _isagraf.Groups.GeneralGroup;
            typeCombo.Visible = false;
            typeBox.Visible = true;
            datatypeCombo.Enabled = true;
        }

        private void SetupIec()
        {
            protocolDescriptionLabel.Text = "Create IEC 60870 Protocol Variables";
            prefixBox.Text = "IEC";
            prefixBox.ReadOnly = true;
            groupControl.RefGroup = _isagraf.Groups.IecGroup;
            typeCombo.Visible = true;
            typeBox.Visible = false;
            typeCombo.Items.Clear();
            typeCombo.Location = typeBox.Location;
            typeCombo.Items.Add("MSP (Single Point)");
            typeCombo.Items.Add("MBO (Bit-String)");
            typeCombo.Items.Add("MEA (Normalized)");
            typeCombo.Items.Add("MEB (Scaled)");
            typeCombo.Items.Add("MEC (Float)");
            typeCombo.Items.Add("MIT (Integrated Total)");
            register1UpDown.Value = 0;
            datatypeCombo.Enabled = false;
        }

        private void SetupKingfisher()
        {
            protocolDescriptionLabel.Text = "Create " + ToolboxApplication.Brand.BaseProtocol + " Register Variables";
            prefixBox.Text = ToolboxApplication.Brand.BaseProtocolPrefix;
            prefixBox.ReadOnly = true;
            groupControl.RefGroup = _isagraf.Groups.KfGroup;
            typeCombo.Visible = true;
            typeBox.Visible = false;
            typeCombo.Items.Clear();
            typeCombo.Location = typeBox.Location;
            typeCombo.Items.Add("R (Local Registers)");
            typeCombo.Items.Add("N (Network Registers)");
            typeCombo.Items.Add("F (Floating Point Registers)");
            register1UpDown.Value = 1;
            // Sets the data type directly as well as locking it, since the type list has just been
            // refilled.
            datatypeCombo.SelectedIndex = 2;
            datatypeCombo.Enabled = false;
        }

        private void SetupModbus()
        {
            protocolDescriptionLabel.Text = "Create Modbus Protocol Register Variables";
            prefixBox.Text = "MOD";
            prefixBox.ReadOnly = true;
            groupControl.RefGroup = _isagraf.Groups.ModbusGroup;
            typeCombo.Visible = true;
            typeBox.Visible = false;
            typeCombo.Items.Clear();
            typeCombo.Location = typeBox.Location;
            typeCombo.Items.Add("C (Coil)");
            typeCombo.Items.Add("D (Discrete)");
            typeCombo.Items.Add("H (Holding)");
            typeCombo.Items.Add("I (Input)");
            register1UpDown.Value = 1;
            datatypeCombo.Enabled = false;
        }

        private void ModeComboSelectedIndexChanged(object sender, EventArgs e)
        {
            // Writing the static field means the choice survives into later instances.
            _modeIndex = modeCombo.SelectedIndex;
            switch (_modeIndex)
            {
                case FREEMODE:
                    SetupFree();
                    break;
                case MODBUSMODE:
                    SetupModbus();
                    break;
                case KINGFISHERMODE:
                    SetupKingfisher();
                    break;
                case DNPMODE:
                    SetupDnp();
                    break;
                case IECMODE:
                    SetupIec();
                    break;
            }
            // Restores the type code remembered for this mode after the setup above has refilled
            // typeCombo.
            VarType = _varType[_modeIndex];
            CheckEverything();
        }

        /// <summary>
        /// Key filter shared by prefixBox and typeBox. KeyDown decides whether the key is
        /// acceptable and PrefixBoxKeyPress drops the character when it is not.
        /// </summary>
        private void PrefixBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Letter keys pass with any modifier. Digit and keypad digit keys pass only without
            // modifiers, so shifted digit keys are rejected. Back, Delete and a key whose KeyValue
            // is 189 also pass.
            bool goodCaps = (int) e.KeyCode >= (int) Keys.A && (int) e.KeyCode <= (int) Keys.Z;
            bool goodNums = (((int) e.KeyCode >= (int) Keys.D0 && (int) e.KeyCode <= (int) Keys.D9) ||
                             ((int) e.KeyCode >= (int) Keys.NumPad0 && (int) e.KeyCode <= (int) Keys.NumPad9)) &&
                            e.Modifiers == Keys.None;


            bool goodOthers = e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete;
            bool goodMinus = e.KeyValue == 189;

            // Shift's own KeyDown leaves the flag from the previous key unchanged.
            if (e.KeyCode != Keys.ShiftKey)
            {
                _goodPrefixKey = goodCaps || goodNums || goodOthers ? true : goodMinus;
            }
        }

        private void PrefixBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!_goodPrefixKey)
            {
                // Marking the press handled keeps the character out of the text box.
                e.Handled = true;
            }
        }

        private void prefixBox_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void Register1UpDownValueChanged(object sender, EventArgs e)
        {
            CheckEverything();
        }

        private void Register2UpDownValueChanged(object sender, EventArgs e)
        {
            // Saved so that the next Setup restores this end register.
            _register2 = (int) register2UpDown.Value;
            CheckEverything();
        }

        private void SomethingChanged(object sender, EventArgs e)
        {
            CheckEverything();
        }

        private void TypeComboSelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the selected code as this mode's remembered type before choosing a data type
            // from it.
            _varType[_modeIndex] = VarType;
            string vt = _varType[_modeIndex];

            // Selects data types by position in the filtered view, so that view must hold enough
            // rows for each index used here. Free mode and codes not listed leave the data type
            // unchanged.
            switch (_modeIndex)
            {
                case KINGFISHERMODE:
                    if (vt.Equals("F"))
                    {
                        datatypeCombo.SelectedIndex = 3;
                    }
                    else
                    {
                        datatypeCombo.SelectedIndex = 2;
                    }
                    break;
                case MODBUSMODE:
                    if ((vt.Equals("H")) || (vt.Equals("I")))
                    {
                        datatypeCombo.SelectedIndex = 2;
                    }
                    else
                    {
                        datatypeCombo.SelectedIndex = 0;
                    }
                    break;
                case DNPMODE:
                    switch (vt)
                    {
                        case "AI":
                        case "AO":
                        case "BC":
                        case "FC":
                            datatypeCombo.SelectedIndex = 19;
                            break;
                        case "BI":
                        case "BO":
                            datatypeCombo.SelectedIndex = 18;
                            break;
                    }
                    break;
                case IECMODE:
                    switch (vt)
                    {
                        case "MSP":
                            datatypeCombo.SelectedIndex = 18;
                            break;
                        case "MBO":
                        case "MEA":
                        case "MEB":
                        case "MIT":
                            datatypeCombo.SelectedIndex = 19;
                            break;
                        case "MEC":
                            datatypeCombo.SelectedIndex = 20;
                            break;
                    }
                    break;
            }
            CheckEverything();
        }

        /// <summary>
        /// Refreshes after each key typed into a spinner, in addition to the ValueChanged handlers.
        /// </summary>
        private void UpDownKeyUp(object sender, KeyEventArgs e)
        {
            CheckEverything();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Form property definitions

        /// <summary>
        /// Initial values are assigned before their handlers are attached, so construction runs
        /// none of them. The four designer entries of modeCombo are replaced by Setup.
        /// </summary>
        protected void InitializeComponent()
        {
            topLabel = new Label();
            label11 = new Label();
            label1 = new Label();
            addressLabel = new Label();
            addressUpDown = new NumericUpDown();
            prefixBox = new TextBox();
            register1UpDown = new NumericUpDown();
            register2UpDown = new NumericUpDown();
            toLabel = new Label();
            registerLabel = new Label();
            datatypeCombo = new ComboBox();
            datatypeLabel = new Label();
            groupBox3 = new GroupBox();
            protocolDescriptionLabel = new Label();
            descriptionLabel = new Label();
            txtProtDesc = new Label();
            typeBox = new TextBox();
            typeLabel = new Label();
            label4 = new Label();
            modeCombo = new ComboBox();
            typeCombo = new ComboBox();
            groupControl = new GroupControl();
            label2 = new Label();
            ((System.ComponentModel.ISupportInitialize) (addressUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (register1UpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (register2UpDown)).BeginInit();
            groupBox3.SuspendLayout();
            SuspendLayout();
            // 
            // topLabel
            // 
            topLabel.AutoSize = true;
            topLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            topLabel.Location = new System.Drawing.Point(9, 11);
            topLabel.Name = "topLabel";
            topLabel.Size = new System.Drawing.Size(105, 13);
            topLabel.TabIndex = 28;
            topLabel.Text = "New Variable Range";
            // 
            // label11
            // 
            label11.BorderStyle = BorderStyle.Fixed3D;
            label11.Location = new System.Drawing.Point(63, 17);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(310, 2);
            label11.TabIndex = 29;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(20, 80);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(36, 13);
            label1.TabIndex = 31;
            label1.Text = "Prefix:";
            // 
            // addressLabel
            // 
            addressLabel.AutoSize = true;
            addressLabel.Location = new System.Drawing.Point(20, 126);
            addressLabel.Name = "addressLabel";
            addressLabel.Size = new System.Drawing.Size(73, 13);
            addressLabel.TabIndex = 32;
            addressLabel.Text = "RTU address:";
            // 
            // addressUpDown
            // 
            addressUpDown.Location = new System.Drawing.Point(23, 142);
            addressUpDown.Maximum = new decimal(new[] {65535, 0, 0, 0});
            addressUpDown.Minimum = new decimal(new[] {1, 0, 0, 0});
            addressUpDown.Name = "addressUpDown";
            addressUpDown.Size = new System.Drawing.Size(120, 20);
            addressUpDown.TabIndex = 7;
            addressUpDown.Value = new decimal(new[] {1, 0, 0, 0});
            addressUpDown.ValueChanged += SomethingChanged;
            addressUpDown.KeyUp += UpDownKeyUp;
            // 
            // prefixBox
            // 
            prefixBox.Location = new System.Drawing.Point(23, 96);
            prefixBox.MaxLength = 20;
            prefixBox.Name = "prefixBox";
            prefixBox.Size = new System.Drawing.Size(120, 20);
            prefixBox.TabIndex = 5;
            prefixBox.Text = "MOD";
            prefixBox.TextChanged += SomethingChanged;
            prefixBox.KeyDown += PrefixBoxKeyDown;
            prefixBox.KeyUp += prefixBox_KeyUp;
            prefixBox.KeyPress += PrefixBoxKeyPress;
            // 
            // register1UpDown
            // 
            register1UpDown.Location = new System.Drawing.Point(23, 234);
            register1UpDown.Maximum = new decimal(new[] {65535, 0, 0, 0});
            register1UpDown.Name = "register1UpDown";
            register1UpDown.Size = new System.Drawing.Size(120, 20);
            register1UpDown.TabIndex = 10;
            register1UpDown.Value = new decimal(new[] {1, 0, 0, 0});
            register1UpDown.ValueChanged += Register1UpDownValueChanged;
            register1UpDown.KeyUp += UpDownKeyUp;
            // 
            // register2UpDown
            // 
            register2UpDown.Location = new System.Drawing.Point(174, 234);
            register2UpDown.Maximum = new decimal(new[] {65535, 0, 0, 0});
            register2UpDown.Name = "register2UpDown";
            register2UpDown.Size = new System.Drawing.Size(120, 20);
            register2UpDown.TabIndex = 11;
            register2UpDown.Value = new decimal(new[] {1, 0, 0, 0});
            register2UpDown.ValueChanged += Register2UpDownValueChanged;
            register2UpDown.KeyUp += UpDownKeyUp;
            // 
            // toLabel
            // 
            toLabel.AutoSize = true;
            toLabel.Location = new System.Drawing.Point(149, 236);
            toLabel.Name = "toLabel";
            toLabel.Size = new System.Drawing.Size(16, 13);
            toLabel.TabIndex = 41;
            toLabel.Text = "to";
            // 
            // registerLabel
            // 
            registerLabel.AutoSize = true;
            registerLabel.Location = new System.Drawing.Point(20, 218);
            registerLabel.Name = "registerLabel";
            registerLabel.Size = new System.Drawing.Size(79, 13);
            registerLabel.TabIndex = 42;
            registerLabel.Text = "Register range:";
            // 
            // datatypeCombo
            // 
            datatypeCombo.FormattingEnabled = true;
            datatypeCombo.Location = new System.Drawing.Point(23, 280);
            datatypeCombo.Name = "datatypeCombo";
            datatypeCombo.Size = new System.Drawing.Size(120, 21);
            datatypeCombo.TabIndex = 13;
            datatypeCombo.SelectedIndexChanged += SomethingChanged;
            // 
            // datatypeLabel
            // 
            datatypeLabel.AutoSize = true;
            datatypeLabel.Location = new System.Drawing.Point(20, 264);
            datatypeLabel.Name = "datatypeLabel";
            datatypeLabel.Size = new System.Drawing.Size(56, 13);
            datatypeLabel.TabIndex = 44;
            datatypeLabel.Text = "Data type:";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(protocolDescriptionLabel);
            groupBox3.Controls.Add(descriptionLabel);
            groupBox3.Controls.Add(txtProtDesc);
            groupBox3.Location = new System.Drawing.Point(14, 307);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(358, 62);
            groupBox3.TabIndex = 47;
            groupBox3.TabStop = false;
            groupBox3.Text = "Description";
            // 
            // protocolDescriptionLabel
            // 
            protocolDescriptionLabel.AutoSize = true;
            protocolDescriptionLabel.Location = new System.Drawing.Point(16, 18);
            protocolDescriptionLabel.Name = "protocolDescriptionLabel";
            protocolDescriptionLabel.Size = new System.Drawing.Size(22, 13);
            protocolDescriptionLabel.TabIndex = 3;
            protocolDescriptionLabel.Text = ".    ";
            // 
            // descriptionLabel
            // 
            descriptionLabel.AutoSize = true;
            descriptionLabel.Location = new System.Drawing.Point(16, 40);
            descriptionLabel.Name = "descriptionLabel";
            descriptionLabel.Size = new System.Drawing.Size(16, 13);
            descriptionLabel.TabIndex = 2;
            descriptionLabel.Text = ".  ";
            // 
            // txtProtDesc
            // 
            txtProtDesc.AutoSize = true;
            txtProtDesc.Location = new System.Drawing.Point(16, 25);
            txtProtDesc.Name = "txtProtDesc";
            txtProtDesc.Size = new System.Drawing.Size(0, 13);
            txtProtDesc.TabIndex = 1;
            txtProtDesc.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // typeBox
            // 
            typeBox.Location = new System.Drawing.Point(23, 187);
            typeBox.MaxLength = 20;
            typeBox.Name = "typeBox";
            typeBox.Size = new System.Drawing.Size(120, 20);
            typeBox.TabIndex = 9;
            typeBox.Text = "R";
            typeBox.TextChanged += SomethingChanged;
            typeBox.KeyDown += PrefixBoxKeyDown;
            typeBox.KeyUp += prefixBox_KeyUp;
            typeBox.KeyPress += PrefixBoxKeyPress;
            // 
            // typeLabel
            // 
            typeLabel.AutoSize = true;
            typeLabel.Location = new System.Drawing.Point(20, 172);
            typeLabel.Name = "typeLabel";
            typeLabel.Size = new System.Drawing.Size(34, 13);
            typeLabel.TabIndex = 53;
            typeLabel.Text = "Type:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(171, 80);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(39, 13);
            label4.TabIndex = 55;
            label4.Text = "Group:";
            // 
            // modeCombo
            // 
            modeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            modeCombo.FormattingEnabled = true;
            modeCombo.Items.AddRange(new object[] {"Free", "DNP3", "Modbus", "BaseProtocol"});
            modeCombo.Location = new System.Drawing.Point(23, 50);
            modeCombo.Name = "modeCombo";
            modeCombo.Size = new System.Drawing.Size(121, 21);
            modeCombo.TabIndex = 56;
            modeCombo.SelectedIndexChanged += ModeComboSelectedIndexChanged;
            // 
            // typeCombo
            // 
            typeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            typeCombo.FormattingEnabled = true;
            typeCombo.Location = new System.Drawing.Point(174, 187);
            typeCombo.Name = "typeCombo";
            typeCombo.Size = new System.Drawing.Size(121, 21);
            typeCombo.TabIndex = 57;
            typeCombo.Visible = false;
            typeCombo.SelectedIndexChanged += TypeComboSelectedIndexChanged;
            // 
            // groupControl
            // 
            groupControl.Location = new System.Drawing.Point(174, 96);
            groupControl.Name = "groupControl";
            groupControl.RefGroup = 0;
            groupControl.Size = new System.Drawing.Size(170, 23);
            groupControl.TabIndex = 6;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(20, 34);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(42, 13);
            label2.TabIndex = 58;
            label2.Text = "Show:";
            // 
            // DictionaryItemMultiControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(label2);
            Controls.Add(typeCombo);
            Controls.Add(modeCombo);
            Controls.Add(label4);
            Controls.Add(groupControl);
            Controls.Add(typeLabel);
            Controls.Add(typeBox);
            Controls.Add(groupBox3);
            Controls.Add(datatypeLabel);
            Controls.Add(datatypeCombo);
            Controls.Add(registerLabel);
            Controls.Add(toLabel);
            Controls.Add(register2UpDown);
            Controls.Add(register1UpDown);
            Controls.Add(prefixBox);
            Controls.Add(addressUpDown);
            Controls.Add(addressLabel);
            Controls.Add(label1);
            Controls.Add(topLabel);
            Controls.Add(label11);
            Name = "DictionaryItemMultiControl";
            Size = new System.Drawing.Size(386, 382);
            Enter += DictionaryItemMultiControlEnter;
            ((System.ComponentModel.ISupportInitialize) (addressUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (register1UpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (register2UpDown)).EndInit();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private readonly System.ComponentModel.IContainer components;
        private Label addressLabel;
        private NumericUpDown addressUpDown;
        private ComboBox datatypeCombo;
        private Label datatypeLabel;
        private Label descriptionLabel;
        private GroupBox groupBox3;
        private GroupControl groupControl;
        private Label label1;
        private Label label11;
        private Label label2;
        private Label label4;
        private ComboBox modeCombo;
        private TextBox prefixBox;
        private Label protocolDescriptionLabel;
        private NumericUpDown register1UpDown;
        private NumericUpDown register2UpDown;
        private Label registerLabel;
        private Label toLabel;
        private Label topLabel;
        private Label txtProtDesc;
        private TextBox typeBox;
        private ComboBox typeCombo;
        private Label typeLabel;

        #endregion
    }
}
