/*
 * Manages the data set's symbol table: it builds default rows, adds rows made by IsaGrafSymbol,
 * looks symbols up by name and scope or by key, checks proposed names, and deletes symbols one at
 * a time or in bulk. Bulk deletes go through IsaGrafSymbol.Delete, so I/O symbols follow their own
 * path, while Delete here also drops the parameters tied to the symbol's hook. Order numbers come
 * from a cached maximum that NewOrder advances and Delete clears.
 */
using System;
using System.Data;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    public class SymbolTable : DbTable
    {
        private readonly ILogger _logger;

        public SymbolTable(IsaGrafDataSet dataSet, ILogger logger)
            : base(dataSet, dataSet.TblSymbols, logger)
        {
            _logger = logger;
        }

        protected SymbolTable(DataTable table, ILogger logger)
            : base(null, table, logger)
        {
            _logger = logger;
        }

        public void Add(IsaGrafSymbol sym)
        {
            // A row built by IsaGrafSymbol.Init enters the table through this call.
            Add(sym.Row);
        }

        /// <summary>
        /// -1 means the maximum is unknown and must be rescanned from the table with MaxOrder.
        /// </summary>
        private int _maxOrder = -1;
        public int NewOrder
        {
            get
            {
                // E.g. with a table maximum of 7 the first call returns 8 and the next returns 9;
                // each call uses up a number whether or not a row keeps it.
                if (_maxOrder < 0) _maxOrder = this.MaxOrder();
                _maxOrder += 1;
                return _maxOrder;
            }
        }

        public void Delete(IsaGrafSymbol sym)
        {
            if (sym == null)
                return;

            if (sym.Row == null)
                return;

            // Read before deleting, because a deleted row's current values can no longer be read.
            int Hook = sym.Hook;
            sym.Row.Delete();
            // Forces the next NewOrder call to rescan the table's maximum.
            _maxOrder = -1;

            if (IsaDataSet != null)
            {
                if (IsaDataSet.IsaParams != null)
                {
                    // Removes the parameter entries keyed by the deleted symbol's hook.
                    IsaDataSet.IsaParams.Delete(Hook);
                }
            }
        }

        public void DeleteAll()
        {
            // Works backwards over a snapshot of the current rows; a row already deleted by the
            // time the loop reaches it is skipped.
            DataRow[] selRows = Table.Select("", "", DataViewRowState.CurrentRows);
            if (selRows.Length > 0)
            {
                for (int i = selRows.Length - 1; i >= 0; i--)
                {
                    DataRow dr = selRows[i];

                    if (dr.RowState != DataRowState.Deleted)
                    {
                        var sym = new IsaGrafSymbol(IsaDataSet, dr, _logger);
                        sym.Delete();
                    }
                }
            }
        }

        public IsaGrafSymbol Get(string name, int refScope, int refResourcePou)
        {
            DataRow[] nameRows = FindAll("Name", name);
            if (nameRows != null)
            {
                foreach (DataRow nameRow in nameRows)
                {
                    var sym = new IsaGrafSymbol(IsaDataSet, nameRow, _logger);
                    // Matches when the caller asks for global scope, the row is global, or the row
                    // belongs to the same POU; e.g. from POU 5 a global x or a local x of 5 is
                    // found, but a local x of POU 7 is not. The first match in FindAll's order
                    // wins.
                    if (refScope == IsaGrafSymbol.GLOBALSCOPE || sym.RefScope == IsaGrafSymbol.GLOBALSCOPE || sym.RefResourcePOU == refResourcePou)
                        return sym;
                }
            }
            return null;
        }

        public IsaGrafSymbol Get(int refSymbols)
        {
            IsaGrafSymbol ret = null;
            DataRow symbolRow = Find("RefSymbols", refSymbols);
            if (symbolRow != null)
            {
                ret = new IsaGrafSymbol(IsaDataSet, symbolRow, _logger);
            }
            return ret;
        }

        private string GetUniqueName(int refResource)
        {
            String prefix = "var";
            int i = 1;
            while (true)
            {
                // Tries var1, var2 and so on and returns the first name not used in this resource,
                // so a freed var2 is handed out again before var4; rows with another
                // RefResourcePOU are not checked.
                string candidate = prefix + i.ToString();
                var existingRow = Find("Name", candidate, "RefResourcePOU", refResource);
                if (existingRow == null)
                {
                    return candidate;
                }
                i += 1;
            }
        }

        /// <summary>
        /// Returns null when the name is acceptable, otherwise the message of the first check that
        /// fails, in the order below.
        /// </summary>
        public string IsValidName(string name, string oldName, int refScope, int refResourcePous)
        {
            // name
            if (name == null || name.Length == 0)
                return "Missing Name";
            if (name.Length > 128)
                return "Maximum length is 128 characters";
            char[] ch = name.ToCharArray();
            foreach (char c in ch)
            {
                // Char.IsLetterOrDigit also accepts letters and digits outside ASCII.
                if (!Char.IsLetterOrDigit(c) && (c != '_'))
                    return "Only alphanumeric characters and '_' allowed";
            }
            if (name.StartsWith("__"))
                return "Cannot start with a double underbar '__'";
            // Char.IsNumber covers digits of any script; a single leading '_' is allowed.
            if (Char.IsNumber(ch[0]))
                return "Cannot start with a number";
            // Uniqueness is checked before reserved words, so a reserved name already used by a
            // symbol reports "Name already in use".
            if (!NameIsUnique(name, oldName, refScope, refResourcePous))
                return "Name already in use";
            if (NameIsReserved(name))
                return "Name is a Reserved Word";
            return null;
        }

        public void MoveRowsInGroup(int oldRefGroup, int newRefGroup)
        {
            if (oldRefGroup == newRefGroup)
                return;

            DataRow[] foundRows = _table.Select("RefGroup = " + oldRefGroup);
            foreach (DataRow dr in foundRows)
            {
                // Each live row is moved to the new group through the RefGroup setter.
                if (dr.RowState != DataRowState.Deleted)
                {
                    var sym = new IsaGrafSymbol(IsaDataSet, dr, _logger);
                    sym.RefGroup = newRefGroup;
                }
            }
        }

        private bool NameIsReserved(string name)
        {
            // IsValidName calls this only after rejecting every character other than letters,
            // digits and '_', so the name holds no quote that could break the filter.
            DataRow[] drs = IsaDataSet.TblReservedWords.Select("Name='" + name + "'");
            return (drs != null && drs.Length > 0);
        }

        private bool NameIsUnique(string newName, string oldName, int refScope, int refResourcePous)
        {
            // Keeping the old name, even with different letter case, counts as unique, so a symbol
            // can be renamed to itself.
            if (newName.Equals(oldName, StringComparison.CurrentCultureIgnoreCase))
                return true;

            var existingSym = Get(newName, refScope, refResourcePous);
            return existingSym == null;
        }

        public virtual DataRow NewRow(int refResource)
        {
            // Builds a detached default row, a global, free, internal symbol of type 3 with
            // initial value "0", a fresh order and a fixed type CRC; the caller adds it to the
            // table.
            DataRow newRow = _table.NewRow();
            newRow["RefResourcePOU"] = refResource;
            newRow["Name"] = GetUniqueName(refResource);
            newRow["RefVarInstance"] = 1;
            newRow["RefScope"] = IsaGrafSymbol.GLOBALSCOPE;
            newRow["SingleTextLine"] = "";
            newRow["Alias"] = "";
            newRow["RefDefType"] = 3;
            newRow["StringSize"] = 0;
            newRow["RefAttribute"] = IsaGrafSymbol.FREEATTRIBUTE;
            newRow["RefDirection"] = (int)DataDirection.INTERNALDIRECTION;
            newRow["RefGroup"] = 0;
            newRow["UserAddress"] = "";
            newRow["Wiring"] = "";
            newRow["IsRetain"] = false;
            newRow["Order"] = NewOrder;
            newRow["HasDimension"] = false;
            newRow["CRCInitValueDim"] = 1;
            newRow["CRCInitValueType"] = 502389506;
            newRow["Hook"] = 0;
            newRow["RefLibrary"] = 0;
            newRow["InitialValue"] = "0";
            return newRow;
        }

        /// <summary>
        /// Create new row with minimal information.
        /// </summary>
        public DataRow NewUninitialisedRow(int refResource)
        {
            // All other columns keep the table's defaults.
            DataRow newRow = _table.NewRow();
            newRow["RefResourcePOU"] = refResource;
            return newRow;
        }

        public void RemoveRowsInGroup(int refGroup)
        {
            // Deletes through IsaGrafSymbol.Delete, so I/O symbols and hook parameters are handled
            // for each symbol.
            DataRow[] foundRows = _table.Select("RefGroup = " + refGroup);
            foreach (DataRow dr in foundRows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    var sym = new IsaGrafSymbol(IsaDataSet, dr, _logger);
                    sym.Delete();
                }
            }
        }

        private void RemoveRowsInRefVarInstance(int refVarInstance)
        {
            DataRow[] foundRows = _table.Select("RefVarInstance = " + refVarInstance);
            foreach (DataRow dr in foundRows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    var sym = new IsaGrafSymbol(IsaDataSet, dr, _logger);
                    sym.Delete();
                }
            }
        }

        public virtual void Setup()
        {
            // Removes every symbol with var instance 4; rows made by Init or NewRow use 1 and are
            // kept.
            int refVarInstance = 4;
            RemoveRowsInRefVarInstance(refVarInstance);
        }
    }
}
