/*
 * Translates between definition names and numeric refs stored in separate library databases, whose
 * locations come from the data set's Libraries table. GetValue opens a library's database and
 * reads one field from the first row matching a key. The name and ref lookups build on GetValue
 * for two kinds: the "Definition type" table (kind 1) and the "POUs" table (kind 2). The _previous
 * fields form a one-entry cache of the last library, ref, name and kind. Both lookup directions
 * share this cache, so a repeated lookup skips the database.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafLibraries
    {
        private readonly IsaGrafDataSet _isagraf;

        private string _previousRefDefName;

        private int _previousRefDefType = -1;

        /// <summary>
        /// A value of -1 marks the cache as empty. GetRefDefName sets it back to -1 to force a
        /// miss.
        /// </summary>
        private int _previousRefLibrary = -1;

        private int _previousRefVarInstance = 1;

        public IsaGrafLibraries(IsaGrafDataSet isagraf)
        {
            _isagraf = isagraf;
        }

        private System.Data.DataTable LibraryTable
        {
            get
            {
                return _isagraf.TblLibraries;
            }
        }

        private static string QuoteString(string value)
        {
            // Makes a string usable as a literal in GetValue's query text: a'b becomes 'a''b', and
            // null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        private string GetPath(int refLibrary)
        {
            string path = null;
            System.Data.DataRow[] rows = LibraryTable.Select("RefLibrary=" + refLibrary, "", System.Data.DataViewRowState.CurrentRows);
            if (rows != null && rows.Length > 0)
            {
                // The database path is the library row's FullPath and Name joined with a
                // backslash. The result is null when no current row has that RefLibrary.
                path = ((string)rows[0]["FullPath"]) + "\\" + ((string)rows[0]["Name"]);
            }

            return path;
        }

        public string GetRefDefName(int refDefType, int refVarInstance, int refLibrary)
        {
            // A change of kind sets the cached library to -1, so the lookup below misses the cache
            // unless refLibrary is itself -1.
            if (_previousRefVarInstance != refVarInstance)
            {
                _previousRefLibrary = -1;
            }

            _previousRefVarInstance = refVarInstance;
            if (refVarInstance == 1)
            {
                return GetRefDefNameFromDefType(refDefType, refLibrary);
            }
            else
            {
                return GetRefDefNameFromPous(refDefType, refLibrary);
            }
        }

        public int GetRefDefType(string refDefName, out int refVarInstance, int refLibrary)
        {
            // On a cache hit for the same library and name, the cached ref and kind are returned
            // without opening the database.
            if (_previousRefLibrary == refLibrary && _previousRefDefName == refDefName)
            {
                refVarInstance = _previousRefVarInstance;
                return _previousRefDefType;
            }
            else
            {
                int refDefType = 0;
                object obj = GetValue(refLibrary, "Definition type", "Name", QuoteString(refDefName), "RefDefType");
                if (obj == null)
                {
                    // Names missing from the definition types are looked up among the POUs. Kind 2
                    // is reported even when that search also fails; in that case 0 is returned and
                    // the cache stays unchanged.
                    obj = GetValue(refLibrary, "POUs", "Name", QuoteString(refDefName), "RefPOUs");
                    refVarInstance = 2;
                }
                else
                {
                    refVarInstance = 1;
                }

                if (obj != null)
                {
                    // The value is unboxed, so the field must hold an Int32 or an
                    // InvalidCastException follows.
                    refDefType = (int)obj;
                    _previousRefLibrary = refLibrary;
                    _previousRefDefType = refDefType;
                    _previousRefDefName = refDefName;
                    _previousRefVarInstance = refVarInstance;
                }

                return refDefType;
            }
        }

        public int[] GetRefLibraries()
        {
            System.Data.DataRow[] rows = LibraryTable.Select("", "", System.Data.DataViewRowState.CurrentRows);
            int[] refs = new int[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                refs[i] = (int)rows[i]["RefLibrary"];
            }

            return refs;
        }

        public object GetValue(int refLibrary, string tableName, string keyField, object key, string valueField)
        {
            object value = null;
            try
            {
                string dbPath = GetPath(refLibrary);
                using (IDatabaseSession sqlcon = DbUtil.GetConnection(dbPath))
                {
                    // The key is written into the SQL text as given, so string keys must arrive
                    // already quoted by QuoteString, while numeric refs appear as digits. Names
                    // are bracketed because some, such as Definition type, contain a space.
                    string sqlStr = "SELECT [" + valueField + "] FROM [" + tableName + "] WHERE [" + keyField + "] = " + key;
                    System.Data.DataRowCollection rows = sqlcon.GetRows(sqlStr);
                    if (rows != null && rows.Count > 0)
                    {
                        // Only the first matching row is used; no match leaves null.
                        value = rows[0][valueField];
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            return value;
        }

        private string GetRefDefNameFromDefType(int refDefType, int refLibrary)
        {
            // The cache key does not include the instance kind; GetRefDefName clears the entry when
            // the kind changes, so a definition type and a program unit do not share an entry.
            if (_previousRefLibrary == refLibrary && _previousRefDefType == refDefType)
            {
                return _previousRefDefName;
            }
            else
            {
                string defName = null;
                try
                {
                    object obj = GetValue(refLibrary, "Definition type", "RefDefType", refDefType, "Name");
                    // A ref with no row gives a null name, which is cached like any other, so
                    // repeating the call returns null without a new query.
                    defName = (string)obj;
                    _previousRefLibrary = refLibrary;
                    _previousRefDefType = refDefType;
                    _previousRefDefName = defName;
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }

                return defName;
            }
        }

        private string GetRefDefNameFromPous(int refDefType, int refLibrary)
        {
            if (_previousRefLibrary == refLibrary && _previousRefDefType == refDefType)
            {
                return _previousRefDefName;
            }
            else
            {
                string defName = null;
                try
                {
                    object obj = GetValue(refLibrary, "POUs", "RefPOUs", refDefType, "Name");
                    defName = (string)obj;
                    _previousRefLibrary = refLibrary;
                    _previousRefDefType = refDefType;
                    _previousRefDefName = defName;
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }

                return defName;
            }
        }
    }
}
