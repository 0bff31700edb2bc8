/*
 * Converts IsaGraf symbols to and from 36-column spreadsheet rows for one RTU. Export is static:
 * ToExcel fills a row from a ToolboxSymbol, and SetDnpColumnValues fills the DNP block; columns
 * that do not apply get -1, or 0 for flag columns. Import goes through ToSymbol, which calls
 * MakeSymbol to validate the core cells and then replaces any symbol with the same name, scope and
 * resource/POU. It then applies array size and I/O wiring, and DNP or IEC parameters when the
 * symbol's protocol address matches this RTU. Each step returns an ExcelSymbolError and stops at
 * the first one, so null means the row was accepted or skipped. All cell reads and error objects
 * go through the shared ExcelDictionary.
 */
using System;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Excel;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Excel
{
    /// <summary>
    /// Methods to convert IsaGraf symbols to and from Excel spreadsheet.
    /// </summary>
    public class ExcelSymbol
    {
        /// <summary>
        /// Resolves ExcelCol positions within a row and builds error objects; it is the only field
        /// that both constructors set.
        /// </summary>
        private readonly ExcelDictionary _dictionary;

        private readonly IIsaGrafDataSet _isa;
        private readonly ILogger _logger;

        /// <summary>
        /// Library reference numbers that a RefLibrary cell may name. It stays empty on the
        /// unit-test instance, so there any nonzero RefLibrary is rejected.
        /// </summary>
        private readonly int[] _refLibraries = new int[] {};
        private readonly Rtu _rtu;
        private readonly SymbolTable _symbols;
        /// <summary>
        /// Definition reference of the STRING type, looked up lazily by MakeSymbol; 0 means not
        /// looked up yet. It is fetched once, with the first row's library reference, and reused
        /// for later rows.
        /// </summary>
        private int _stringRefDef;

        /// <summary>
        /// Builds the full importer. The symbol table and the reference-library list are taken from
        /// the data set once, here.
        /// </summary>
        public ExcelSymbol(Rtu rtu, IIsaGrafDataSet isa, ExcelDictionary dictionary, ILogger logger)
            : this(dictionary)
        {
            _rtu = rtu;
            _isa = isa;
            _symbols = _isa.Symbols;
            _logger = logger;

            _refLibraries = _isa.Libraries.GetRefLibraries();
        }

        private ExcelSymbol(ExcelDictionary dictionary)
        {
            _dictionary = dictionary;
        }

        /// <summary>
        /// Only the dictionary is set on this instance, so members that use _rtu, _isa, _symbols or
        /// _logger throw NullReferenceException. The static methods, the cell wrappers and
        /// SetDnpDefaultOnlineFromExcelValues still work.
        /// </summary>
        public static ExcelSymbol MakeForUnitTest(ExcelDictionary excelDictionary)
        {
            return new ExcelSymbol(excelDictionary);
        }

        /// <summary>
        /// These wrappers delegate to the ExcelDictionary; every cell read and every validation
        /// error below goes through them.
        /// </summary>
        public ExcelSymbolError GetError(string[] values, ExcelCol col, string message)
        {
            return _dictionary.GetError(values, col, message);
        }

        public int GetInt(string[] vals, ExcelCol c, int defaultVal)
        {
            return _dictionary.GetInt(vals, c, defaultVal);
        }

        public string GetStr(string[] vals, ExcelCol c)
        {
            return _dictionary.GetStr(vals, c);
        }

        public string GetStr(string[] vals, ExcelCol c, string defaultVal)
        {
            return _dictionary.GetStr(vals, c, defaultVal);
        }

        /// <summary>
        /// Text that is blank after trimming counts as valid and yields -1, so an empty cell passes
        /// parsing and is left for later range checks to reject. Any other text gives the result of
        /// Decimal.TryParse, which uses the current culture.
        /// </summary>
        public static bool ParseDecimal(string str, out decimal num)
        {
            bool isValid = true;
            str = str.Trim();

            if (str.Length == 0)
                num = -1;
            else
                isValid = Decimal.TryParse(str, out num);

            return isValid;
        }

        /// <summary>
        /// Same rule as ParseDecimal, applied to Int32: empty text after trimming returns true with
        /// -1.
        /// </summary>
        public static bool ParseInt(string str, out int num)
        {
            bool isValid = true;
            str = str.Trim();

            if (str.Length == 0)
                num = -1;
            else
                isValid = Int32.TryParse(str, out num);

            return isValid;
        }

        /// <summary>
        /// Convert a ToolboxSymbol to a spreadsheet object array
        /// </summary>
        /// <param name="sym"></param>
        /// <returns></returns>
        public static object[] ToExcel(ToolboxSymbol sym)
        {
            // Column layout: 0–12 are core symbol fields, 13 is the I/O type or device, 14 the
            // control actions mask, 15–17 the main slot/card/channel, 18–20 trip, 21–23 close,
            // 24–34 the DNP block and 35 the IEC group. Slot, card and channel are held zero-based
            // and written one-based, which MakeIoSymbol undoes by subtracting 1 on import; -1
            // marks an unmapped point.
            object[] rowNum = NewExcelArray();

            rowNum[0] = sym.Name;
            rowNum[1] = sym.SingleTextLine;
            rowNum[2] = sym.RefDefName;
            rowNum[3] = sym.ScopeName;
            rowNum[4] = sym.StringSize;
            rowNum[5] = sym.AttributeName;
            rowNum[6] = sym.DirectionName;
            rowNum[7] = sym.Group;
            rowNum[8] = sym.IsRetain ? 1 : 0;
            rowNum[9] = sym.Value;
            rowNum[10] = sym.GetDimensions();
            rowNum[11] = sym.Alias;
            rowNum[12] = sym.RefLibrary;
            ToolboxIoSymbol ioSym = sym.ToolboxIoSym;

            // When there is no I/O mapping, column 13 gets "DO" only for a BO-typed symbol with
            // trip/close mode enabled, and an empty string otherwise.
            if (ioSym == null)
            {
                rowNum[15] = -1;
                rowNum[16] = (-1);
                rowNum[17] = (-1);
                rowNum[13] = (sym.VarType == "BO" && sym.TripCloseModeEnabled) ? "DO" : "";
            }
            else
            {
                ioSym.ToolboxModule = ioSym.FindModule();
                if (ioSym.ToolboxModule == null)
                    ioSym.ToolboxModule = ioSym.FindModule();
                rowNum[15] = ioSym.Slot + 1;
                rowNum[16] = ioSym.Card + 1;
                rowNum[17] = ioSym.Channel + 1;
                rowNum[13] = ioSym.IsaDevice.Name;
            }

            rowNum[14] = sym.ControlActionsMask;
            
            // Trip and close mappings are written one-based, like the main mapping, or as -1 in
            // all three columns when absent.
            ToolboxIoSymbol tripSym = sym.MappingTrip;
            if (tripSym == null)
            {
                rowNum[18] = (-1);
                rowNum[19] = (-1);
                rowNum[20] = (-1);
            }
            else
            {
                rowNum[18] = tripSym.Slot + 1;
                rowNum[19] = tripSym.Card + 1;
                rowNum[20] = tripSym.Channel + 1;
            }
            ToolboxIoSymbol closeSym = sym.MappingClose;
            if (closeSym == null)
            {
                rowNum[21] = (-1);
                rowNum[22] = (-1);
                rowNum[23] = (-1);
            }
            else
            {
                rowNum[21] = closeSym.Slot + 1;
                rowNum[22] = closeSym.Card + 1;
                rowNum[23] = closeSym.Channel + 1;
            }

            // For a DNP symbol, UseAbsoluteValue is set to 1 on the symbol itself before the
            // columns are filled. As a result column 33 reads 1 and columns 30–32 take the numeric
            // limits rather than the percentages; non-DNP symbols get the null defaults.
            bool isDnpSymbol = ProtocolVarInfos.DnpInfo.IsThisProtocol(sym);
            if (isDnpSymbol)
            {
                sym.DnpParams.UseAbsoluteValue = 1; // Force
            }
            DnpSymbolParams dnpOrNull = isDnpSymbol ? sym.DnpParams : null;
            SetDnpColumnValues(rowNum, dnpOrNull);

            // Column 35 carries the IEC group only for IEC symbols and -1 otherwise. A symbol
            // recognised as both DNP and IEC gets both blocks.
            bool isIecSymbol = ProtocolVarInfos.IecInfo.IsThisProtocol(sym);
            if (isIecSymbol)
            {
                IecSymbolParams iep = sym.IecParams;
                rowNum[35] = iep.Group;
            }
            else
            {
                rowNum[35] = -1;
            }

            return rowNum;
        }

        /// <summary>
        /// The row width of 36 matches the highest index, 35, that ToExcel writes.
        /// </summary>
        public static object[] NewExcelArray()
        {
            return new object[36];
        }

        /// <summary>
        /// Fills columns 24–34 from the DNP parameters; when null, columns get -1, except flag
        /// columns 33 and 34, which get 0. Limits and deadband come from the numeric or the percent
        /// fields according to UseAbsoluteValue, the same flag MakeDnp reads on import. For
        /// example, UseAbsoluteValue 0 with HighLimitPercent 80 writes 80 to column 31. Column 26
        /// takes StaticVariation directly, while the classes and the other variations are read
        /// through .Value.
        /// </summary>
        public static void SetDnpColumnValues(object[] excel, DnpSymbolParams dnpOrNull)
        {
            excel[24] = dnpOrNull == null ? -1 : dnpOrNull.Class.Value;
            excel[25] = dnpOrNull == null ? -1 : dnpOrNull.FrozenClass.Value;
            excel[26] = dnpOrNull == null ? -1 : dnpOrNull.StaticVariation;
            excel[27] = dnpOrNull == null ? -1 : dnpOrNull.FrozenStaticVariation.Value;
            excel[28] = dnpOrNull == null ? -1 : dnpOrNull.EventVariation.Value;
            excel[29] = dnpOrNull == null ? -1 : dnpOrNull.FrozenEventVariation.Value;
            excel[33] = dnpOrNull == null ? 0 : dnpOrNull.UseAbsoluteValue;
            excel[34] = dnpOrNull == null ? 0 : dnpOrNull.DefaultOnline;
            excel[31] = dnpOrNull == null ? -1 :
                (decimal)(dnpOrNull.UseAbsoluteValue == 1 ? dnpOrNull.HighLimitNumeric : dnpOrNull.HighLimitPercent);
            excel[32] = dnpOrNull == null ? -1 :
                (decimal)(dnpOrNull.UseAbsoluteValue == 1 ? dnpOrNull.LowLimitNumeric : dnpOrNull.LowLimitPercent);
            excel[30] = dnpOrNull == null ? -1 :
                (decimal)(dnpOrNull.UseAbsoluteValue == 1 ? dnpOrNull.DeadbandNumeric : dnpOrNull.DeadbandPercent);
        }

        /// <summary>
        /// Convert a spreadsheet row into a IsaGraf symbol.
        /// </summary>
        /// <param name="values">spreadsheet row data</param>
        /// <param name="mode">import mode that determines how the import is to occur</param>
        public ExcelSymbolError ToSymbol(string[] values, ImportMode mode)
        {
            // MakeSymbol only builds and validates; the symbol table is untouched until it
            // succeeds.
            ToolboxSymbol sym;
            ExcelSymbolError err = MakeSymbol(values, mode, out sym);
            if (err != null)
                return err;

            // A row whose symbol name is null or empty is skipped without an error.
            if (sym == null || sym.Name == null)
                return null;
            if (sym.Name.Length <= 0)
                return null;

            // Any symbol with the same name, scope and resource/POU is deleted first, so importing
            // a row replaces it. Errors returned after the Add below do not undo the Delete or the
            // Add.
            IsaGrafSymbol exists = _symbols.Get(sym.Name, sym.RefScope, sym.RefResourcePOU);
            if (exists != null)
                exists.Delete();

            _isa.Symbols.Add(sym);

            // Dimensions and the default value are applied after the symbol is added, then the
            // three I/O mappings. Only the main mapping sets wiring; trip and close are validated
            // only.
            err = SetArraySize(sym, values);
            if (err != null)
                return err;

            // I/O mapping
            err = MakeIoSymbol(values, sym, ExcelCol.ModuleSlot, ExcelCol.ModuleCard, ExcelCol.ModuleChannel, " ");
            if (err != null)
                return err;

            err = MakeIoSymbol(values, sym, ExcelCol.ModuleSlotTrip, ExcelCol.ModuleCardTrip, ExcelCol.ModuleChannelTrip,
                               " (Trip) ");
            if (err != null)
                return err;

            err = MakeIoSymbol(values, sym, ExcelCol.ModuleSlotClose, ExcelCol.ModuleCardClose, ExcelCol.ModuleChannelClose,
                               " (Close) ");
            if (err != null)
                return err;

            // A DNP symbol whose DNP address is not this RTU's number returns with no error and no
            // DNP parameters applied. Otherwise the symbol is marked as mapped before MakeDnp
            // reads the DNP columns.
            if (ProtocolVarInfos.IsProtocol(sym, ProtocolVarInfos.DNP))
            {
                // Use the DNP address
                int rtuAdd = sym.GetAddress("DNP");
                if (rtuAdd != _rtu.Number)
                {
                    return null;
                }
                sym.DnpParams.SetMappedSymbol();
                err = MakeDnp(values, sym);
            }
            else if (ProtocolVarInfos.IsProtocol(sym, ProtocolVarInfos.IEC))
            {
                // Use the IEC address
                int rtuAdd = sym.GetAddress("IEC");
                // IEC parameters are applied only when the IEC address matches this RTU. A
                // mismatch leaves err null, so the row is accepted without them.
                if (rtuAdd == _rtu.Number)
                {
                    err = MakeIec(values, sym);
                }
            }
            return err;
        }

        /// <summary>
        /// Validates a slot/card/channel triple and stores it in DnpParams. Each cell defaults to
        /// -2, which is below the accepted minimum, so a cell for which GetInt returns the default
        /// fails. The larger of slot and card (but at least -1) must be positive exactly when the
        /// channel is. Slot and Card are stored as read, while SlotCard and Channel are stored
        /// zero-based. For example, slot 3, card -1, channel 5 gives Slot 3, Card -1, SlotCard 2,
        /// Channel 4; all -1 stays -1.
        /// </summary>
        private ExcelSymbolError DoMapping(string[] values, ToolboxSymbol symbol, ExcelCol slotColumn, ExcelCol cardColumn, ExcelCol channelColumn, string mode)
        {
            int num1 = GetInt(values, slotColumn, -2);
            if (num1 < -1)
                return GetError(values, slotColumn, @"Slot" + mode + @"must be -1 or a number greater than or equal to 1");
            int num2 = GetInt(values, cardColumn, -2);
            if (num2 < -1)
                return GetError(values, cardColumn, @"Card" + mode + @"must be -1 or a number greater than or equal to 1");
            int num3 = GetInt(values, channelColumn, -2);
            // The channel rejects 0, while slot and card accept it. Slot 0 with card 0 gives num4
            // of 0, which passes only when the channel is -1.
            if (num3 < -1 || num3 == 0)
                return GetError(values, channelColumn, @"Channel" + mode + @"must be -1 or a number greater than or equal to 1");
            int num4 = Math.Max(Math.Max(num1, num2), -1);
            if (((num4 <= 0) && (num3 > 0)) || ((num3 <= 0) && (num4 > 0)))
                return GetError(values, slotColumn, @"Slot" + mode + @"and" + mode + @"Channel must both be -1, or both be greater or equal to 1");
            if (num4 > 0) num4--;
            if (num3 > 0) num3--;

            // The slot column decides which of the three DnpParams field sets receives the values.
            // Any other column writes nothing and still returns null.
            switch (slotColumn)
            {
                case ExcelCol.ModuleSlot:
                    symbol.DnpParams.Slot = num1;
                    symbol.DnpParams.Card = num2;
                    symbol.DnpParams.SlotCard = num4;
                    symbol.DnpParams.Channel = num3;
                    break;
                case ExcelCol.ModuleSlotTrip:
                    symbol.DnpParams.SlotTrip = num1;
                    symbol.DnpParams.CardTrip = num2;
                    symbol.DnpParams.SlotCardTrip = num4;
                    symbol.DnpParams.ChannelTrip = num3;
                    break;
                case ExcelCol.ModuleSlotClose:
                    symbol.DnpParams.SlotClose = num1;
                    symbol.DnpParams.CardClose = num2;
                    symbol.DnpParams.SlotCardClose = num4;
                    symbol.DnpParams.ChannelClose = num3;
                    break;
            }
            return null;
        }

        /// <summary>
        /// Reads the DNP columns in order, assigns each value to DnpParams as soon as it passes,
        /// and returns at the first failure. Save runs only when every check passes, so a failing
        /// row can leave DnpParams partly assigned but not saved.
        /// </summary>
        private ExcelSymbolError MakeDnp(string[] values, ToolboxSymbol sym)
        {
            // The default -1 falls outside 0–3, so a class cell for which the default is returned
            // is rejected; the frozen class follows the same rule.
            int num = GetInt(values, ExcelCol.DnpClass, -1);
            if (((num >= 0)) && ((num <= 3)))
            {
                sym.DnpParams.Class.Value = num;
            }
            else
            {
                return GetError(values, ExcelCol.DnpClass, @"DNP Class must be 0, 1, 2 or 3");
            }

            num = GetInt(values, ExcelCol.DnpFrozenClass, -1);
            if (((num >= 0)) && ((num <= 3)))
            {
                sym.DnpParams.FrozenClass.Value = num;
            }
            else
            {
                return GetError(values, ExcelCol.DnpFrozenClass, "DNP Frozen Class must be 0, 1, 2 or 3");
            }

            // Each variation must be one of the values the symbol's DnpParams offers, and the
            // lambda stores the accepted value.
            ExcelSymbolError err = ValidateVariation(values, sym.DnpParams.AvailableStaticVariations, "Static Variation",
                ExcelCol.DnpStaticVariation, x => sym.DnpParams.StaticVariation = x);
            if (err != null)
                return err;

            err = ValidateVariation(values, sym.DnpParams.AvailableFrozenStaticVariations, "Frozen Static Variation",
                ExcelCol.DnpFrozenStaticVariation, x => sym.DnpParams.FrozenStaticVariation.Value = x);
            if (err != null)
                return err;

            err = ValidateVariation(values, sym.DnpParams.AvailableEventVariations, "Event Variation",
                ExcelCol.DnpEventVariation, x => sym.DnpParams.EventVariation.Value = x);
            if (err != null)
                return err;

            err = ValidateVariation(values, sym.DnpParams.AvailableFrozenEventVariations, "Frozen Event Variation",
                ExcelCol.DnpFrozenEventVariation, x => sym.DnpParams.FrozenEventVariation.Value = x);
            if (err != null)
                return err;

            // I/O mapping
            err = DoMapping(values, sym, ExcelCol.ModuleSlot, ExcelCol.ModuleCard, ExcelCol.ModuleChannel, " ");
            if (err != null)
                return err;

            err = DoMapping(values, sym, ExcelCol.ModuleSlotTrip, ExcelCol.ModuleCardTrip, ExcelCol.ModuleChannelTrip, " ");
            if (err != null)
                return err;

            err = DoMapping(values, sym, ExcelCol.ModuleSlotClose, ExcelCol.ModuleCardClose, ExcelCol.ModuleChannelClose, " ");
            if (err != null)
                return err;

            // This flag decides whether the three numbers below are percentages (0, the default)
            // or numeric values (1).
            num = GetInt(values, ExcelCol.DnpRawLimitsFlag, 0);
            if (((num < 0)) || ((num > 1)))
            {
                return GetError(values, ExcelCol.DnpRawLimitsFlag, "DNP Raw Limits must equal 0 or 1");
            }
            sym.DnpParams.UseAbsoluteValue = num;

            decimal num1, num2, num3;
            // Blank limit cells parse as -1 through ParseDecimal. In percent mode that fails the
            // 0–100 check, while in numeric mode -1 is stored. For example, high 80, low 20 and
            // deadband 5 pass every check in percent mode.
            bool isOk = ParseDecimal(GetStr(values, ExcelCol.HighLimitPercent), out num1);
            if (!isOk)
                return GetError(values, ExcelCol.HighLimitPercent, @"DNP High Limit must be a number");
            
            isOk = ParseDecimal(GetStr(values, ExcelCol.LowLimitPercent), out num2);
            if (!isOk)
                return GetError(values, ExcelCol.LowLimitPercent, @"DNP Low Limit must be a number");

            isOk = ParseDecimal(GetStr(values, ExcelCol.DeadBandPercent), out num3);
            if (!isOk)
                return GetError(values, ExcelCol.DeadBandPercent, @"DNP DeadbandPercent must be a number");
            
            // A low limit equal to the high limit is accepted; only low greater than high fails,
            // and this check applies in both modes.
            if (num2 > num1)
                return GetError(values, ExcelCol.LowLimitPercent, @"DNP Low Limit must be less than High Limit");

            if ((sym.DnpParams.UseAbsoluteValue == 0))   // Percentage
            {
                if (num2 < 0 || num2 > 100)
                    return GetError(values, ExcelCol.LowLimitPercent, @"DNP Low Limit percentage must be between 0 and 100");
                if (num1 < 0 || num1 > 100)
                    return GetError(values, ExcelCol.HighLimitPercent, @"DNP High Limit percentage must be between 0 and 100");
                if (num3 < 0 || num3 > 100)
                    return GetError(values, ExcelCol.DeadBandPercent, @"DNP DeadbandPercent range percentage must be between 0 and 100");
                // Only the field set chosen by the flag is written; the other set keeps its
                // previous values.
                sym.DnpParams.LowLimitPercent.Value = num2;
                sym.DnpParams.HighLimitPercent.Value = num1;
                sym.DnpParams.DeadbandPercent.Value = num3;
            }
            else    // Numeric
            {
                sym.DnpParams.LowLimitNumeric.Value = num2;
                sym.DnpParams.HighLimitNumeric.Value = num1;
                sym.DnpParams.DeadbandNumeric.Value = num3;
            }

            ExcelSymbolError defaultOnlineError = SetDnpDefaultOnlineFromExcelValues(values, sym.DnpParams);
            if (defaultOnlineError != null)
                return defaultOnlineError;

            sym.DnpParams.Save();
            return null;
        }

        /// <summary>
        /// A cell returning the default 0 sets DefaultOnline to 0. Any value other than 0 or 1 is
        /// reported against the DnpDefaultOnline column. The method needs only the dictionary, so
        /// it also works on the MakeForUnitTest instance.
        /// </summary>
        public ExcelSymbolError SetDnpDefaultOnlineFromExcelValues( string[] values, DnpSymbolParams dnpSymbolParams)
        {
            int dnpDefaultOnline = GetInt(values, ExcelCol.DnpDefaultOnline, 0);
            if (dnpDefaultOnline == 0 || dnpDefaultOnline == 1)
            {
                dnpSymbolParams.DefaultOnline = dnpDefaultOnline;
                return null;
            }

            return GetError(values, ExcelCol.DnpDefaultOnline, @"DnpDefaultOnline must be 0 or 1");
        }

        /// <summary>
        /// Checks one variation cell against the allowed list and calls setter only on success.
        /// With an empty list the cell must read 0 and nothing is set. The default -1 makes a cell
        /// returning the default fail in both branches. For example, allowed {1, 2} with cell 3
        /// gives an error that lists the allowed values joined by "or".
        /// </summary>
        private ExcelSymbolError ValidateVariation(string[] values, int[] availableVariations, string name, ExcelCol column, Action<int> setter)
        {
            int variation = GetInt(values, column, -1);

            if (availableVariations.Length == 0)
            {
                if (variation != 0)
                    return GetError(values, column, string.Format("DNP {0} must be 0.", name));
            }
            else
            {
                if (Array.IndexOf(availableVariations, variation) < 0)
                {
                    string errorMessage = string.Format("DNP {0} must be {1}", name, StringUtil.StringFromArray(availableVariations, @"or"));
                    return GetError(values, column, errorMessage);
                }
                setter(variation);
            }
            return null;
        }

        /// <summary>
        /// The IEC group must be 0–16, and a cell returning the default 0 is accepted. The
        /// parameters are saved only on success.
        /// </summary>
        private ExcelSymbolError MakeIec(string[] values, ToolboxSymbol sym)
        {
            int num = GetInt(values, ExcelCol.Iec60870Group, 0);
            if (((num >= 0)) && ((num <= 16)))
            {
                sym.IecParams.Group = num;
                sym.IecParams.Save();
            }
            else
            {
                return GetError(values, ExcelCol.Iec60870Group, @"IEC Group must be a number between 0 & 16");
            }
            return null;
        }

        /// <summary>
        /// Validates one slot/card/channel triple against the RTU's hardware. A slot of 0 or less
        /// means no mapping and returns null without reading the other cells. Sheet values are
        /// one-based and converted to zero-based for GetModule; for example, slot 2, card 1,
        /// channel 5 looks up module (1, 0). The module must have a device for the row's IO type on
        /// this RTU's processor.
        /// </summary>
        private ExcelSymbolError MakeIoSymbol(string[] values, ToolboxSymbol symbol, ExcelCol slotColumn, ExcelCol cardColumn, ExcelCol channelColumn, string mode)
        {
            int slot = GetInt(values, slotColumn, -1);
            if (slot <= 0)
                return null;
            
            int card = GetInt(values, cardColumn, -1);
            if (card <= 0)
                return GetError(values, cardColumn, @"Card" + mode + @"must be a number ≥ 1");
            
            int channel = GetInt(values, channelColumn, -1);
            // The channel is limited to 1–32 here, whatever the module.
            if (channel <= 0 || channel > 32)
                return GetError(values, channelColumn, @"Channel" + mode + @"must be a number 1 between and 32");
            
            Module module = _rtu.GetModule(slot - 1, card - 1);
            if (module == null)
                return GetError(values, slotColumn, @"There is no module in this Slot" + mode);
            
            string ioType = GetStr(values, ExcelCol.IoType, @"??");
            if (Array.IndexOf(ModulePoints.IOTYPENAMES, ioType) < 0)
                return GetError(values, ExcelCol.IoType, @"IO Type must be 'DI', 'DO', 'AI' or 'AO'");
            
            IoType refType = ModulePoints.GetIoType(ioType);
            IsaGrafDevice ioInfo = module.IsaGraf.GetIsaDeviceInfo(refType, _rtu.ProcessorId);
            if (ioInfo == null)
                return GetError(values, ExcelCol.IoType, @"This IO Type cannot be found in this Slot");
            
            // The variable index is the channel's point offset relative to the card's start index,
            // as passed to the I/O symbol created below.
            int start = module.ModPoints.CardStartIndex;
            int index = module.ModPoints.GetOffsetFromChannel(channel, refType);
            int variableIndex = index - start;
            int instance = module.GetRefInstance(refType, _rtu.ProcessorId);
            
            // Only the main mapping gets a wiring name and a ToolboxIoSymbol. Trip and close
            // triples pass the same checks but change nothing on the symbol.
            if (slotColumn == ExcelCol.ModuleSlot)
            {
                symbol.Wiring = IsaGrafIoSymbols.MakeWiringName(ioInfo, channel, _isa, instance);
                // An empty wiring name is logged together with the whole row and reported as an
                // invalid IO point.
                if( symbol.Wiring == "" )
                {
                    _logger.Error("Unable to make wiring name for I/O symbol: '{0}'", string.Join("," , values ) );
                    symbol.Wiring = IsaGrafIoSymbols.MakeWiringName(ioInfo, channel, _isa, instance);
                    return GetError(values, ExcelCol.IoType, @"Invalid IO point");
                }
                new ToolboxIoSymbol(_rtu, symbol.RefSymbols, instance, start, variableIndex, ioInfo.RefDevice, _isa);
            }

            return null;
        }

        /// <summary>
        /// Create a new symbol from a spreadsheet row.
        /// Symbol is NOT added to database. On error symbol will be null and the last error will be returned.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="mode"></param>
        /// <param name="symbol"></param>
        /// <returns>null if success, an error if failed</returns>
        private ExcelSymbolError MakeSymbol(string[] values, ImportMode mode, out ToolboxSymbol symbol)
        {
            // symbol is assigned only at the end, so every error return leaves it null.
            symbol = null;

            string name = GetStr(values, ExcelCol.Name);
            // The Name cell becomes the symbol's SingleTextLine, cut to 128 characters. The name
            // passed to the ToolboxSymbol constructor comes from the OldName column.
            if (name != null && name.Length > 128)
                name = name.Substring(0, 128);

            string scopeName = GetStr(values, ExcelCol.Scope);
            // A scope that matches a program makes the symbol local to that program. Otherwise the
            // scope must read Global, in any letter case.
            IsaGrafPouBase pou = _isa.Pous.Find(scopeName);
            if (pou == null && !scopeName.Equals("Global", StringComparison.CurrentCultureIgnoreCase))
                return GetError(values, ExcelCol.Scope, @"Scope must be 'Global' or a program name");

            int refScope;
            int refResourcePOU;
            // 1 marks a resource-global symbol and 2 a program-local one; the resource/POU reference is
            // the resource or the program to match.
            if (pou == null)
            {
                // Global or '_GBLRES_'
                refResourcePOU = _isa.RefResource;
                refScope = IsaGrafSymbol.GLOBALSCOPE;
            }
            else
            {
                refResourcePOU = pou.RefPOUs;
                refScope = IsaGrafSymbol.LOCALSCOPE;
            }

            // Get the library reference
            int refLibrary = GetInt(values, ExcelCol.RefLibrary, 0);
            int refLibraryIndex;
            // A RefLibrary of 0 skips this check. A nonzero value must be one of the data set's
            // reference libraries, and the value is also passed to the type lookups below.
            if (refLibrary != 0)
            {
                refLibraryIndex = Array.IndexOf(_refLibraries, refLibrary);
                if (refLibraryIndex < 0)
                    return GetError(values, ExcelCol.RefLibrary, "Not a valid RefLibrary index number");
            }

            // In Update mode the name is passed as both arguments to IsValidName; in other modes
            // the second argument is empty. A non-null result is the message reported against the
            // OldName column.
            string newName = GetStr(values, ExcelCol.OldName);
            string err;
            if (mode == ImportMode.Update)
                err = _symbols.IsValidName(newName, newName, refScope, refResourcePOU);
            else
                err = _symbols.IsValidName(newName, "", refScope, refResourcePOU);
            if (err != null)
                return GetError(values, ExcelCol.OldName, err);

            int refVarInstance;
            // A result of 0 means the type was not found for the selected library; refVarInstance
            // comes back from the same lookup.
            int refDefName = _isa.GetRefDefType(GetStr(values, ExcelCol.VarType), out refVarInstance, refLibrary);
            if (refDefName == 0)
                return GetError(values, ExcelCol.VarType, @"Symbol Type not found");

            int refAttribute = IsaGrafSymbol.GetRefAttribute(GetStr(values, ExcelCol.Attribute));
            if (refAttribute == 0)
                return GetError(values, ExcelCol.Attribute, @"Attribute must be 'Read', 'Write' or 'Free'");

            DataDirection refDirection = IsaGrafSymbol.GetRefDirection(GetStr(values, ExcelCol.Direction));
            if (refDirection == 0)
                return GetError(values, ExcelCol.Direction, @"Direction must be 'Input', 'Output' or 'Internal'");

            // Group text that matches no existing group is added, and its new reference is used.
            // An empty cell leaves the reference at 0.
            string group = GetStr(values, ExcelCol.Group);
            int refGroup = _isa.Groups.GetRefGroupFromSingleTextLine(group);
            if (refGroup == 0 && group.Length > 0)
            {
                refGroup = _isa.Groups.Add(group); 
            }
            
            int ignore;
            // The STRING type reference is needed to check StringSize against the row's type, and
            // it is looked up only while the cache still holds 0.
            if (_stringRefDef == 0)
            {
                _stringRefDef = _isa.GetRefDefType("STRING", out ignore, refLibrary);
            }
            
            // A blank StringSize means 0, and a negative value or one returning the default also
            // becomes 0. A nonzero size is allowed only for the STRING type: 20 on an INT row
            // fails, while -5 becomes 0 and passes.
            string text = GetStr(values, ExcelCol.StringSize);
            int stringSize = 0;
            if (text.Length > 0)
            {
                stringSize = GetInt(values, ExcelCol.StringSize, -1);
                if (stringSize < 0)
                    stringSize = 0;
                if (stringSize != 0 && _stringRefDef != refDefName)
                {
                    return GetError(values, ExcelCol.StringSize, @"StringSize must equal 0 if the variable is not a String");
                }
            }

            bool retain;
            // Accepts -1, 0 and 1, but only 1 sets retain; a cell returning the default 0 gives
            // false.
            int num = GetInt(values, ExcelCol.Retain, 0);
            if (((num >= -1)) && ((num <= 1)))
                retain = (num == 1);
            else
                return GetError(values, ExcelCol.Retain, @"Retain must be either '1' or '0'");

            string alias = GetStr(values, ExcelCol.Alias, @"");

            // Actions mask
            string defaultVal = GetStr(values, ExcelCol.DefaultVal);
            // The control actions mask falls back to 15 when the cell yields the default, and no
            // range check is applied.
            int controlActionsMask = GetInt(values, ExcelCol.ControlActionsMask, 15);

            // The symbol is built only after every check above passes. It is not added to the
            // table here; ToSymbol does that.
            symbol = new ToolboxSymbol(_rtu, newName, refDefName, refResourcePOU, refGroup, _isa, refScope, refAttribute, refDirection, retain, defaultVal, _logger);
            symbol.SingleTextLine = name;
            symbol.RefVarInstance = refVarInstance;
            symbol.StringSize = stringSize;
            symbol.RefLibrary = refLibrary;
            symbol.Alias = alias;
            symbol.ControlActionsMask = controlActionsMask;

            return null;
        }

        /// <summary>
        /// An ArrayStart above 0 builds the dimensions from start and end; for example, 1 and 10
        /// give "[1..10]". Otherwise the Dimensions cell is used as written, with a blank cell
        /// meaning an empty string. SetDimensions decides whether the text is valid.
        /// </summary>
        private ExcelSymbolError SetArraySize(ToolboxSymbol symbol, string[] values)
        {
            string dimensions;
            int start = GetInt(values, ExcelCol.ArrayStart, -1);
            if (start > 0)
            {
                int end = GetInt(values, ExcelCol.ArrayEnd, -1);
                if (end < 0)
                    return GetError(values, ExcelCol.ArrayEnd, @"EndIndex must be a number ≥ 0");
                if (end < start)
                    return GetError(values, ExcelCol.ArrayEnd, @"EndIndex must be greater or equal to StartIndex");
                dimensions = "[" + start + ".." + end + "]";
            }
            else
            {
                dimensions = GetStr(values, ExcelCol.Dimensions, @"");
            }

            bool isValid = symbol.SetDimensions(dimensions);
            if (!isValid)
                return GetError(values, ExcelCol.Dimensions, @"Array not formatted correctly");

            // Value is set from DefaultVal only when the dimensions were accepted; a dimension
            // error returns before this point.
            symbol.Value = GetStr(values, ExcelCol.DefaultVal);
            return null;
        }
    }
}
