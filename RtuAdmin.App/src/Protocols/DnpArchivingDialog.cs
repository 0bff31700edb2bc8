/*
 * Models and edits the hourly and daily DNP archiving settings for a list of analog inputs.
 * DnpArchivingParams holds two SingleDnpArchivingParams slots, indexed by HOURLY (0) and DAILY
 * (1). Each slot has per-input active flags, per-input calculation option indices, input names, an
 * on flag and a day count. DnpArchivingDialog shows one DnpArchivingControl per interval, each on
 * its own tab. Callers load it through Params and SetSymbols, which builds DnpArchivingTableItem
 * rows, and read results back through Params, the Enable and Days properties and the active-value
 * getters.
 */
using System;
using System.Windows.Forms;

using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// Used for the Num Splits per Day property to list the various options.
    /// </summary>
    public class NameDesc
    {
        /// <summary>
        /// Built once in the constructor, so later changes to the public Name or Desc fields do not
        /// change what ToString returns.
        /// </summary>
        private readonly string Concat;
        public string Desc;
        public string Name;

        public NameDesc(string name, string desc)
        {
            Name = name;
            Desc = desc;
            Concat = name;
            // A null or empty description leaves the text as the bare name, for example ("3", "")
            // gives "3", while ("3", "Three splits") gives "3 - Three splits".
            if (Desc != null && Desc.Length > 0)
                Concat = Concat + " - " + Desc;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Concat;
        }
    }

    /// <summary>
    /// Funtional parameters for DNP archiving dialog.
    /// </summary>
    public class DnpArchivingParams
    {
        /// <summary>
        /// DAILY and HOURLY are the slot indices into Params, and the Daily and Hourly properties
        /// read and write through them.
        /// </summary>
        public const int DAILY = 1;
        public const int HOURLY = 0;
        /// <summary>
        /// Holds exactly two slots, one per archiving interval.
        /// </summary>
        public SingleDnpArchivingParams[] Params = new SingleDnpArchivingParams[2];

        public DnpArchivingParams(int numAis)
        {
            for (int i = 0; i < Params.Length; i++)
            {
                Params[i] = new SingleDnpArchivingParams();
                // Both slots get per-input arrays built from the same numAis, with false and 0 as
                // the starting values.
                Params[i].Actives.InitArray(numAis, false);
                Params[i].CalcOptions.InitArray(numAis, 0);
            }
        }

        /// <summary>
        /// The on daily.
        /// </summary>
        public SingleDnpArchivingParams Daily
        {
            get
            {
                return Params[DAILY];
            }
            set
            {
                Params[DAILY] = value;
            }
        }

        /// <summary>
        /// The on hourly.
        /// </summary>
        public SingleDnpArchivingParams Hourly
        {
            get
            {
                return Params[HOURLY];
            }
            set
            {
                Params[HOURLY] = value;
            }
        }

        /// <summary>
        /// The number of AI names in the hourly parameters.
        /// </summary>
        public int Num
        {
            get
            {
                // Counts only the hourly slot's names and never looks at the daily slot, and gives
                // 0 when no names are set.
                int x = 0;
                if (Hourly.Names != null) x = Hourly.Names.Length;
                return x;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        internal DnpArchivingParams Clone()
        {
            // The copy's arrays are sized from the hourly name count. Names is assigned by
            // reference, so the clone and the original share the same names array.
            DnpArchivingParams _new = new DnpArchivingParams(Num);
            for (int i = 0; i < Params.Length; i++)
            {
                _new.Params[i].Names = Params[i].Names;
                _new.Params[i].Days = Params[i].Days;
                _new.Params[i].On = Params[i].On;
                _new.Params[i].Actives.SetArray(Params[i].Actives.GetArray());
                _new.Params[i].CalcOptions.SetArray(Params[i].CalcOptions.GetArray());
            }
            return _new;
        }
    }

    /// <summary>
    /// Archiving for single interval.
    /// </summary>
    public class SingleDnpArchivingParams
    {
        public string[] Names;
        public bool On;
        /// <summary>
        /// Check boxes for hourly and daily.
        /// </summary>
        public ExpandableArray<bool> Actives = new ExpandableArray<bool>();
        public ExpandableArray<int> CalcOptions = new ExpandableArray<int>();
        /// <summary>
        /// Matches the 7-day default that InitializeComponent gives each control.
        /// </summary>
        public int Days = 7;

        /// <summary>
        /// The active items.
        /// </summary>
        public bool[] ActiveItems
        {
            get
            {
                return Actives.Items;
            }
        }

        /// <summary>
        /// The calculation option items.
        /// </summary>
        public int[] CalcOptionItems
        {
            get
            {
                return CalcOptions.Items;
            }
        }

        /// <summary>
        /// Length of arra which contains active items.
        /// </summary>
        public int Num
        {
            get
            {
                int x = 0;
                // Measured from the active-flag array rather than from Names, so it can differ
                // from DnpArchivingParams.Num.
                if (Actives != null) x = Actives.Num;
                return x;
            }
        }
    }

    /// <summary>
    /// Used to contain parameters for DNP archiving table.
    /// </summary>
    public class DnpArchivingTableItem
    {
        /// <summary>
        /// The calculation names
        /// </summary>
        public static string[] CalcOptions = { "No calculation", "Value integration", "Last value" };

        private int _calculationOption;
        private string _name = "?";

        // The default constructor required for serialization.
        public DnpArchivingTableItem()
        {
        }

        /// <summary>
        /// Initialize with parameters.
        /// </summary>
        /// <param name="active">Check box status.</param>
        /// <param name="name">Name logic 1.</param>
        /// <param name="calcOption"></param>
        public DnpArchivingTableItem(bool active, string name, int calcOption)
        {
            Active = active;
            _name = name;
            CalculationOption = calcOption;
        }

        /// <summary>
        /// The active.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// The calculation option.
        /// </summary>
        public string Calculation

        {
            get
            {
                int x = _calculationOption;
                // An out-of-range index such as -1 or 5 is shown as "No calculation", but the
                // stored field keeps the raw value.
                if (x < 0 || x >= CalcOptions.Length) x = 0;
                return CalcOptions[x];
            }
            set
            {
                // Matching ignores case. Text that matches no entry leaves the previous option
                // unchanged.
                for (int i = 0; i < CalcOptions.Length; i++)
                {
                    if (value.Equals(CalcOptions[i], StringComparison.OrdinalIgnoreCase))
                        _calculationOption = i;
                }
            }
        }

        /// <summary>
        /// The calculation option.
        /// </summary>
        public int CalculationOption
        {
            get { return _calculationOption; }
            set
            {
                // Stored without any range check, and only the Calculation getter clamps the value
                // for display.
                _calculationOption = value;
            }
        }

        /// <summary>
        /// The name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
    }

    /// <summary>
    /// Dialog for DNP archiving settings.
    /// </summary>
    public class DnpArchivingDialog : BasePropertyDialog
    {
        /// <summary>
        /// Kept so the constructor can query the RTU editing permission.
        /// </summary>
        private readonly IAccessControl _accessController;
        private DnpArchivingControl _dailyControl;
        private System.Windows.Forms.TabPage _dailyTab;
        private DnpArchivingControl _hourlyControl;
        private System.Windows.Forms.TabPage _hourlyTab;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DnpArchivingDialog(IAccessControl accessController)
            : base(accessController)
        {
            _accessController = accessController;
            InitializeComponent();
            // In read-only mode the OK click leaves DialogResult untouched, so the settings are
            // not reported as accepted.
            okButton.Click += (s, e) =>
            {
                if (!ReadOnlyMode)
                {
                    DialogResult = DialogResult.OK;
                }
            };
            Text = "Archiving";
            ReadOnlyMode = !_accessController.HasPermission(RtuAdmin.App.Framework.ModelLayer.Repositories.Security.PermissionID.RtuEditing);

            if (ReadOnlyMode)
            {
                Text += " (Read Only)";
            }
        }

        /// <summary>
        /// Max days to archive.
        /// </summary>
        public int DaysDaily
        {
            get { return _dailyControl.Days; }
            set { _dailyControl.Days = value; }
        }

        /// <summary>
        /// Day limit for the hourly tab, kept by its control just as DaysDaily is for the daily
        /// tab.
        /// </summary>
        public int DaysHourly
        {
            get { return _hourlyControl.Days; }
            set { _hourlyControl.Days = value; }
        }

        /// <summary>
        /// True if daily archive enabled.
        /// </summary>
        public bool EnableDaily
        {
            get
            {
                return _dailyControl.DoArchiving;
            }
            set
            {
                _dailyControl.DoArchiving = value;
            }
        }

        /// <summary>
        /// True if hourly archiving enabled in params.
        /// </summary>
        public bool EnableHourly
        {
            get
            {
                return _hourlyControl.DoArchiving;
            }
            set
            {
                _hourlyControl.DoArchiving = value;
            }
        }

        /// <summary>
        /// The check boxes, all of them.
        /// </summary>
        public DnpArchivingParams Params
        {
            get
            {
                // The zero-size container's two slots are replaced at once by the objects the
                // controls return, so each read reflects the controls' current state.
                DnpArchivingParams p = new DnpArchivingParams(0);
                p.Params[DnpArchivingParams.HOURLY] = _hourlyControl.Params;
                p.Params[DnpArchivingParams.DAILY] = _dailyControl.Params;
                return p;
            }
            set
            {
                // A null value is ignored and both controls keep their current settings.
                if (value != null)
                {
                    _hourlyControl.Params = value.Params[DnpArchivingParams.HOURLY];
                    _dailyControl.Params = value.Params[DnpArchivingParams.DAILY];
                }
            }
        }

        /// <summary>
        /// Hands the designer-created button to the base dialog.
        /// </summary>
        protected override Button OkButton
        {
            get { return okButton; }
        }

        /// <summary>
        /// Gets the daily active values.
        /// </summary>
        /// <returns></returns>
        public bool[] GetDailyActiveValues()

        {
            return _dailyControl.ActiveValues;
        }

        /// <summary>
        /// Gets the hourly active values.
        /// </summary>
        /// <returns></returns>
        public bool[] GetHourlyActiveValues()
        {
            return _hourlyControl.ActiveValues;
        }

        /// <summary>
        /// Sets the symbols.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <param name="descriptions">The descriptions.</param>
        /// <param name="hourly">Hourly params.</param>
        /// <param name="daily">Daily params</param>
        /// <param name="calcOptions"></param>
        public void SetSymbols(string[] names, string[] descriptions, bool[] hourly, bool[] daily, int[] calcOptions)
        {
            // The length of names decides the row count. hourly, daily and calcOptions must each
            // be at least that long, or indexing fails. The same calcOptions entry seeds both the
            // hourly and daily rows, so both tabs start with matching calculation choices.
            int n = names.Length;
            DnpArchivingTableItem[] hourlyItems = new DnpArchivingTableItem[n];
            DnpArchivingTableItem[] dailyItems = new DnpArchivingTableItem[n];
            for (int i = 0; i < n; i++)
            {
                DnpArchivingTableItem hourlyItem = new DnpArchivingTableItem(hourly[i], names[i], calcOptions[i]);
                DnpArchivingTableItem dailyItem = new DnpArchivingTableItem(daily[i], names[i], calcOptions[i]);
                hourlyItems[i] = hourlyItem;
                dailyItems[i] = dailyItem;
            }
            _hourlyControl.SetSymbols(hourlyItems);
            _dailyControl.SetSymbols(dailyItems);
        }

        /// <summary>
        /// Builds the Hourly and Daily tabs. Each control starts with a fresh default parameter
        /// set, a 7-day limit and archiving off until a caller assigns Params.
        /// </summary>
        private void InitializeComponent()
        {
            SingleDnpArchivingParams hourParams = new SingleDnpArchivingParams(); //hourly
            SingleDnpArchivingParams dayParams = new SingleDnpArchivingParams();
            _hourlyTab = new TabPage();
            _hourlyControl = new DnpArchivingControl();
            _dailyTab = new TabPage();
            _dailyControl = new DnpArchivingControl();
            tabControl.SuspendLayout();
            _hourlyTab.SuspendLayout();
            _dailyTab.SuspendLayout();
            SuspendLayout();
            //
            // tabControl
            //
            tabControl.Controls.Add(_hourlyTab);
            tabControl.Controls.Add(_dailyTab);
            //
            // _hourlyTab
            //
            _hourlyTab.Controls.Add(_hourlyControl);
            _hourlyTab.Location = new System.Drawing.Point(4, 22);
            _hourlyTab.Name = "_hourlyTab";
            _hourlyTab.Size = new System.Drawing.Size(386, 382);
            _hourlyTab.TabIndex = 0;
            _hourlyTab.Text = "Hourly";
            _hourlyTab.UseVisualStyleBackColor = true;
            //
            // _hourlyControl
            //
            _hourlyControl.ArchivingEnabled = false;
            _hourlyControl.BackColor = System.Drawing.Color.Transparent;
            _hourlyControl.Days = 7;
            _hourlyControl.DoArchiving = false;
            _hourlyControl.Location = new System.Drawing.Point(0, 0);
            _hourlyControl.Name = "_hourlyControl";
            _hourlyControl.Params = hourParams;
            _hourlyControl.Size = new System.Drawing.Size(386, 382);
            _hourlyControl.TabIndex = 0;
            _hourlyControl.TheWord = "Hourly";
            //
            // _dailyTab
            //
            _dailyTab.Controls.Add(_dailyControl);
            _dailyTab.Location = new System.Drawing.Point(4, 22);
            _dailyTab.Name = "_dailyTab";
            _dailyTab.Size = new System.Drawing.Size(386, 382);
            _dailyTab.TabIndex = 1;
            _dailyTab.Text = "Daily";
            _dailyTab.UseVisualStyleBackColor = true;
            //
            // _dailyControl
            //
            _dailyControl.ArchivingEnabled = false;
            _dailyControl.BackColor = System.Drawing.Color.Transparent;
            _dailyControl.Days = 7;
            _dailyControl.DoArchiving = false;
            _dailyControl.Location = new System.Drawing.Point(0, 0);
            _dailyControl.Name = "_dailyControl";
            _dailyControl.Params = dayParams;
            _dailyControl.Size = new System.Drawing.Size(386, 382);
            _dailyControl.TabIndex = 0;
            _dailyControl.TheWord = "Daily";
            //
            // DnpArchivingDialog
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ClientSize = new System.Drawing.Size(414, 458);
            Name = "DnpArchivingDialog";
            Text = "DNP Archiving";
            tabControl.ResumeLayout(false);
            _hourlyTab.ResumeLayout(false);
            _dailyTab.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
