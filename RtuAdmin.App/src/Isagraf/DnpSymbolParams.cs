using System;
using System.Collections.Generic;
using System.Globalization;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IoScaling;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;
using RtuAdmin.Dictionary.DNP3;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// DNP3 settings of one point. The stored string holds, per point type (after the last
    /// migrator that moves each field):
    /// <code>
    /// BI:          class, static var, event var, mapping, data type, default online
    /// BO:          class, static var, event var, mapping, control actions, data type, trip mapping, close mapping, default online
    /// AO:          class, static var, event var, mapping, control actions, data type, default online
    /// BC/CO/FC:    class, static var, event var, frozen class, frozen static var, frozen event var, mapping, data type, default online
    /// AI:          class, static var, event var, deadband, high limit, low limit, mapping, data type, use absolute values,
    ///              hourly archiving, hourly calc option, daily archiving, daily calc option, default online
    /// </code>
    /// Mappings are "SlotCard:Channel:Offset" ("-1:-1:-1" for none). AI limits are percentages
    /// of the mapped channel's scaling range, or absolute values when "use absolute values" is 1.
    /// Fields past the known ones are kept as they were.
    /// </summary>
    public class DnpSymbolParams : ProtocolSymbolParams,
                                   IChangeListener<NotifyingPropertyValue<int>>,
                                   IChangeListener<NotifyingPropertyValue<decimal>>,
                                   IChangeListener<IoScalingItem>
    {
        public const int TripCloseMask = 0x30;

        private const decimal DefaultMaximum = 32767;

        private static readonly Dictionary<string, Layout> Layouts = new Dictionary<string, Layout>
            {
                {"BI", new Layout {Mapping = 3, DataType = 4, DefaultOnline = 5}},
                {"BO", new Layout {Mapping = 3, ControlActions = 4, DataType = 5, Trip = 6, Close = 7, DefaultOnline = 8}},
                {"AO", new Layout {Mapping = 3, ControlActions = 4, DataType = 5, DefaultOnline = 6}},
                {"BC", Layout.Counter},
                {"CO", Layout.Counter},
                {"FC", Layout.Counter},
                {"AI", new Layout {Deadband = 3, HighLimit = 4, LowLimit = 5, Mapping = 6, DataType = 7, UseAbsoluteValue = 8,
                                   HourlyArchiving = 9, HourlyCalcOption = 10, DailyArchiving = 11, DailyCalcOption = 12, DefaultOnline = 13}},
            };

        private readonly IChangeListener<DnpSymbolParams> _listener;
        private readonly Layout _layout;
        private string[] _fields = new string[0];
        private decimal? _maximum;
        private decimal? _minimum;
        private bool _limitsPending;

        public DnpSymbolParams(IRtu rtu, ToolboxSymbol symbol, string varType, ILogger logger, IChangeListener<DnpSymbolParams> listener)
            : this(rtu, symbol, null, varType, logger, listener)
        {
            Load();
            if (_fields.Length == 0)
            {
                SetDefaultVariations();
            }
        }

        /// <summary>
        /// Parameters without a symbol, such as the project defaults of a point type.
        /// </summary>
        public DnpSymbolParams(Rtu rtu, IIsaGrafDataSet isaDataSet, string varType, int refDefType, ILogger logger, IChangeListener<DnpSymbolParams> listener)
            : this(rtu, null, isaDataSet, varType, logger, listener)
        {
            RefDefType = refDefType;
            SetDefaultVariations();
        }

        private DnpSymbolParams(IRtu rtu, ToolboxSymbol symbol, IIsaGrafDataSet isaDataSet, string varType, ILogger logger, IChangeListener<DnpSymbolParams> listener)
            : base(rtu, symbol, isaDataSet, varType, logger)
        {
            _listener = listener;
            _layout = Layouts.ContainsKey(VarType) ? Layouts[VarType] : new Layout();
            _slotTrip = _slotClose = SlotCardTrip = SlotCardClose = OffsetTrip = OffsetClose = -1;
            Class = new NotifyingPropertyValue<int>(0, this, "Class", logger);
            FrozenClass = new NotifyingPropertyValue<int>(0, this, "FrozenClass", logger);
            EventVariation = new NotifyingPropertyValue<int>(0, this, "EventVariation", logger);
            FrozenStaticVariation = new NotifyingPropertyValue<int>(0, this, "FrozenStaticVariation", logger);
            FrozenEventVariation = new NotifyingPropertyValue<int>(0, this, "FrozenEventVariation", logger);
            DeadbandPercent = new NotifyingPropertyValue<decimal>(0, this, "DeadbandPercent", logger);
            HighLimitPercent = new NotifyingPropertyValue<decimal>(100, this, "HighLimitPercent", logger);
            LowLimitPercent = new NotifyingPropertyValue<decimal>(0, this, "LowLimitPercent", logger);
            DeadbandNumeric = new NotifyingPropertyValue<decimal>(0, this, "DeadbandNumeric", logger);
            HighLimitNumeric = new NotifyingPropertyValue<decimal>(0, this, "HighLimitNumeric", logger);
            LowLimitNumeric = new NotifyingPropertyValue<decimal>(0, this, "LowLimitNumeric", logger);
            _limitsPending = true;
        }

        public NotifyingPropertyValue<int> Class { get; private set; }

        public NotifyingPropertyValue<int> FrozenClass { get; private set; }

        public int StaticVariation { get; set; }

        public NotifyingPropertyValue<int> EventVariation { get; private set; }

        public NotifyingPropertyValue<int> FrozenStaticVariation { get; private set; }

        public NotifyingPropertyValue<int> FrozenEventVariation { get; private set; }

        /// <summary>
        /// Pulse on/off 0x1/0x2, latch on/off 0x4/0x8, trip 0x10, close 0x20.
        /// </summary>
        public int ControlActions { get; set; }

        public int DefaultOnline { get; set; }

        public bool HourlyArchiving { get; set; }

        public int HourlyCalcOption { get; set; }

        public bool DailyArchiving { get; set; }

        public int DailyCalcOption { get; set; }

        /// <summary>
        /// 0: the limits are kept as percentages; 1: as absolute (numeric) values.
        /// </summary>
        public int UseAbsoluteValue { get; set; }

        private int _cardClose = -1;
        private int _cardTrip = -1;
        private int _slotTrip;
        private int _slotClose;

        /// <summary>
        /// As with Slot and Card, setting the trip/close slot or card sets its SlotCard to match.
        /// </summary>
        public override int CardTrip
        {
            get { return _cardTrip; }
            set { _cardTrip = value; SlotCardTrip = GetSlotCard(_slotTrip, _cardTrip); }
        }

        public override int CardClose
        {
            get { return _cardClose; }
            set { _cardClose = value; SlotCardClose = GetSlotCard(_slotClose, _cardClose); }
        }

        public int SlotTrip
        {
            get { return _slotTrip; }
            set { _slotTrip = value; SlotCardTrip = GetSlotCard(_slotTrip, CardTrip); }
        }

        public int SlotCardTrip { get; set; }

        public int OffsetTrip { get; set; }

        public int SlotClose
        {
            get { return _slotClose; }
            set { _slotClose = value; SlotCardClose = GetSlotCard(_slotClose, CardClose); }
        }

        public int SlotCardClose { get; set; }

        public int OffsetClose { get; set; }

        public ToolboxIoSymbol MappingTrip
        {
            get { return FindIoSymbol(SlotCardTrip, OffsetTrip); }
            set
            {
                CardTrip = value != null ? value.ComponentNum : -1;
                SlotTrip = value != null ? value.Slot : -1;
                ChannelTrip = value != null ? value.Channel : -1;
                OffsetTrip = value != null ? value.Offset : -1;
                SlotCardTrip = value != null ? value.SlotCard : -1;
            }
        }

        public ToolboxIoSymbol MappingClose
        {
            get { return FindIoSymbol(SlotCardClose, OffsetClose); }
            set
            {
                CardClose = value != null ? value.ComponentNum : -1;
                SlotClose = value != null ? value.Slot : -1;
                ChannelClose = value != null ? value.Channel : -1;
                OffsetClose = value != null ? value.Offset : -1;
                SlotCardClose = value != null ? value.SlotCard : -1;
            }
        }

        public bool TripCloseModeEnabled
        {
            get { return (ControlActions & TripCloseMask) != 0; }
        }

        public NotifyingPropertyValue<decimal> DeadbandPercent
        {
            get { return Limits(_deadbandPercent); }
            private set { _deadbandPercent = value; }
        }

        public NotifyingPropertyValue<decimal> HighLimitPercent
        {
            get { return Limits(_highLimitPercent); }
            private set { _highLimitPercent = value; }
        }

        public NotifyingPropertyValue<decimal> LowLimitPercent
        {
            get { return Limits(_lowLimitPercent); }
            private set { _lowLimitPercent = value; }
        }

        public NotifyingPropertyValue<decimal> DeadbandNumeric
        {
            get { return Limits(_deadbandNumeric); }
            private set { _deadbandNumeric = value; }
        }

        public NotifyingPropertyValue<decimal> HighLimitNumeric
        {
            get { return Limits(_highLimitNumeric); }
            private set { _highLimitNumeric = value; }
        }

        public NotifyingPropertyValue<decimal> LowLimitNumeric
        {
            get { return Limits(_lowLimitNumeric); }
            private set { _lowLimitNumeric = value; }
        }

        private NotifyingPropertyValue<decimal> _deadbandPercent;
        private NotifyingPropertyValue<decimal> _highLimitPercent;
        private NotifyingPropertyValue<decimal> _lowLimitPercent;
        private NotifyingPropertyValue<decimal> _deadbandNumeric;
        private NotifyingPropertyValue<decimal> _highLimitNumeric;
        private NotifyingPropertyValue<decimal> _lowLimitNumeric;

        public decimal MaximumPercentage
        {
            get { return 100; }
        }

        public decimal MinimumPercentage
        {
            get { return 0; }
        }

        public decimal LimitsRangePercentage
        {
            get { return MaximumPercentage - MinimumPercentage; }
        }

        /// <summary>
        /// The scaling range of the mapped channel; an unmapped point has 0 to 32767.
        /// </summary>
        public decimal MaximumNumeric
        {
            get
            {
                LoadRange();
                return _maximum.Value;
            }
        }

        public decimal MinimumNumeric
        {
            get
            {
                LoadRange();
                return _minimum.Value;
            }
        }

        public decimal LimitsRangeAbs
        {
            get { return Math.Abs(MaximumNumeric - MinimumNumeric); }
        }

        public decimal DeadbandRangeNumeric
        {
            get { return LimitsRangeAbs; }
        }

        /// <summary>
        /// Absolute values as sent to the RTU: whole numbers unless the point is real.
        /// </summary>
        public decimal CalcedDeadbandRaw
        {
            get { return ToRaw(DeadbandNumeric.Value); }
        }

        public decimal CalcedHighLimitRaw
        {
            get { return ToRaw(HighLimitNumeric.Value); }
        }

        public decimal CalcedLowLimitRaw
        {
            get { return ToRaw(LowLimitNumeric.Value); }
        }

        public bool IsReal
        {
            get { return (IsaDataSet != null) && (RefDefType == IsaDataSet.IoPoint_R); }
        }

        public int[] AvailableStaticVariations
        {
            get { return Available(() => new Dnp3AvailableStaticVariationsFactory().Create(VarType, DnpDataType)); }
        }

        public int[] AvailableEventVariations
        {
            get { return Available(() => new Dnp3AvailableEventVariationsFactory().Create(VarType, DnpDataType)); }
        }

        public int[] AvailableFrozenStaticVariations
        {
            get { return Available(() => new Dnp3AvailableFrozStaticVariationsFactory().Create(VarType, DnpDataType)); }
        }

        public int[] AvailableFrozenEventVariations
        {
            get { return Available(() => new Dnp3AvailableFrozEventVariationsFactory().Create(VarType, DnpDataType)); }
        }

        public IDictionary<int, string> StaticVariations
        {
            get { return Texts(() => new Dnp3StaticVariationsTextFactory(IsaDataSet).Create(VarType, RefDefType)); }
        }

        public IDictionary<int, string> EventVariations
        {
            get { return Texts(() => new Dnp3EventVariationsTextFactory().Create(VarType)); }
        }

        public IDictionary<int, string> FrozenStaticVariations
        {
            get { return Texts(() => new Dnp3FrozStaticVariationsTextFactory().Create(VarType)); }
        }

        public IDictionary<int, string> FrozenEventVariations
        {
            get { return Texts(() => new Dnp3FrozEventVariationsTextFactory().Create(VarType)); }
        }

        public override string ParamString
        {
            get { return MakeParamString(false); }
            set { Parse(value); }
        }

        /// <summary>
        /// The point's line in protocols.txt: the stored layout with the limits always given as
        /// absolute values (raw, and the absolute-values flag set).
        /// </summary>
        public string FileParamString
        {
            get { return MakeParamString(true); }
        }

        public void OnChange(NotifyingPropertyValue<int> value)
        {
        }

        /// <summary>
        /// A limit changed: its counterpart (percentage or absolute value) follows, and the
        /// listener is told.
        /// </summary>
        public void OnChange(NotifyingPropertyValue<decimal> value)
        {
            if ((value == _deadbandPercent) || (value == _highLimitPercent) || (value == _lowLimitPercent))
            {
                DeriveNumerics();
            }
            else
            {
                DerivePercents();
            }

            _listener.OnChange(this);
        }

        /// <summary>
        /// A channel's scaling changed: the kept form of the limits stays, the other follows the
        /// new range.
        /// </summary>
        public void OnChange(IoScalingItem item)
        {
            _maximum = _minimum = null;
            _limitsPending = true;
            _listener.OnChange(this);
        }

        public void OnIOSymbolChanged(ToolboxIoSymbol mappedIoSymbol)
        {
            // The limits keep their stored form across the new range.
            Limits(null);
            Mapping = mappedIoSymbol;
            _maximum = _minimum = null;
            _limitsPending = true;
        }

        /// <summary>
        /// Maps the point to the I/O symbol wired to its symbol (none when unwired).
        /// </summary>
        public void SetMappedSymbol()
        {
            ToolboxIoSymbol ioSymbol = Symbol != null ? Symbol.ToolboxIoSym : null;
            if (ioSymbol != null)
            {
                ioSymbol.ToolboxModule = ioSymbol.FindModule();
            }

            Mapping = ioSymbol;
        }

        public void SetStaticVariation(int staticVariation, ToolboxIoSymbol mappedIoSymbol)
        {
            StaticVariation = staticVariation;
            OnIOSymbolChanged(mappedIoSymbol);
        }

        public override string ToString()
        {
            return ParamString;
        }

        protected override bool IsMappedTo(int slot, int card, int channel)
        {
            return base.IsMappedTo(slot, card, channel) ||
                   ((SlotTrip == slot) && (CardTrip == card) && (ChannelTrip == channel) && (SlotCardTrip >= 0)) ||
                   ((SlotClose == slot) && (CardClose == card) && (ChannelClose == channel) && (SlotCardClose >= 0));
        }

        private DataType DnpDataType
        {
            get
            {
                if (IsaDataSet != null)
                {
                    if (RefDefType == IsaDataSet.IoPoint_B) return DataType.IOPointB;
                    if (RefDefType == IsaDataSet.IoPoint_D) return DataType.IOPointD;
                    if (RefDefType == IsaDataSet.IoPoint_R) return DataType.IOPointR;
                }

                return (DataType) RefDefType;
            }
        }

        /// <summary>
        /// A point type or data type without a table offers no variations.
        /// </summary>
        private static int[] Available(Func<int[]> create)
        {
            try
            {
                return create();
            }
            catch (KeyNotFoundException)
            {
                return new int[0];
            }
        }

        private static IDictionary<int, string> Texts(Func<IDictionary<int, string>> create)
        {
            try
            {
                return create();
            }
            catch (KeyNotFoundException)
            {
                return new Dictionary<int, string>();
            }
        }

        private void SetDefaultVariations()
        {
            int[] statics = AvailableStaticVariations;
            StaticVariation = statics.Length > 0 ? statics[0] : 0;
            int[] frozenStatics = AvailableFrozenStaticVariations;
            FrozenStaticVariation.SilentUpdate(frozenStatics.Length > 0 ? frozenStatics[0] : 0);
            int[] events = AvailableEventVariations;
            EventVariation.SilentUpdate(events.Length > 0 ? events[0] : 0);
            int[] frozenEvents = AvailableFrozenEventVariations;
            FrozenEventVariation.SilentUpdate(frozenEvents.Length > 0 ? frozenEvents[0] : 0);
        }

        private decimal ToRaw(decimal value)
        {
            return IsReal ? value : Math.Round(value);
        }

        private void LoadRange()
        {
            if (_maximum.HasValue && _minimum.HasValue)
            {
                return;
            }

            decimal minimum = 0;
            decimal maximum = DefaultMaximum;
            var project = Rtu != null ? Rtu.Project as ToolboxProject : null;
            if ((project != null) && (Slot >= 0))
            {
                Module module = project.Modules.FindModule(Rtu.Id, Slot, Card);
                if (module != null)
                {
                    minimum = project.IoScalings.GetMinValue(module.Id, Offset, 0);
                    maximum = project.IoScalings.GetMaxValue(module.Id, Offset, module.DefaultMaxAiAo);
                }
            }

            _minimum = minimum;
            _maximum = maximum;
        }

        /// <summary>
        /// Brings the form of the limits not held in the string up to date before any is read.
        /// </summary>
        private NotifyingPropertyValue<decimal> Limits(NotifyingPropertyValue<decimal> value)
        {
            if (_limitsPending)
            {
                _limitsPending = false;
                if (UseAbsoluteValue == 0)
                {
                    DeriveNumerics();
                }
                else
                {
                    DerivePercents();
                }
            }

            return value;
        }

        private void DeriveNumerics()
        {
            decimal range = MaximumNumeric - MinimumNumeric;
            _deadbandNumeric.SilentUpdate(_deadbandPercent.Value * Math.Abs(range) / 100);
            _highLimitNumeric.SilentUpdate(MinimumNumeric + _highLimitPercent.Value * range / 100);
            _lowLimitNumeric.SilentUpdate(MinimumNumeric + _lowLimitPercent.Value * range / 100);
        }

        private void DerivePercents()
        {
            decimal range = MaximumNumeric - MinimumNumeric;
            if (range == 0)
            {
                return;
            }

            _deadbandPercent.SilentUpdate(_deadbandNumeric.Value * 100 / Math.Abs(range));
            _highLimitPercent.SilentUpdate((_highLimitNumeric.Value - MinimumNumeric) * 100 / range);
            _lowLimitPercent.SilentUpdate((_lowLimitNumeric.Value - MinimumNumeric) * 100 / range);
        }

        private void Parse(string paramString)
        {
            _fields = (paramString ?? "").Trim().Split(',');
            Class.SilentUpdate(GetInt(0, Class.Value));
            StaticVariation = GetInt(1, StaticVariation);
            EventVariation.SilentUpdate(GetInt(2, EventVariation.Value));
            FrozenClass.SilentUpdate(GetInt(_layout.FrozenClass, FrozenClass.Value));
            FrozenStaticVariation.SilentUpdate(GetInt(_layout.FrozenStaticVariation, FrozenStaticVariation.Value));
            FrozenEventVariation.SilentUpdate(GetInt(_layout.FrozenEventVariation, FrozenEventVariation.Value));

            int slotCard, slot, card, channel, offset;
            if (_layout.Mapping >= 0)
            {
                ParseMappingString(GetString(_layout.Mapping, NoMapping), out slotCard, out slot, out card, out channel, out offset);
                Card = card;
                Slot = slot;
                SlotCard = slotCard;
                Channel = channel;
                Offset = offset;
            }

            if (_layout.Trip >= 0)
            {
                ParseMappingString(GetString(_layout.Trip, NoMapping), out slotCard, out slot, out card, out channel, out offset);
                CardTrip = card;
                SlotTrip = slot;
                SlotCardTrip = slotCard;
                ChannelTrip = channel;
                OffsetTrip = offset;
                ParseMappingString(GetString(_layout.Close, NoMapping), out slotCard, out slot, out card, out channel, out offset);
                CardClose = card;
                SlotClose = slot;
                SlotCardClose = slotCard;
                ChannelClose = channel;
                OffsetClose = offset;
            }

            ControlActions = GetInt(_layout.ControlActions, ControlActions);
            // The data type of a symbol is its own; only parameters without a symbol take it from
            // the string.
            if (Symbol == null)
            {
                RefDefType = GetInt(_layout.DataType, RefDefType);
            }

            UseAbsoluteValue = GetInt(_layout.UseAbsoluteValue, UseAbsoluteValue);
            HourlyArchiving = GetInt(_layout.HourlyArchiving, HourlyArchiving ? 1 : 0) == 1;
            HourlyCalcOption = GetInt(_layout.HourlyCalcOption, HourlyCalcOption);
            DailyArchiving = GetInt(_layout.DailyArchiving, DailyArchiving ? 1 : 0) == 1;
            DailyCalcOption = GetInt(_layout.DailyCalcOption, DailyCalcOption);
            DefaultOnline = GetInt(_layout.DefaultOnline, DefaultOnline);

            NotifyingPropertyValue<decimal> deadband = UseAbsoluteValue == 0 ? _deadbandPercent : _deadbandNumeric;
            NotifyingPropertyValue<decimal> high = UseAbsoluteValue == 0 ? _highLimitPercent : _highLimitNumeric;
            NotifyingPropertyValue<decimal> low = UseAbsoluteValue == 0 ? _lowLimitPercent : _lowLimitNumeric;
            deadband.SilentUpdate(GetDecimal(_layout.Deadband, deadband.Value));
            high.SilentUpdate(GetDecimal(_layout.HighLimit, high.Value));
            low.SilentUpdate(GetDecimal(_layout.LowLimit, low.Value));
            _maximum = _minimum = null;
            _limitsPending = true;
        }

        private string MakeParamString(bool forFile)
        {
            int count = Math.Max(_fields.Length, _layout.Count);
            var fields = new string[count];
            Array.Copy(_fields, fields, _fields.Length);
            bool absolute = forFile || (UseAbsoluteValue != 0);

            Set(fields, 0, Class.Value);
            Set(fields, 1, StaticVariation);
            Set(fields, 2, EventVariation.Value);
            Set(fields, _layout.FrozenClass, FrozenClass.Value);
            Set(fields, _layout.FrozenStaticVariation, FrozenStaticVariation.Value);
            Set(fields, _layout.FrozenEventVariation, FrozenEventVariation.Value);
            if (_layout.Deadband >= 0)
            {
                fields[_layout.Deadband] = Format(forFile ? CalcedDeadbandRaw : absolute ? DeadbandNumeric.Value : DeadbandPercent.Value);
                fields[_layout.HighLimit] = Format(forFile ? CalcedHighLimitRaw : absolute ? HighLimitNumeric.Value : HighLimitPercent.Value);
                fields[_layout.LowLimit] = Format(forFile ? CalcedLowLimitRaw : absolute ? LowLimitNumeric.Value : LowLimitPercent.Value);
            }

            if (_layout.Mapping >= 0)
            {
                fields[_layout.Mapping] = MakeMappingString(SlotCard, Channel, Offset);
            }

            if (_layout.Trip >= 0)
            {
                fields[_layout.Trip] = MakeMappingString(SlotCardTrip, ChannelTrip, OffsetTrip);
                fields[_layout.Close] = MakeMappingString(SlotCardClose, ChannelClose, OffsetClose);
            }

            Set(fields, _layout.ControlActions, ControlActions);
            Set(fields, _layout.DataType, RefDefType);
            Set(fields, _layout.UseAbsoluteValue, absolute ? 1 : 0);
            Set(fields, _layout.HourlyArchiving, HourlyArchiving ? 1 : 0);
            Set(fields, _layout.HourlyCalcOption, HourlyCalcOption);
            Set(fields, _layout.DailyArchiving, DailyArchiving ? 1 : 0);
            Set(fields, _layout.DailyCalcOption, DailyCalcOption);
            Set(fields, _layout.DefaultOnline, DefaultOnline);

            return string.Join(",", fields);
        }

        private static void Set(string[] fields, int index, int value)
        {
            if (index >= 0)
            {
                fields[index] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        private static string Format(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private string GetString(int index, string defaultValue)
        {
            return (index >= 0) && (index < _fields.Length) && (_fields[index].Length > 0) ? _fields[index].Trim() : defaultValue;
        }

        private int GetInt(int index, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(index, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private decimal GetDecimal(int index, decimal defaultValue)
        {
            decimal value;
            return decimal.TryParse(GetString(index, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Field positions of one point type; -1 where the type has no such field. Class, static
        /// and event variation are always fields 0 to 2.
        /// </summary>
        private class Layout
        {
            public static readonly Layout Counter = new Layout {FrozenClass = 3, FrozenStaticVariation = 4, FrozenEventVariation = 5, Mapping = 6, DataType = 7, DefaultOnline = 8};

            public int FrozenClass = -1;
            public int FrozenStaticVariation = -1;
            public int FrozenEventVariation = -1;
            public int Deadband = -1;
            public int HighLimit = -1;
            public int LowLimit = -1;
            public int Mapping = -1;
            public int ControlActions = -1;
            public int DataType = -1;
            public int Trip = -1;
            public int Close = -1;
            public int UseAbsoluteValue = -1;
            public int HourlyArchiving = -1;
            public int HourlyCalcOption = -1;
            public int DailyArchiving = -1;
            public int DailyCalcOption = -1;
            public int DefaultOnline = -1;

            /// <summary>
            /// Number of fields the type stores.
            /// </summary>
            public int Count
            {
                get
                {
                    int max = 2;
                    foreach (int index in new[] {FrozenClass, FrozenStaticVariation, FrozenEventVariation, Deadband, HighLimit, LowLimit, Mapping,
                                                 ControlActions, DataType, Trip, Close, UseAbsoluteValue, HourlyArchiving, HourlyCalcOption,
                                                 DailyArchiving, DailyCalcOption, DefaultOnline})
                    {
                        max = Math.Max(max, index);
                    }

                    return max + 1;
                }
            }
        }
    }
}
