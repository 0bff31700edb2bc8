/*
 * Wraps an IsaGraf I/O symbol with RTU-specific knowledge. It derives card, channel, slot and a
 * readable description from the symbol's offset, the attached Module and the RTU type. The Module
 * is set through ToolboxModule or looked up by FindModule. Slot is stored in an OEM parameter row
 * of the dataset and cached in a field after the first successful read. Absorb and Unabsorb move a
 * user symbol's name, hook, value and group onto or off this I/O symbol, and Delete first clears
 * DNP location parameters that point at it. Equality and hashing use the name alone.
 */
using System.Data;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
    public class ToolboxIoSymbol : IsaGrafIoSymbol
    {
        /// <summary>
        /// Cached slot number; any negative value makes the Slot getter query the dataset again.
        /// </summary>
        private int _slot = -1;
        private readonly ILogger _logger;
        /// <summary>
        /// Stays null until ToolboxModule is set; Channel, Description and GetNamerDescription each
        /// have a fallback for the null case.
        /// </summary>
        protected Module _module;
        protected IRtu _rtu;

        /// <summary>
        /// Wraps an existing I/O symbol by sharing its dataset and row, so changes made through
        /// either object land on the same DataRow.
        /// </summary>
        public ToolboxIoSymbol(IRtu rtu, IsaGrafIoSymbol ioSym, ILogger logger)
            : this(rtu, ioSym.Symbol.IsaDataSet, ioSym.Row, logger)
        {
            _logger = logger;
        }

        public ToolboxIoSymbol(IRtu rtu, IIsaGrafDataSet isaDataSet, DataRow ioRow, ILogger logger)
            : base(isaDataSet, ioRow, logger)
        {
            _rtu = rtu;
            _logger = logger;
        }

        /// <summary>
        /// Builds the symbol from raw reference values instead of an existing row; no logger is
        /// supplied on this path.
        /// </summary>
        public ToolboxIoSymbol(IRtu rtu, int refSymbols, int refInstance, int offset, int chanNum, int refDevice,
            IIsaGrafDataSet isaDataSet)
            : base(refSymbols, refInstance, offset, chanNum, refDevice, isaDataSet)
        {
            _rtu = rtu;
        }

        /// <summary>
        /// Card gives the same value as ComponentNum.
        /// </summary>
        public int Card
        {
            get { return ComponentNum; }
        }

        public int Channel
        {
            get
            {
                int chanNum = -1;
                if (_module != null)
                {
                    // The module's channel number is reduced by one, so a reported 1 becomes 0.
                    // Without a module the result stays -1.
                    chanNum = _module.ModPoints.GetChannelNum(Offset) - 1;
                }

                return chanNum;
            }
        }

        public int ComponentNum
        {
            // Integer division groups offsets in blocks of 64: offsets 0–63 give 0, 64–127 give 1,
            // and offset 130 gives 2.
            get { return Offset/64; }
        }

        public string Description
        {
            get
            {
                // Micro RTUs produce "ModuleName, point" or "Card N". Other RTU types produce
                // "ModuleName Slot N, point", with no leading name when there is no module.
                string desc;

                try
                {
                    string prefix = "";
                    string descrip = "";
                    if (_module != null)
                    {
                        descrip = _module.ModPoints.GetDescription(Offset, IsaDevice.LongName);
                    }

                    if (_rtu.RtuType == RtuTypes.Micro)
                    {
                        if (_module != null)
                        {
                            prefix = _module.Name + ", ";
                        }
                        else
                        {
                            // With no module the point description is empty, so ComponentNum 2
                            // yields just "Card 3".
                            prefix = "Card " + (ComponentNum + 1);
                        }
                        desc = prefix + descrip;
                    }
                    else
                    {
                        if (_module != null)
                        {
                            prefix = _module.Name + " ";
                        }
                        else
                        {
                            prefix = "";
                        }
                        // Slot is zero-based and shown plus one, so an unknown slot of -1 appears
                        // as "Slot 0". Reading Slot here can query the dataset.
                        desc = prefix + "Slot " + (Slot + 1) + ", " + descrip;
                    }
                }
                catch (System.Exception e)
                {
                    // Any failure while building the text is returned as the exception message
                    // instead of being thrown to the caller.
                    desc = e.Message;
                }

                return desc;
            }
        }

        public bool IsCounter
        {
            get
            {
                var desc = GetNamerDescription();

                // The match ignores case, so "Pulse Counter" qualifies; a null namer description
                // counts as no match.
                var mentionsCounter = desc != null && (desc.ToLower().Contains("counter"));

                // Any of the three G30 counter, frequency or quadrature devices also marks the
                // point as a counter, even if the description does not mention it.
                var isCounterDevice = IsaDevice.RefDevice == _isaDataSet.IsaDevices.RefDeviceDI_G30_Counter ||
                            IsaDevice.RefDevice == _isaDataSet.IsaDevices.RefDeviceDI_G30_Freq ||
                            IsaDevice.RefDevice == _isaDataSet.IsaDevices.RefDeviceDI_G30_Quad;

                return mentionsCounter || isCounterDevice;
            }
        }

        public bool IsUnattached
        {
            // Detected purely by the symbol name's "SL" prefix.
            get { return _symbol.Name.StartsWith("SL"); }
        }

        public int Slot
        {
            get
            {
                if (_slot >= 0)
                    return _slot;

                // If no row is found the cached value remains -1, so the next read tries the
                // lookup again.
                _slot = -1;
                DataRow row = FindSlotRow();
                if (row != null)
                {
                    var valueString = (string) row["Value"];
                    // int.TryParse writes 0 when the text does not parse, so an unreadable value
                    // is cached as slot 0.
                    int.TryParse(valueString, out _slot);
                }

                return _slot;
            }
            set
            {
                // The cache is updated even when no parameter row exists; in that case nothing is
                // persisted to the dataset.
                _slot = value;
                DataRow row = FindSlotRow();
                if (row != null)
                {
                    row["Value"] = value;
                }
            }
        }

        public int SlotCard
        {
            get
            {
                // Standard RTUs address points by slot; every other type uses the offset-derived
                // component number.
                if (_rtu.RtuType == RtuTypes.Standard)
                    return Slot;
                return ComponentNum;
            }
        }

        public ToolboxSymbol ToolSym
        {
            get
            {
                ToolboxSymbol toolSym = null;
                if (Symbol != null)
                {
                    // A new wrapper is created on every call, but it shares this symbol's row, so
                    // edits through it affect the same data.
                    toolSym = new ToolboxSymbol(_rtu, Symbol.IsaDataSet, Symbol.Row, _logger);
                }

                return toolSym;
            }
        }

        public Module ToolboxModule
        {
            get { return _module; }
            set { _module = value; }
        }

        public override int GetHashCode()
        {
            // The hash is taken from Name under the invariant culture, the same basis Equals
            // compares on, so two symbols that are equal always hash alike.
            int hashCode = (Name != null ? System.StringComparer.InvariantCulture.GetHashCode(Name) : 0);
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires an exact runtime type match, so a derived instance never equals a plain
            // ToolboxIoSymbol with the same name.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ToolboxIoSymbol) obj);
        }

        public ToolboxSymbol Absorb(ToolboxSymbol symbol)
        {
            ToolboxSymbol newSym = null;
            // Acts only when both symbols exist and are different rows; otherwise it returns null
            // and changes nothing.
            if (symbol != null && _symbol != null && symbol.RefSymbols != RefSymbols)
            {
                _symbol.Name = symbol.Name;
                _symbol.Hook = symbol.Hook;
                _symbol.Value = symbol.Value;
                _symbol.RefGroup = symbol.RefGroup;
                _symbol.SingleTextLine = (string) symbol.SingleTextLine.Clone();

                // The source loses its hook and is deleted, so afterwards only this I/O symbol's
                // row carries the copied name, value and group.
                symbol.Hook = 0;
                symbol.Delete();

                // Returns a fresh ToolboxSymbol over this I/O symbol's own row.
                newSym = new ToolboxSymbol(_rtu, _isaDataSet, _symbol.Row, _logger);
            }

            return newSym;
        }

        public override void Delete()
        {
            // Any DNP symbol mapped to this point has every slot, card, channel and offset field
            // for its normal, trip and close locations reset to -1. The result is saved before the
            // IsaGraf row itself is deleted.
            ToolboxSymbol toolSym = ToolboxSymbol.FindDNPSymbol(this, _rtu, _isaDataSet);
            if (toolSym != null)
            {
                DnpSymbolParams dnpParams = toolSym.DnpParams;
                dnpParams.Slot = -1;
                dnpParams.Card = -1;
                dnpParams.Channel = -1;
                dnpParams.Offset = -1;
                dnpParams.SlotTrip = -1;
                dnpParams.CardTrip = -1;
                dnpParams.ChannelTrip = -1;
                dnpParams.OffsetTrip = -1;
                dnpParams.SlotClose = -1;
                dnpParams.CardClose = -1;
                dnpParams.ChannelClose = -1;
                dnpParams.OffsetClose = -1;
                dnpParams.Save();
            }
            base.Delete();
        }

        public Module FindModule()
        {
            ToolboxProject proj = (ToolboxProject) _rtu.Project;
            // The project is cast to ToolboxProject. The lookup key is RTU id, slot and component
            // number, and reading Slot may hit the dataset.
            Module module = proj.Modules.FindModule(_rtu.Id, Slot, ComponentNum);

            return module;
        }

        public string GetNamerDescription()
        {
            string name = null;
            // Returns null when there is no module or the module has no namer for this offset.
            if (_module != null)
            {
                ChannelNamer namer = _module.ModPoints.GetNamer(Offset);
                if (namer != null)
                {
                    name = namer.Description;
                }
            }

            return name;
        }

        public bool IsThisDeviceType(string typeName)
        {
            // Protocol point types are mapped onto module device names before an exact,
            // case-sensitive comparison: for example "BI" matches device "DI", and "CO", "BC" and
            // "FC" all match "AO".
            var name = (string) typeName.Clone();
            /* Modifying type names for DO/AO/AI/DI module points. */
            if (name == "BO")
                name = "DO";
            if (name == "BI")
                name = "DI";
            if (name == "CO" || name == "BC" || name == "FC")
                name = "AO";

            return name == IsaDevice.Name;
        }

        /// <summary>
        /// If aSymbol carries a name other than the generated I/O name and is a protocol variable,
        /// it is split. A clone keeps its protocol identity, while aSymbol is reset to the
        /// generated name, hook 0 and the device group. Returns the clone's wrapper, or null when
        /// nothing was split.
        /// </summary>
        public ToolboxSymbol Unabsorb(ToolboxSymbol aSymbol)
        {
            ToolboxSymbol symbol = null;

            var module = FindModule();
            if (module != null)
            {
                var channel = module.ModPoints.GetChannelNum(Offset);
                // The generated name uses the one-based slot, matching how Description displays
                // it.
                var symName = ToolboxIoSymbols.MakeSymbolName(module.ModPoints, Offset, channel, Slot + 1);
                if (!symName.Equals(aSymbol.Name))
                {
                    var protocol = ProtocolVarInfos.GetProtocol(aSymbol);
                    // A negative protocol index means aSymbol is not a protocol variable, so it is
                    // left untouched.
                    if (protocol >= 0)
                    {
                        IsaGrafSymbol newSym = aSymbol.Clone();
                        if (newSym != null)
                        {
                            symbol = new ToolboxSymbol(_rtu, newSym.IsaDataSet, newSym.Row, _logger);
                            aSymbol.Name = symName;
                            aSymbol.Hook = 0;
                            aSymbol.RefGroup = IsaDevice.Group;
                            // symbol wraps the clone's row, so direction and attribute set here
                            // apply to newSym as well.
                            symbol.RefDirection = DataDirection.Both;
                            symbol.RefAttribute = 3;
                            ProtocolVariableInfo info = ProtocolVarInfos.Infos[protocol];
                            newSym.RefGroup = info.GetGroupId(newSym);
                            newSym.SingleTextLine = (string) aSymbol.SingleTextLine.Clone();
                            // For Modbus, the "H" and "I" register prefixes give definition type
                            // 3; every other prefix gives 1.
                            if (protocol == ProtocolVarInfos.MODBUS)
                            {
                                var prefix = symbol.GetVarType(ProtocolVarInfos.ModbusInfo.Prefix);
                                if (prefix.Equals("H") || prefix.Equals("I"))
                                {
                                    newSym.RefDefType = 3;
                                }
                                else
                                {
                                    newSym.RefDefType = 1;
                                }
                            }
                            // The clone becomes part of the dataset's symbol table only at this
                            // final step.
                            _isaDataSet.Symbols.Add(newSym);
                        }
                    }
                }
            }

            return symbol;
        }

        /// <summary>
        /// Looks up this instance's OEM parameter row for the device's slot parameter and takes the
        /// first match. Any error is logged and yields null, so callers treat it as no row.
        /// </summary>
        private DataRow FindSlotRow()
        {
            DataRow row = null;
            DataRow[] rows = null;
            string filter = null;

            try
            {
                IsaGrafDevice dev = IsaDevice;
                filter = "RefInstance = " + RefInstance + " AND RefOemParameter = " + IsaDevice.RefOemParam;
                rows = _isaDataSet.TblInstOfOemParams.Select(filter);
            }
            catch (System.Exception e)
            {
                _logger.ErrorException("Exception thrown while finding slot row.", e);
            }
            if (rows != null && rows.Length > 0)
            {
                try
                {
                    row = rows[0];
                }
                catch (System.Exception e)
                {
                    _logger.ErrorException("Exception thrown while using slot row.", e);
                }
            }

            return row;
        }

        protected bool Equals(ToolboxIoSymbol other)
        {
            // Compares names under the invariant culture, the same basis GetHashCode hashes on.
            return Name.Equals(other.Name, System.StringComparison.InvariantCulture);
        }
    }
}
