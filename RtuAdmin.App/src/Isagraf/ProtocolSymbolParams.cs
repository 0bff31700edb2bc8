using System.Collections.Generic;
using System.Data;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Protocols;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// Protocol settings of one symbol, kept as a comma-separated string in the ISaGRAF Param
    /// table under the symbol's Hook. Load reads the string, Save writes it back (a symbol without
    /// a Hook gets a new Param number).
    /// </summary>
    public abstract class ProtocolSymbolParams : IProtocolSymbolParams
    {
        /// <summary>
        /// Mapping reference for no mapping, in "SlotCard:Channel:Offset" form.
        /// </summary>
        public const string NoMapping = "-1:-1:-1";

        private static readonly ILogger StaticLogger = ZenmezoLogger.GetRootLogger("RtuAdmin.Static.ProtocolSymbolParams");

        protected readonly ILogger Logger;
        protected readonly IRtu Rtu;
        protected IIsaGrafDataSet IsaDataSet;
        private readonly string _varType;

        protected ProtocolSymbolParams(IRtu rtu, IToolboxSymbol symbol, IIsaGrafDataSet isaDataSet, string varType, ILogger logger)
        {
            Rtu = rtu;
            Symbol = symbol;
            IsaDataSet = symbol != null ? symbol.IsaDataSet : isaDataSet;
            _varType = varType ?? "";
            Logger = logger;
            _slot = _card = _slotCard = Channel = Offset = -1;
            CardTrip = ChannelTrip = CardClose = ChannelClose = -1;
            RefDefType = symbol != null ? symbol.RefDefType : 0;
        }

        private int _card;
        private int _slot;
        private int _slotCard;

        /// <summary>
        /// Setting the slot or card also sets SlotCard to match; SlotCard alone is what is stored.
        /// </summary>
        public int Card
        {
            get { return _card; }
            set { _card = value; _slotCard = GetSlotCard(_slot, _card); }
        }

        public virtual int CardClose { get; set; }

        public virtual int CardTrip { get; set; }

        public int Channel { get; set; }

        public int ChannelClose { get; set; }

        public int ChannelTrip { get; set; }

        /// <summary>
        /// Local points are described by protocol, type and register, such as "DNP3 Analog input
        /// 12".
        /// </summary>
        public virtual string Description
        {
            get
            {
                ProtocolVariableInfo info = Symbol != null ? ProtocolVarInfos.GetInfo(Symbol.Name) : null;
                if (info == null)
                {
                    return "";
                }

                int typeIndex = info.GetVarTypeIndex(VarType);
                string typeDescription = typeIndex >= 0 ? info.Types[typeIndex].Description : VarType;
                var symbol = Symbol as ToolboxSymbol;
                return info.Name + " " + typeDescription + " " + (symbol != null ? symbol.GetRegister() : -1);
            }
        }

        /// <summary>
        /// The I/O symbol the point is mapped to, found by its slot/card and offset; null when
        /// unmapped or when nothing matches.
        /// </summary>
        public ToolboxIoSymbol Mapping
        {
            get { return FindIoSymbol(SlotCard, Offset); }
            set
            {
                Slot = value != null ? value.Slot : -1;
                Card = value != null ? value.ComponentNum : -1;
                Channel = value != null ? value.Channel : -1;
                Offset = value != null ? value.Offset : -1;
                SlotCard = value != null ? value.SlotCard : -1;
            }
        }

        public int Offset { get; set; }

        /// <summary>
        /// The string kept in the Param table.
        /// </summary>
        public abstract string ParamString { get; set; }

        public int RefDefType { get; set; }

        public int Slot
        {
            get { return _slot; }
            set { _slot = value; _slotCard = GetSlotCard(_slot, _card); }
        }

        /// <summary>
        /// Standard RTUs address points by slot; other RTU types by card (component) number. -1
        /// means unmapped.
        /// </summary>
        public int SlotCard
        {
            get { return _slotCard; }
            set { _slotCard = value; }
        }

        public IToolboxSymbol Symbol { get; set; }

        public string VarType
        {
            get { return _varType; }
        }

        /// <summary>
        /// The symbols of the RTU whose protocol parameters map slot, card and channel (the normal,
        /// trip or close mapping). Null when none does.
        /// </summary>
        public static ToolboxSymbol[] FindSymbol(IRtu rtu, IIsaGrafDataSet isaDataSet, int slot, int componentNum, int channel)
        {
            var found = new List<ToolboxSymbol>();
            foreach (ProtocolVariableInfo info in new ProtocolVariableInfo[] {ProtocolVarInfos.DnpInfo, ProtocolVarInfos.IecInfo})
            {
                DataRow[] rows = isaDataSet.TblSymbols.Select("Name LIKE '" + info.Prefix + "%'");
                foreach (DataRow row in rows)
                {
                    var symbol = new ToolboxSymbol(rtu, isaDataSet, row, StaticLogger);
                    ProtocolSymbolParams p = symbol.GetParams();
                    if ((p != null) && p.IsMappedTo(slot, componentNum, channel))
                    {
                        found.Add(symbol);
                    }
                }
            }

            return found.Count > 0 ? found.ToArray() : null;
        }

        /// <summary>
        /// Reads the stored string of the symbol; a symbol with no stored string keeps the
        /// defaults.
        /// </summary>
        public void Load()
        {
            if ((Symbol == null) || (Symbol.Hook == 0))
            {
                return;
            }

            DataRow row = IsaDataSet.IsaParams.Find(Symbol.Hook);
            if ((row != null) && !(row["Val"] is System.DBNull))
            {
                ParamString = ((string) row["Val"]).Trim();
            }
        }

        /// <summary>
        /// Writes the string under the symbol's Hook, giving the symbol a new Hook when it has
        /// none. Parameters without a symbol (project defaults) are stored by their owner.
        /// </summary>
        public void Save()
        {
            if (Symbol == null)
            {
                return;
            }

            string paramString = ParamString;
            if (Symbol.Hook == 0)
            {
                Symbol.Hook = IsaDataSet.IsaParams.SetNew(paramString);
            }
            else
            {
                IsaDataSet.IsaParams.Set(Symbol.Hook, paramString);
            }
        }

        protected virtual bool IsMappedTo(int slot, int card, int channel)
        {
            return (Slot == slot) && (Card == card) && (Channel == channel) && (SlotCard >= 0);
        }

        protected int GetSlotCard(int slot, int card)
        {
            if (slot < 0)
            {
                return -1;
            }

            return IsStandardRtu ? slot : card;
        }

        /// <summary>
        /// Splits a stored slot/card back into slot and card; the card of a standard RTU follows
        /// from the offset (64 offsets a component), other RTU types have the one slot 0.
        /// </summary>
        protected void SetSlotCard(int slotCard, int offset, out int slot, out int card)
        {
            if (slotCard < 0)
            {
                slot = card = -1;
            }
            else if (IsStandardRtu)
            {
                slot = slotCard;
                card = offset >= 0 ? offset / 64 : 0;
            }
            else
            {
                slot = 0;
                card = slotCard;
            }
        }

        protected ToolboxIoSymbol FindIoSymbol(int slotCard, int offset)
        {
            if ((slotCard < 0) || (IsaDataSet == null))
            {
                return null;
            }

            return ToolboxIoSymbols.FindToolboxIoSymbol(Rtu, IsaDataSet, slotCard, offset);
        }

        /// <summary>
        /// "SlotCard:Channel:Offset", or NoMapping.
        /// </summary>
        protected static string MakeMappingString(int slotCard, int channel, int offset)
        {
            if (slotCard < 0)
            {
                return NoMapping;
            }

            return slotCard + ":" + channel + ":" + offset;
        }

        /// <summary>
        /// Reads "SlotCard:Channel:Offset"; anything else reads as no mapping.
        /// </summary>
        protected void ParseMappingString(string text, out int slotCard, out int slot, out int card, out int channel, out int offset)
        {
            string[] parts = (text ?? "").Split(':');
            slotCard = -1;
            channel = -1;
            offset = -1;
            if ((parts.Length != 3) || !int.TryParse(parts[0], out slotCard) ||
                !int.TryParse(parts[1], out channel) || !int.TryParse(parts[2], out offset))
            {
                slotCard = channel = offset = -1;
            }

            SetSlotCard(slotCard, offset, out slot, out card);
            if (slot < 0)
            {
                slotCard = channel = offset = -1;
            }
        }

        private bool IsStandardRtu
        {
            get { return (Rtu == null) || (Rtu.RtuType == RtuTypes.Standard); }
        }
    }
}
