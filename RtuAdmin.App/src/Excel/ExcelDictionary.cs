/*
 * Imports and exports an RTU's symbol table through the Dictionary worksheet of an Excel workbook,
 * read over an OLE DB connection. Read counts the rows, maps the sheet's header names onto the
 * fixed field list with GetColumns, and turns each row into strings. It then checks the row's IO
 * addressing with CheckUniqueIoPoint and passes the row to ExcelSymbol, collecting errors instead
 * of stopping. The column map in _cols is shared state: GetStr, GetInt and GetError only find
 * sheet values after GetColumns or the unit-test setter has filled it. Write goes the other way
 * and turns each symbol row into field values for the workbook.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using RtuAdmin.App.Framework.Excel;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Excel
{
    public class ExcelDictionary
    {
        private const string Tablename = "Dictionary";
        /// <summary>
        /// Maps each field index (the ExcelCol value cast to int, which also indexes _fields) to
        /// the reader's column ordinal, or -1 when the sheet has no column with that name.
        /// </summary>
        private readonly int[] _cols;
        private readonly ToolboxExcelDatabase _db;
        private readonly IDisplayer _displayer;
        private static readonly string[] _fields;
        private readonly IIsaGrafDataSet _isa;
        private readonly ICancelable _cancelable;
        private readonly ILogger _logger;
        /// <summary>
        /// Remembers each fully addressed IO point with the sheet row that first defined it, so
        /// later rows with the same address can be reported; cleared at the start of every Read.
        /// </summary>
        private readonly Dictionary<IoStruct, int> _ioPoints = new Dictionary<IoStruct, int>();
        private readonly Rtu _rtu;
        private readonly SymbolTable _symbols;
        /// <summary>
        /// Ordinal of the InitialValue column in the reader row; Read compares the loop index
        /// against it to reformat real initial values.
        /// </summary>
        private const decimal InitialValueColumnIndex = 9;
        private OleDbConnection _conn;

        /// <summary>
        /// Chains to the private constructor first, so _cols exists with every entry at -1 before
        /// the database, RTU, symbol table, progress display and cancel source are captured.
        /// </summary>
        public ExcelDictionary(ToolboxExcelDatabase db, ILogger logger)
            : this()
        {
            _db = db;
            _logger = logger;
            _rtu = db.TheRtu;
            _isa = _rtu.CurrentIsaDataSet;
            _symbols = _isa.Symbols;
            _displayer = db.Displayer;
            _cancelable = db.Cancelable;
            _conn = _db.Connection;
        }

        /// <summary>
        /// The static constructor has already filled _fields, so _cols gets one slot per known
        /// field, and -1 marks the field as not present in the sheet.
        /// </summary>
        private ExcelDictionary()
        {
            _cols = new int[_fields.Length];
            for (var i = 0; i < _cols.Length; i++)
            {
                _cols[i] = -1;
            }
        }

        /// <summary>
        /// Builds an instance with no database, RTU or logger, so only the column-lookup helpers
        /// can be used on it.
        /// </summary>
        public static ExcelDictionary MakeForUnitTest()
        {
            return new ExcelDictionary();
        }

        /// <summary>
        /// Marks a field as present by mapping it to the reader column with the same ordinal, which
        /// lets tests feed value arrays laid out in _fields order.
        /// </summary>
        public void ForUnitTest_SetColPresentAt(int index)
        {
            _cols[index] = index;
        }

        /// <summary>
        /// Reads the symbol table through the database's RTU on every call instead of returning the
        /// one cached at construction.
        /// </summary>
        public SymbolTable Symbols
        {
            get { return _db.TheRtu.CurrentIsaDataSet.Symbols; }
        }

        /// <summary>
        /// Names the offending symbol, falling back to "???" when the SymbolName column is missing,
        /// and records the field's header name and the cell value.
        /// </summary>
        public ExcelSymbolError GetError(string[] values, ExcelCol col, string message)
        {
            return new ExcelSymbolError(GetStr(values, ExcelCol.SymbolName, "???"), _fields[(int)col], GetStr(values, col), message);
        }

        /// <summary>
        /// The default is used only when the column is missing or vals is null; a present but
        /// non-numeric or blank cell makes TryParse fail and yields 0. For example, with default
        /// -2, a missing column gives "-2" and so -2, while a cell "x" gives 0.
        /// </summary>
        public int GetInt(string[] vals, ExcelCol c, int defaultVal)
        {
            var str = GetStr(vals, c, defaultVal.ToString());
            var val = defaultVal;
            Int32.TryParse(str, out val);
            return val;
        }

        /// <summary>
        /// Casts the raw reader value to string, and returns "" when the row is null or the field
        /// has no column.
        /// </summary>
        public string GetStr(object[] vals, ExcelCol c)
        {
            var i = _cols[(int)c];
            return vals != null && (i >= 0 && i < vals.Length) ? ((string)vals[i]).Trim() : "";
        }

        public string GetStr(string[] vals, ExcelCol c)
        {
            var i = _cols[(int)c];
            return vals != null && (i >= 0 && i < vals.Length) ? vals[i].Trim() : "";
        }

        public string GetStr(string[] vals, ExcelCol c, string defaultVal)
        {
            var i = _cols[(int)c];
            return vals != null && (i >= 0 && i < vals.Length) ? vals[i].Trim() : defaultVal;
        }

        /// <summary>
        /// Reads every Dictionary row into the symbol table and returns the errors; a caught
        /// exception becomes a single error entry rather than propagating.
        /// </summary>
        public List<ExcelSymbolError> Read(ImportMode mode)
        {
            var errors = new List<ExcelSymbolError>();

            DbDataReader reader = null;

            string[] valStrs = null;

            var rowCount = 0;

            _ioPoints.Clear();
            try
            {
                // The count query counts the non-empty SymbolName cells and is used only to scale
                // progress and to skip all work on an empty sheet.
                var dictSelCmd = _db.Connection.CreateCommand();
                dictSelCmd.CommandText = "Select Count([SymbolName]) FROM [Dictionary$];";
                reader = dictSelCmd.ExecuteReader();
                reader.Read();
                var count = reader.GetInt32(0);
                reader.Close();
                dictSelCmd.CommandText = "SELECT * FROM [Dictionary$];";
                reader = dictSelCmd.ExecuteReader();
                // Must run before any GetStr or GetInt call, because the column map depends on
                // this particular sheet's header order.
                GetColumns(reader);
                if (count > 0)
                {
                    // Replace mode clears the existing symbols, but only when the sheet has at
                    // least one row to load.
                    if (mode == ImportMode.Replace)
                    {
                        _symbols.DeleteAll();
                    }
                    // Cancelling throws, and the catch below turns the "Canceled" message into an
                    // error entry.
                    if (_cancelable != null && _cancelable.Canceled())
                    {
                        throw new Exception("Canceled");
                    }
                    var toSymbol = new ExcelSymbol(_rtu, _isa, this, _logger);
                    // Stops once 51 errors have been collected, so a badly formed sheet does not
                    // produce an unbounded list.
                    while (reader.Read() && errors.Count <= 50)
                    {
                        var vals = new object[reader.FieldCount];
                        valStrs = new string[reader.FieldCount];
                        var getCount = reader.GetValues(vals);
                        for (var i = 0; i < getCount; i++)
                        {
                            // Real IO point initial values are reformatted with at least one
                            // decimal place and up to sixteen, so 5 becomes "5.0" and 0.125 stays
                            // "0.125".
                            if (i == InitialValueColumnIndex && vals[2].Equals("IOPOINT_R") && !(vals[i] is DBNull))
                            {
                                var realValue = Convert.ToDouble(vals[i]);
                                valStrs[i] = realValue.ToString("0.0###############");
                            }
                            else
                            {
                                valStrs[i] = vals[i].ToString();
                            }
                        }

                        // Rows with an empty first cell are skipped entirely and do not advance
                        // rowCount.
                        if (valStrs[0] != null && valStrs[0].Length > 0)
                        {
                            // Row numbers count the title row as row 1, so the first data row
                            // (rowCount 0) is row 2.
                            var err = CheckUniqueIoPoint(valStrs, rowCount + 2);

                            if (err == null)
                            {
                                err = toSymbol.ToSymbol(valStrs, mode);
                            }
                            if (_cancelable != null && _cancelable.Canceled())
                            {
                                throw new Exception("Canceled");
                            }
                            // With 200 counted rows, the 50th row (rowCount 49) shows 100 * 49 /
                            // 200 = 24 percent.
                            var percent = count > 0 ? 100 * rowCount / count : 100;
                            if (_displayer != null)
                            {
                                _displayer.ShowProgress("Reading " + GetStr(vals, ExcelCol.SymbolName), percent);
                            }
                            rowCount += 1;
                            if (err != null)
                            {
                                // After the increment, rowCount + 1 gives the same sheet row
                                // number that was passed to CheckUniqueIoPoint.
                                err.RowNumber = rowCount + 1;
                                errors.Add(err);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string message;
                // This OLE DB message comes back when the query names a column the sheet does not
                // have, so it is replaced with a hint about a changed header row.
                if (e.Message == "No value given for one or more required parameters.")
                {
                    message = "The structure of the spreadsheet is damaged.  \nHas a column been deleted, or the title row been changed?";
                }
                else
                {
                    message = e.Message;
                }
                var err = new ExcelSymbolError("", null, null, message);
                // Records how many rows had been processed when the failure occurred.
                err.RowNumber = rowCount;
                errors.Add(err);
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }

            // Only after a clean import are the physical channels refreshed and the device rows
            // reordered, for every nonzero module reference instance of the RTU's processor.
            if (errors.Count == 0)
            {
                var toolboxModules = Module.GetAllRefInstances(_rtu, _rtu.ProcessorId);
                foreach (var i in toolboxModules)
                {
                    if (i != 0)
                    {
                        var toolboxIoSymbols = new ToolboxIoSymbols(_isa, i, _logger);
                        toolboxIoSymbols.UpdatePhysicalChannels();
                        var devices = _isa.IsaDevices.GetAllDevices((int)_rtu.RtuType);
                        foreach (var isaGrafDevice in devices)
                        {
                            toolboxIoSymbols.ReorderDeviceRows(isaGrafDevice);
                        }
                    }
                }
            }
            return errors;
        }

        public void Write()
        {
            if (_rtu != null)
            {
                // Orders the current symbol rows by RefGroup so the sheet is written grouped.
                var rows = _symbols.Table.Select("", "RefGroup", DataViewRowState.CurrentRows);
                var rowCount = rows.Length;
                var i = 0;

                if (rows != null)
                {
                    if (_displayer != null)
                    {
                        _displayer.ShowProgress("Begin Writing ", 0);
                    }
                    var first = true;
                    foreach (var r in rows)
                    {
                        var sym = new ToolboxSymbol(_rtu, _isa, r, _logger);
                        var vals = ExcelSymbol.ToExcel(sym);
                        // The first symbol overwrites the sheet's row whose SymbolName is 'Dummy';
                        // every later symbol is inserted as a new row.
                        if (first)
                        {
                            _db.Update(_fields, vals, Tablename, "SymbolName='Dummy'");
                        }
                        else
                        {
                            _db.Insert(_fields, vals, Tablename);
                        }
                        first = false;
                        // Progress is taken before the increment, so with 4 rows it shows 0, 25,
                        // 50 and 75 percent.
                        var percent = (i * 100) / rowCount;
                        if (_displayer != null)
                        {
                            _displayer.ShowProgress("Writing " + sym.Name, percent);
                        }
                        i++;
                    }
                    if (_displayer != null)
                    {
                        _displayer.ShowFinished("Finished");
                    }
                }
            }
        }

        /// <summary>
        /// Validates the nine slot, card and channel numbers and returns the first range error
        /// found. Otherwise it rejects a second row with the same address and IO type, or returns
        /// null.
        /// </summary>
        private ExcelSymbolError CheckUniqueIoPoint(string[] values, int rowNum)
        {
            // A missing column falls back to -2 and so fails the range check, while a blank cell
            // parses as 0 and passes.
            var slot = GetInt(values, ExcelCol.Slot, -2);

            if (slot < -1)
            {
                return GetError(values, ExcelCol.Slot, "Slot must be -1 or a number greater than or equal to 1");
            }

            var card = GetInt(values, ExcelCol.Card, -2);

            if (card < -1)
            {
                return GetError(values, ExcelCol.Card, "Card must be -1 or a number greater than or equal to 1");
            }

            var channel = GetInt(values, ExcelCol.Channel, -2);

            if (channel < -1)
            {
                return GetError(values, ExcelCol.Channel, "Channel must be -1 or a number greater than or equal to 1");
            }

            var slotTrip = GetInt(values, ExcelCol.SlotTrip, -2);

            if (slotTrip < -1)
            {
                return GetError(values, ExcelCol.SlotTrip, "Slot (Trip) must be -1 or a number greater than or equal to 1");
            }

            var cardTrip = GetInt(values, ExcelCol.CardTrip, -2);

            if (cardTrip < -1)
            {
                return GetError(values, ExcelCol.CardTrip, "Card (Trip) must be -1 or a number greater than or equal to 1");
            }

            var channelTrip = GetInt(values, ExcelCol.ChannelTrip, -2);

            if (channelTrip < -1)
            {
                return GetError(values, ExcelCol.ChannelTrip, "Channel (Trip) must be -1 or a number greater than or equal to 1");
            }

            var slotClose = GetInt(values, ExcelCol.SlotClose, -2);

            if (slotClose < -1)
            {
                return GetError(values, ExcelCol.SlotClose, "Slot (Close) must be -1 or a number greater than or equal to 1");
            }

            var cardClose = GetInt(values, ExcelCol.CardClose, -2);

            if (cardClose < -1)
            {
                return GetError(values, ExcelCol.CardClose, "Card (Close) must be -1 or a number greater than or equal to 1");
            }

            var channelClose = GetInt(values, ExcelCol.ChannelClose, -2);

            if (channelClose < -1)
            {
                return GetError(values, ExcelCol.ChannelClose, "Channel (Close) must be -1 or a number greater than or equal to 1");
            }

            var dnpType = GetStr(values, ExcelCol.IOType);

            // Duplicates are checked only when the main, trip and close addresses each have a
            // positive channel and a positive slot or card; any partly addressed row returns null
            // here.
            if (!((slot > 0 || card > 0) && channel > 0))
            {
                return null;
            }
            if (!((slotTrip > 0 || cardTrip > 0) && channelTrip > 0))
            {
                return null;
            }
            if (!((slotClose > 0 || cardClose > 0) && channelClose > 0))
            {
                return null;
            }
            // check duplicates.
            var ioPoint = new IoStruct();
            ioPoint.Slot = slot;
            ioPoint.Card = card;
            ioPoint.Channel = channel;
            ioPoint.SlotTrip = slotTrip;
            ioPoint.CardTrip = cardTrip;
            ioPoint.ChannelTrip = channelTrip;
            ioPoint.SlotClose = slotClose;
            ioPoint.CardClose = cardClose;
            ioPoint.ChannelClose = channelClose;
            ioPoint.IoType = dnpType;
            // Reports the line of the first definition; the current row is not recorded, so a
            // third copy is also compared against the first.
            if (_ioPoints.ContainsKey(ioPoint))
            {
                var oldRow = _ioPoints[ioPoint];
                return GetError(values, ExcelCol.Slot, "An IO Point is already defined on line " + oldRow + " where Slot = " + slot + ", Card = " + card + ", Channel = " + channel + ", Slot (Trip) = " + slotTrip + ", Card (Trip) = " + cardTrip + ", Channel (Trip) = " + channelTrip + ", Slot (Close) = " + slotClose + ", Card (Close) = " + cardClose + ", Channel (Close) = " + channelClose + " and IO Type = " + dnpType);
            }
            _ioPoints.Add(ioPoint, rowNum);
            return null;
        }

        /// <summary>
        /// Walks the reader's schema table, where each row describes one result column, and matches
        /// the ColumnName entry against _fields without regard to case. Unknown headers are
        /// ignored, and fields with no header keep -1. It returns the number of result columns.
        /// </summary>
        private int GetColumns(DbDataReader reader)
        {
            var schTab = reader.GetSchemaTable();
            var count = schTab.Rows.Count;
            for (var i = 0; i < schTab.Rows.Count; i++)
            {
                var schRow = schTab.Rows[i];
                foreach (DataColumn c in schTab.Columns)
                {
                    if (c.ColumnName != "ColumnName")
                    {
                        continue;
                    }
                    var val = schRow[c].ToString();
                    var colNumber = -1;
                    for (var j = 0; j < _fields.Length; j++)
                    {
                        if (!val.Equals(_fields[j], StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        colNumber = j;
                        break;
                    }
                    if (colNumber >= 0)
                    {
                        _cols[colNumber] = i;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the sheet header name for a field index, throwing for an index outside the field
        /// list.
        /// </summary>
        public static string ColumnName(int i)
        {
            return _fields[i];
        }

        /// <summary>
        /// Sets the known field headers in ExcelCol order; GetColumns matches sheet headers against
        /// this list, and Write uses it as the column list.
        /// </summary>
        static ExcelDictionary()
        {
            _fields = new[]
                         {
                             "SymbolName", "Comment", "SymbolType", "Scope", "StringSize", "Attribute", "Direction", "Group",
                             "Retain", "InitialValue", "Array", "Alias", "Library", "IOType", "Controls", "Slot", "Card",
                             "Channel", "SlotTrip", "CardTrip", "ChannelTrip", "SlotClose", "CardClose", "ChannelClose",
                             "DnpClass", "DnpFrozenClass", "DnpStaticVariation", "DnpFrozenStaticVariation",
                             "DnpEventVariation", "DnpFrozenEventVariation", "DnpDeadband", "DnpHighLimit", "DnpLowLimit",
                             "DnpRawLimits", "DnpDefaultOnline", "IecGroup", "StartIndex", "EndIndex"
                         };
        }
    }
}
