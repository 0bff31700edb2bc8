/*
 * Wraps one row of the data set's symbol table as a symbol with typed properties over its columns.
 * Some constructors wrap an existing row or look one up by RefSymbols. The creating constructors
 * call Init, which builds a new row from defaults, an order number from SymbolTable.NewOrder and a
 * type CRC from the data set. SymbolTable.Add then puts that row into the table. Initial values
 * are kept as text: string-typed values are quoted and can widen StringSize, and arrays are comma
 * lists that may use an n(v) repeat form.
 */
using System;
using System.Collections;
using System.Data;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// Keeps no column values of its own; every property reads or writes the wrapped DataRow
    /// directly, so two wrappers of the same row see each other's changes.
    /// </summary>
    public class IsaGrafSymbol : DbRow, IIsaGrafSymbolRow
    {
        /// <summary>
        /// Owning data set; it gives the properties below their symbol, I/O symbol, group, POU and
        /// dimension tables.
        /// </summary>
        protected readonly IIsaGrafDataSet _isaDataSet;
        private readonly ILogger _logger;

        /// <summary>
        /// Scope codes stored in RefScope; ScopeName shows GLOBALSCOPE as "Global" and LOCALSCOPE
        /// as the owning POU's name.
        /// </summary>
        public const int GLOBALSCOPE = 1;
        
        public const int LOCALSCOPE = 2;

        /// <summary>
        /// Attribute codes stored in RefAttribute; each is one more than its index in _attributes,
        /// so 1 reads as Read and 3 as Free.
        /// </summary>
        public const int READATTRIBUTE = 1;
        
        public const int WRITEATTRIBUTE = 2;
        
        public const int FREEATTRIBUTE = 3;

        /// <summary>
        /// Creates a global, free, internal, non-retained symbol with an empty initial value; for a
        /// string type the empty value stays unquoted and StringSize stays 0.
        /// </summary>
        protected IsaGrafSymbol(string name, int refResourcePOU, int refDefType, int group, IIsaGrafDataSet isaGrafDataSet, ILogger logger)
            : base(isaGrafDataSet.TblSymbols)
        {
            _isaDataSet = isaGrafDataSet;
            _logger = logger;
            Init(name, refResourcePOU, GLOBALSCOPE, refDefType, FREEATTRIBUTE, DataDirection.INTERNALDIRECTION, group, false, "");
        }

        /// <summary>
        /// Creates a new row from the caller's fields plus Init's defaults; the row is not in the
        /// table until SymbolTable.Add receives it.
        /// </summary>
        public IsaGrafSymbol(string name, int newRefResourcePOU, int newRefDefType, int group, IIsaGrafDataSet isaGrafDataSet, int newRefScope, int newRefAttribute, DataDirection newRefDirection, bool newIsRetain, string newInitialValue, ILogger logger)
            : base(isaGrafDataSet.TblSymbols)
        {
            _isaDataSet = isaGrafDataSet;
            _logger = logger;
            Init(name, newRefResourcePOU, newRefScope, newRefDefType, newRefAttribute, newRefDirection, group, newIsRetain, newInitialValue);
        }

        /// <summary>
        /// Wraps the given row as it is, with no check that it belongs to the symbol table or is
        /// still live.
        /// </summary>
        public IsaGrafSymbol(IIsaGrafDataSet isaDataSet, DataRow row, ILogger logger)
            : base(isaDataSet.TblSymbols, row)
        {
            _isaDataSet = isaDataSet;
            _logger = logger;
        }

        public IsaGrafSymbol(IIsaGrafDataSet isaDataSet, int refSymbols, ILogger logger)
            : base(isaDataSet.TblSymbols)
        {
            _isaDataSet = isaDataSet;
            _logger = logger;
            // Takes the first current row with that key; when none matches, Row keeps whatever the
            // base constructor gave it.
            String sel = "RefSymbols = " + refSymbols;
            DataRow[] drs = Table.Select(sel, "", DataViewRowState.CurrentRows);
            if (drs.Length > 0)
                Row = drs[0];
        }

        public string Alias
        {
            get { return ReadStringRows("Alias"); }

            set
            {
                // Writes without the unchanged-value check that most other setters here use.
                Row["Alias"] = value;
            }
        }

        public string AttributeName
        {
            get
            {
                // Unknown codes read as "", and unknown names set code 0; name matching ignores
                // letter case.
                return GetAttributeName(RefAttribute);
            }

            set
            {
                RefAttribute = GetRefAttribute(value);
            }
        }

        public bool[] BoolArrayValue
        {
            get
            {
                // An empty Value still yields one false element, because "" splits into one part,
                // which StrToInt turns into 0.
                return StringToBoolArray(Value);
            }

            set
            {
                // Builds upper-case text, e.g. {true,false} gives "TRUE,FALSE", which StrToInt
                // reads back as 1 and 0; an empty array stores "".
                string s = "";
                for (int i = 0; i < value.Length; i++)
                {
                    if (i == value.Length - 1)
                        s += value[i].ToString().ToUpper(); // do not add delimiter
                    else
                        s += value[i].ToString().ToUpper() + ",";
                }
                Value = s;
            }
        }

        public bool BoolValue
        {
            get
            {
                bool bret = false;
                // Any text bool.Parse rejects, such as "1" or "", reads as false; it accepts True
                // and False in any letter case, so the array form "TRUE" also parses.
                try
                {
                    bret = bool.Parse(Value);
                }
                catch (Exception ex)
                {
                    String message = ex.Message;
                }
                return bret;
            }

            set
            {
                Value = value.ToString();
            }
        }

        public int CRCInitValueDim
        {
            get
            {
                return (int)Row["CRCInitValueDim"];
            }

            set
            {
                if (value == CRCInitValueDim) return;

                Row["CRCInitValueDim"] = value;
            }
        }

        public string DirectionName
        {
            get
            {
                return GetDirectionName(RefDirection);
            }

            set
            {
                RefDirection = GetRefDirection(value);
            }
        }

        public string Group
        {
            get
            {
                // Reads "???" without a data set; otherwise it prefers the group's single text
                // line and falls back to the group's name when that line is empty.
                string ret = "???";
                if (_isaDataSet != null)
                {
                    ret = _isaDataSet.Groups.GetSingleTextLine(RefGroup);
                    if (string.IsNullOrEmpty(ret))
                    {
                        ret = _isaDataSet.Groups.GetName(RefGroup);
                    }
                }
                return ret;
            }

            set
            {
                // Looks the group up by single text line only, so the fallback name the getter may
                // show is not matched here.
                RefGroup = _isaDataSet.Groups.GetRefGroupFromSingleTextLine(value);
            }
        }

        public bool HasDimension
        {
            get
            {
                return (bool)Row["HasDimension"];
            }

            set
            {
                if (HasDimension == value) return;

                Row["HasDimension"] = value;
            }
        }

        public int Hook
        {
            get
            {
                int ret = 0;
                object val = Row["Hook"];
                // A DBNull or non-int column reads as 0; setting 0 on such a row then writes
                // nothing, because the setter compares against this getter.
                if (val.GetType() == typeof(int))
                    ret = (int)val;
                return ret;
            }

            set
            {
                if (value == Hook) return;
                Row["Hook"] = value;
            }
        }

        public int IntValue
        {
            get
            {
                int ret = 0;
                try
                {
                    // Parse failures, including empty text and array text like "1,2", read as 0.
                    ret = Int32.Parse(Value);
                }
                catch (Exception ex)
                {
                    String message = ex.Message;
                }
                return ret;
            }

            set
            {
                Value = value.ToString();
            }
        }

        public int[] IntArrayValue
        {
            get
            {
                return StringToIntArray(Value);
            }

            set
            {
                // Joins the numbers with commas, e.g. {4,5} becomes "4,5"; an empty array stores
                // "".
                string s = "";
                for (int i = 0; i < value.Length; i++)
                {
                    if (i == value.Length - 1)
                        s += value[i].ToString(); // do not add delimiter
                    else
                        s += value[i].ToString() + ",";
                }
                Value = s;
            }
        }

        public IsaGrafIoSymbol IoSymbol
        {
            get
            {
                // Returns a new wrapper on each call, or null when the symbol has no I/O row.
                IsaGrafIoSymbol ret = null;
                DataRow tmpRow = IoSymbolRow;
                if (tmpRow != null)
                {
                    ret = new IsaGrafIoSymbol(_isaDataSet, tmpRow, _logger);
                }
                return ret;
            }
        }

        protected DataRow IoSymbolRow
        {
            // Looks TblIOSymbols up by primary key using this symbol's RefSymbols, so that table
            // needs a primary key for Rows.Find to work.
            get { return _isaDataSet.TblIOSymbols.Rows.Find(RefSymbols); }
        }

        public bool IsIoSymbol
        {
            get
            {
                // A symbol counts as I/O exactly when its RefSymbols has a row in the I/O table;
                // Delete branches on this.
                DataRow ioRow = IoSymbolRow;
                return (ioRow != null);
            }
        }

        public bool IsRetain
        {
            get
            {
                return (bool)Row["IsRetain"];
            }

            set
            {
                if (value == IsRetain) return;

                Row["IsRetain"] = value;
            }
        }

        public IIsaGrafDataSet IsaDataSet
        {
            get { return _isaDataSet; }
        }

        public string Name
        {
            get
            {
                return ReadStringRows("Name"); 
            }

            set
            {
                if (value == Name) return;

                Row["Name"] = value;
            }
        }

        public int RefAttribute
        {
            get
            {
                return (int)Row["RefAttribute"];
            }

            set
            {
                if (value == RefAttribute) return;

                Row["RefAttribute"] = value;
            }
        }

        public string RefDefName
        {
            get
            {
                // Reads "???" without a data set; otherwise the data set resolves the name from
                // type, var instance and library together.
                string ret = "???";
                if (_isaDataSet != null)
                {
                    ret = _isaDataSet.GetRefDefName(RefDefType, RefVarInstance, RefLibrary);
                }
                return ret;
            }
        }

        public int RefDefType
        {
            get
            {
                return (int)Row["RefDefType"];
            }

            set
            {
                if (value == RefDefType) return;

                Row["RefDefType"] = value;
            }
        }

        public DataDirection RefDirection
        {
            get
            {
                // Unboxes the stored int straight into the enum, so codes outside 0 to 3 come back
                // as unnamed DataDirection values.
                return (DataDirection)Row["RefDirection"];
            }

            set
            {
                if (value == RefDirection) return;

                Row["RefDirection"] = (int)value;
            }
        }

        public int RefGroup
        {
            get
            {
                return (int)Row["RefGroup"];
            }

            set
            {
                if (value == RefGroup) return;

                Row["RefGroup"] = value;
            }
        }

        public int RefLibrary
        {
            get
            {
                // A DBNull or non-int column reads as 0, which is also the value Init and
                // SymbolTable.NewRow store.
                object val = Row["RefLibrary"];
                if (val.GetType() == typeof(int))
                    return (int)val;
                return 0;
            }

            set
            {
                if (value == RefLibrary) return;

                Row["RefLibrary"] = value;
            }
        }

        public int RefResourcePOU
        {
            get
            {
                return (int)Row["RefResourcePOU"];
            }

            set
            {
                if (value == RefResourcePOU) return;

                Row["RefResourcePOU"] = value;
            }
        }

        public int RefScope
        {
            get
            {
                return (int)Row["RefScope"];
            }

            set
            {
                if (value == RefScope) return;

                Row["RefScope"] = value;
            }
        }

        public int RefSymbols
        {
            get
            {
                return (int)Row["RefSymbols"];
            }

            set
            {
                if (value == RefSymbols) return;

                Row["RefSymbols"] = value;
            }
        }

        public int RefVarInstance
        {
            get
            {
                return (int)Row["RefVarInstance"];
            }

            set
            {
                if (value == RefVarInstance) return;

                Row["RefVarInstance"] = value;
            }
        }

        public string ScopeName
        {
            get
            {
                string ret;
                // Global symbols show "Global"; local ones show their POU's name, or "" when no
                // POU matches RefResourcePOU.
                if (RefScope == GLOBALSCOPE)
                {
                    ret = "Global";
                }
                else
                {
                    IsaGrafPouBase p = _isaDataSet.Pous.Find(RefResourcePOU);
                    if (p == null)
                        ret = "";
                    else
                        ret = p.Name;
                }
                return ret;
            }
            
            set
            {
                // Text that Pous.Find cannot resolve makes the symbol global on the data set's
                // resource; otherwise the symbol becomes local to the POU found and stores that
                // POU's key.
                IsaGrafPouBase p = _isaDataSet.Pous.Find(value);
                if (p == null)
                {
                    RefScope = GLOBALSCOPE;
                    RefResourcePOU = _isaDataSet.RefResource;
                }
                else
                {
                    RefScope = LOCALSCOPE;
                    RefResourcePOU = p.RefPOUs;
                }
            }
        }

        public string SingleTextLine
        {
            get 
            {
                // A DBNull or non-string column reads as "", and the setter turns null into "", so
                // clearing a column that was never set writes nothing.
                object val = Row["SingleTextLine"];
                if (val.GetType() == typeof(string))
                    return (string)val;
                return "";
            }

            set
            {
                if (value == null) value = "";
                if (value == SingleTextLine) return;

                Row["SingleTextLine"] = value;
            }
        }

        public int StringSize
        {
            get
            {
                return (int)Row["StringSize"];
            }

            set
            {
                if (value == StringSize) return;

                Row["StringSize"] = value;
            }
        }

        public string UserAddress
        {
            get { return ReadStringRows("UserAddress"); }
        }

        public string Value
        {
            get { return ReadStringRows("InitialValue"); }
            set
            {
                // For string type 6 the text is normalized before the unchanged check, so setting
                // "abc" over a stored "'abc'" writes nothing; the normalization may still widen
                // StringSize. HasDimension decides whether the text is treated as an array or as a
                // single string.
                if (RefDefType == 6) // string
                {
                    if (HasDimension)
                        value = FixStringArrayInitialValue(value);
                    else
                        value = FixStringInitialValue(value);
                }
                if (value == Value) return;

                Row["InitialValue"] = value;
            }
        }

        public string Wiring
        {
            get
            {
                return ReadStringRows("Wiring"); 
            }

            set
            {
                Row["Wiring"] = value;
            }
        }

        public string GetDimensions()
        {
            return _isaDataSet.Dimensions.GetArrayString(RefSymbols);
        }

        public bool SetDimensions(string str)
        {
            // HasDimension is set before the dimension table is updated, so it changes even if
            // SetArrayString returns false; only text that starts with "[" and ends with "]"
            // counts.
            HasDimension = (str != null && str.StartsWith("[") && str.EndsWith("]"));
            return _isaDataSet.Dimensions.SetArrayString(RefSymbols, str);
        }

        /// <summary>
        /// Gives defaultVal for DBNull, for any non-bool object (the failed cast is caught) and for
        /// null, whose GetType call throws inside the try.
        /// </summary>
        public static bool BoolParse(object obj, bool defaultVal)
        {
            try
            {
                if (obj.GetType() == typeof(DBNull))
                    return defaultVal;
                return (bool)obj;
            }
            catch (Exception)
            {
                return defaultVal;
            }
        }

        /// <summary>
        /// The copy is attached to this symbol's RefResourcePOU and gets a fresh row. Hook is
        /// copied, but alias, wiring, dimensions and group text are not.
        /// </summary>
        public IsaGrafSymbol Clone()
        {
            // Going through the creating constructor runs Init, so the copy gets a new Order and
            // type CRC, RefVarInstance and RefLibrary reset to 1 and 0, and StringSize comes from
            // the quoted text's length, e.g. "'abc'" gives 5.
            return new IsaGrafSymbol(Name, RefResourcePOU, RefDefType, RefGroup, _isaDataSet, RefScope, RefAttribute, RefDirection, IsRetain, Value, _logger)
            {
                Hook = Hook,
            };
        }

        public void Delete()
        {
            // For I/O symbols only IoSymbol.Delete runs; SymbolTable.Delete, which also removes
            // the hook's parameters, runs for all other symbols.
            if (IsIoSymbol)
            {
                IoSymbol.Delete();
                return;
            }

            _isaDataSet.Symbols.Delete(this);
        }

        public static string GetAttributeName(int refAttribute)
        {
            string ret;

            // Codes 1 to 3 map to _attributes[code-1], e.g. 2 gives "Write"; any other code gives
            // "".
            if (refAttribute > 0 && refAttribute < 4)
                ret = _attributes[refAttribute - 1];
            else
                ret = "";
            return ret;
        }

        public static string GetDirectionName(DataDirection refDirection)
        {
            string ret;

            // Codes 1 to 3 map to _directions[code-1], so both INTERNALDIRECTION and its alias
            // Both display as "Internal"; Unspecified gives "".
            if ((int)refDirection > 0 && (int)refDirection < 4)
                ret = _directions[(int)refDirection - 1];
            else
                ret = "";
            return ret;
        }

        public static int GetRefAttribute(string name)
        {
            // Matching ignores letter case under the current culture; unmatched names, including
            // null, give 0.
            for (int i = 0; i < 3; i++)
            {
                if (_attributes[i].Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    return i + 1;
            }
            return 0;
        }

        public static DataDirection GetRefDirection(string name)
        {
            // Unmatched names give DataDirection.Unspecified; "Internal" maps to 3, the same value
            // as Both.
            for (int i = 0; i < 3; i++)
            {
                if (_directions[i].Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    return (DataDirection)(i + 1);
            }
            return (DataDirection)(0);
        }

        /// <summary>
        /// Every column not passed in gets a fixed default: var instance 1, hook 0, library 0, no
        /// dimension, CRC dimension 1 and empty texts.
        /// </summary>
        public void Init(string newName, int newRefResourcePOU, int newRefScope, int newRefDefType, int newRefAttribute, DataDirection newRefDirection, int group, bool newIsRetain, string newInitialValue)
        {
            int newRefVarInstance = 1;
            int newHook = 0;
            int newRefLibrary = 0;
            bool newHasDimension = false;
            int newCRCInitValueDim = 1;
            string newSingleTextLine = "";
            string newAlias = "";
            string newUserAddress = "";
            string newWiring = "";
            int newStringSize = 0;
            int newStartDimension = 0;
            int newStopDimension = 0;
            int newDimensionOrder = 0;
            // For string type 6, StringSize starts as the raw value's length, quotes included, and
            // the Value setter only widens it; e.g. "'ab'" keeps 4 although only two characters
            // are stored.
            if (newRefDefType == 6)
            {
                newStringSize = newInitialValue.Length;
            }

            Init(newName, newRefVarInstance, newRefResourcePOU, newRefScope, newSingleTextLine,
                newAlias, newRefDefType, newStringSize, newRefAttribute, newRefDirection, group,
                newUserAddress, newWiring, newIsRetain, newHasDimension, newCRCInitValueDim,
                newHook, newRefLibrary, newInitialValue, newStartDimension, newStopDimension, newDimensionOrder);
        }

        /// <summary>
        /// Separators between quoted array elements, with or without a space after the comma; a
        /// bare comma inside an element does not split it.
        /// </summary>
        private static readonly string[] _arraySplitter = new[] { "','", "', '" };

        public void Init(string newName,
                        int newRefVarInstance,
                        int newRefResourcePOU,
                        int newRefScope,
                        string newSingleTextLine,
                        string newAlias,
                        int newRefDefType,
                        int newStringSize,
                        int newRefAttribute,
                        DataDirection newRefDirection,
                        int newRefGroup,
                        string newUserAddress,
                        string newWiring,
                        bool newIsRetain,
                        bool newHasDimension,
                        int newCRCInitValueDim,
                        int newHook,
                        int newRefLibrary,
                        string newInitialValue,
                        int newStartDimension,
                        int newStopDimension,
                        int newDimensionOrder)
        {
            try
            {
                // A zero type makes the throw below fire; the catch passes it on to the caller,
                // so no half-built symbol is returned.
                if (newRefDefType == 0)
                {
                    throw new InvalidOperationException("0 symbold data type");
                }

                // NewRow makes a detached row with the table's schema; it is not added to the
                // table here.
                _row = _table.NewRow();
                _row["Name"] = newName;
                _row["RefVarInstance"] = newRefVarInstance;
                _row["RefResourcePOU"] = newRefResourcePOU;
                _row["RefScope"] = newRefScope;
                _row["SingleTextLine"] = newSingleTextLine;
                _row["Alias"] = newAlias;
                _row["RefDefType"] = newRefDefType;
                _row["StringSize"] = newStringSize;
                _row["RefAttribute"] = newRefAttribute;
                _row["RefDirection"] = (int)newRefDirection;
                _row["RefGroup"] = newRefGroup;
                _row["UserAddress"] = newUserAddress;
                _row["Wiring"] = newWiring;
                _row["IsRetain"] = newIsRetain;
                // Each call takes a number from SymbolTable's cached maximum, so successive
                // symbols get increasing orders even before their rows are added.
                int k = _isaDataSet.Symbols.NewOrder;
                _row["Order"] = k;
                _row["HasDimension"] = newHasDimension;
                _row["CRCInitValueDim"] = newCRCInitValueDim;
                int crc = _isaDataSet.GetCrc(newRefDefType);
                _row["CRCInitValueType"] = crc;
                _row["Hook"] = newHook;
                _row["RefLibrary"] = newRefLibrary;

                // Set last through the Value setter, because string normalization reads
                // RefDefType, HasDimension and StringSize, which must already be in the row; an
                // empty value is not written when the column already reads as "".
                Value = newInitialValue;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                string trace = ex.StackTrace;
                throw;
            }
        }

        /// <summary>
        /// Same fallbacks as BoolParse: DBNull, non-int objects and null all give defaultVal.
        /// </summary>
        public static int IntParse(object obj, int defaultVal)
        {
            try
            {
                if(obj.GetType() == typeof(DBNull))
                    return defaultVal;
                return (int)obj;
            }
            catch(Exception)
            {
                return defaultVal;
            }
        }

        public string ReadStringRows(string field)
        {
            // DBNull reads as ""; any other value is returned as its ToString text.
            if (Row[field].GetType().Equals(typeof(DBNull))) return ""; // db null

            return Row[field].ToString();
        }

        public static int StrToInt(String val)
        {
            // Upper-cases first, so any text starting with F or T gives 0 or 1; other text is
            // parsed as an int and failures give 0, e.g. "7" gives 7 and "x" gives 0.
            string str = val.ToUpper();
            try
            {
                if (str.StartsWith("F")) return 0;
                if (str.StartsWith("T")) return 1;
                return Int32.Parse(str);
            }
            catch(Exception)
            {
                return 0;
            }
        }

        public static bool[] StringToBoolArray(string initialStr)
        {
            int[] initVals = StringToIntArray(initialStr);
            bool[] bres = new bool[initVals.Length];
            for (int i = 0; i < initVals.Length; i++)
            {
                // Any nonzero number counts as true, e.g. "TRUE,0,5" gives {true,false,true}.
                bres[i] = (initVals[i] == 0) ? false : true;
            }
            return bres;
        }

        public static int[] StringToIntArray(string initialStr)
        {
            // Splits on commas and expands "n(v)" into n copies of v, e.g. "2(TRUE),0" gives
            // {1,1,0}; parts without a repeat go through StrToInt.
            String[] vals = initialStr.Split(",".ToCharArray());
            ArrayList al = new ArrayList();
            int value = -1;
            for (int i = 0; i < vals.Length; i++)
            {
                try
                {
                    int st = vals[i].IndexOf('(');
                    // st > 0 requires a repeat count before the parenthesis; "(5)" has none, so it
                    // goes to StrToInt and gives 0.
                    if (st > 0)
                    {
                        String repeatStr = vals[i].Substring(0, st);
                        // Takes everything between "(" and the part's last character, assuming
                        // that character is ")".
                        String countStr = vals[i].Substring(st + 1, vals[i].Length - st - 2);
                        int repeat = Int32.Parse(repeatStr);
                        value = IsaGrafSymbol.StrToInt(countStr);
                        for (int k = 0; k < repeat; k++)
                        {
                            al.Add(value);
                        }
                    }
                    else
                    {
                        value = StrToInt(vals[i]);
                        al.Add(value);
                    }
                }
                catch (Exception e1)
                {
                    // A repeat count that Int32.Parse rejects, e.g. "x(1)", or a part too short
                    // for the substring, abandons the whole array and returns null.
                    string message = e1.Message;
                    return null;
                }
            }
            int[] res = new int[al.Count];
            for (int j = 0; j < al.Count; j++)
            {
                res[j] = (int)al[j];
            }
            return res;
        }

        private string FixStringArrayInitialValue(string value)
        {
            string res = null;
            if (value != null)
            {
                // Removes every quote inside each element, re-quotes it and joins with "," without
                // spaces, e.g. "'ab', 'cde'" becomes "'ab','cde'"; StringSize grows to the longest
                // element, here 3, and never shrinks.
                string[] str2s = value.Split(_arraySplitter, StringSplitOptions.None);
                res = "";
                int maxLen = 0;
                for (int i = 0; i < str2s.Length; i++)
                {
                    string str2 = str2s[i].Replace("'", "");
                    if (str2.Length > maxLen) maxLen = str2.Length;
                    str2 = "'" + str2 + "'";
                    if (i < (str2s.Length - 1))
                    {
                        str2 += ",";
                    }
                    res += str2;
                }
                if (StringSize < maxLen)
                    StringSize = maxLen;
            }
            else
            {
                // null yields this fixed text rather than an empty string.
                res = "''''";
            }
            return res;
        }

        private string FixStringInitialValue(string value)
        {
            if (value == null)
            {
                value = "";
            }
            else
            {
                // Removes every quote, not only the outer ones, so "it's" becomes "'its'";
                // StringSize grows to the stripped length but never shrinks.
                value = value.Replace("'", "");
                int ilen = value.Length;
                if (StringSize < ilen)
                    StringSize = ilen;

                // Empty text stays "" with no quotes, and null becomes "" without touching
                // StringSize.
                if (value.Length > 0)
                {
                    value = "'" + value + "'";
                }
            }
            return value;
        }

        /// <summary>
        /// Display names indexed by code minus one; the lookups above rely on each array having
        /// exactly three entries.
        /// </summary>
        private static readonly String[] _attributes = new string[] { "Read", "Write", "Free" };
        private static readonly String[] _directions = new string[] { "Input", "Output", "Internal" };
    }
}
