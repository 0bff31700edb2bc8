/*
 * Creates, finds, counts and re-addresses ISaGRAF symbol rows for one RTU, working on the symbol
 * table of the data set that the RTU holds for a given processor id. Names are built from a
 * prefix, an RTU address and a variable type. Lookups select rows with a DataTable LIKE filter on
 * the Name column after escaping the prefix. Every public method takes the processor id and
 * resolves the data set again through GetIsaDataSet, so no table is kept between calls. Both
 * DataTable.Select paths skip rows in the Deleted state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Protocols;
using RtuAdmin.Framework.Protocols;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Isagraf
{
    public class MultiSymbols
    {
        private readonly ILogger _logger;
        private readonly Rtu _rtu;
        public int Version = 1;

        public MultiSymbols(Rtu rtu, ILogger logger)
        {
            _rtu = rtu;
            _logger = logger;
        }

        /// <summary>
        /// Runs the full Find and counts the rows, so it costs the same as Find.
        /// </summary>
        public int Count(string prefix, int rtuAddress, ProtocolTypeVarInfo varInfo, int[] refDefTypes, int processorId)
        {
            var rowCollection = Find(prefix, rtuAddress, varInfo, refDefTypes, processorId);
            return rowCollection.Count;
        }

        /// <summary>
        /// Builds one name per register over the inclusive range, so low 1 and high 3 give three
        /// names; if high is below low no names are built and an empty list comes back. The private
        /// Create then skips names that already exist.
        /// </summary>
        public LinkedList<ToolboxSymbol> Create(string prefix, int rtuAddress, string varType, int lowRegister, int highRegister, int refDefType, int group, int refAttribute, int processorId)
        {
            var names = new LinkedList<string>();
            for (var register = lowRegister; register <= highRegister; register++)
            {
                var name = ToolboxSymbol.CreateName(prefix, rtuAddress, varType, register, _rtu);
                names.AddLast(name);
            }
            
            return Create(names, refDefType, group, refAttribute, processorId);
        }

        /// <summary>
        /// CreateNameHeaders can return several name prefixes; rows are appended in prefix order
        /// with no de-duplication across prefixes.
        /// </summary>
        public LinkedList<DataRow> Find(string prefix, int rtuAddress, ProtocolTypeVarInfo varInfo, int[] refDefTypes, int processorId)
        {
            var result = new LinkedList<DataRow>();
            var prefixes = ToolboxSymbol.CreateNameHeaders(prefix, rtuAddress, varInfo.Name);

            foreach (var p in prefixes)
            {
                var rows = Find(p, refDefTypes, processorId);
                foreach (var row in rows)
                {
                    result.AddLast(row);
                }
            }
            return result;
        }

        public LinkedList<ToolboxSymbol> GetProtocolSymbols(int protocol, int processorId)
        {
            var result = new LinkedList<ToolboxSymbol>();
            var info = ProtocolVarInfos.Infos[protocol];
            // The prefix goes through EscapeLikeValue because it sits inside a quoted LIKE
            // literal; the group id is appended as a bare number.
            var rows = GetSymbols(processorId).Table.Select("Name like '" + EscapeLikeValue(info.Prefix) + "%' AND RefGroup = " + info.GetGroupId(GetIsaDataSet(processorId)));
            if (rows != null && rows.Length > 0)
            {
                var dataSet = GetIsaDataSet(processorId);
                for (var i = 0; i < rows.Length; i++)
                {
                    // Reading fields of a Deleted DataRow throws in ADO.NET, so these rows are
                    // skipped before a ToolboxSymbol reads them.
                    if (rows[i].RowState != DataRowState.Deleted)
                    {
                        var symbol = new ToolboxSymbol(_rtu, dataSet, rows[i], _logger);
                        // The name prefix and group only narrow the search; IsThisProtocol makes
                        // the final decision for each symbol.
                        if (info.IsThisProtocol(symbol))
                        {
                            result.AddLast(symbol);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only symbols whose address under the protocol prefix equals oldAddress are moved. Equal
        /// addresses return at once. Any exception is logged and then rethrown to the caller.
        /// </summary>
        public void ReAddress(int protocol, int oldAddress, int newAddress, int processorId)
        {
            try
            {
                if (oldAddress == newAddress)
                {
                    return;
                }
                var symbols = GetProtocolSymbols(protocol, processorId);
                var info = ProtocolVarInfos.Infos[protocol];
                var prefix = info.Prefix;

                foreach (var symbol in symbols)
                {
                    var address = symbol.GetAddress(prefix);
                    if (address == oldAddress)
                    {
                        symbol.SetAddress(prefix, newAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while re-addressing symbols.", ex);
                throw;
            }
        }

        public void ReAddressKingfisher(int oldAddress, int newAddress, int processorId)
        {
            ReAddress((int)DataSource.ProtocolCategory.Kingfisher, oldAddress, newAddress, processorId);
        }

        /// <summary>
        /// Unlike Create, this neither looks up existing names nor calls SymbolTable.Add here, and
        /// it returns rows rather than symbols. A reversed range is clamped, so low 5 and high 2
        /// give high 5 and exactly one symbol.
        /// </summary>
        public DataRow[] SimpleCreate(string prefix, int rtuAddress, string varType, int lowRegister, int highRegister, int refDefType, int group, int processorId)
        {
            if (highRegister < lowRegister)
            {
                highRegister = lowRegister;
            }
            var count = highRegister - lowRegister + 1;
            var rows = new DataRow[count];
            var dataSet = GetIsaDataSet(processorId);

            try
            {
                for (var register = lowRegister; register <= highRegister; register++)
                {
                    var symbol = new ToolboxSymbol(_rtu, prefix, rtuAddress, varType, register, refDefType, dataSet.RefResource, group, dataSet, _logger);
                    // Slots are indexed from lowRegister, so with low 10 register 12 lands in slot
                    // 2.
                    rows[register - lowRegister] = symbol.Row;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; slots that were not reached stay null
                // in the returned array.
                _logger.ErrorException("Exception while creating symbols.", ex);
            }

            return rows;
        }

        /// <summary>
        /// Works in two passes. The first collects new symbols, skipping names already in the table
        /// for this resource. The second adds them. Because nothing is added during the first pass,
        /// a name repeated in the list is created twice.
        /// </summary>
        private LinkedList<ToolboxSymbol> Create(LinkedList<string> names, int refDefType, int group, int refAttribute, int processorId)
        {
            const string nameColumnName = "Name";
            const string refResColumnName = "RefResourcePOU";

            var symbolTable = GetSymbols(processorId);
            var dataSet = GetIsaDataSet(processorId);
            var result = new LinkedList<ToolboxSymbol>();
            
            foreach (var name in names)
            {
                var existingRow = symbolTable.Find(nameColumnName, name, refResColumnName, dataSet.RefResource);
                if (existingRow != null)
                {
                    continue;
                }

                var symbol = new ToolboxSymbol(_rtu, name, refDefType, dataSet.RefResource, group, GetIsaDataSet(processorId), _logger);
                symbol.RefAttribute = refAttribute;
                result.AddLast(symbol);
            }

            foreach (var symbol in result)
            {
                symbolTable.Add(symbol);
            }

            return result;
        }

        /// <summary>
        /// A row is kept only when refDefTypes is non-null and contains its RefDefType; a null
        /// array yields an empty list.
        /// </summary>
        private LinkedList<DataRow> Find(string fullPrefix, int[] refDefTypes, int processorId)
        {
            var rows = GetSymbols(processorId).Table.Select("Name LIKE '" + EscapeLikeValue(fullPrefix) + "%'");

            var n = rows.Length;
            var result = new LinkedList<DataRow>();
            for (var i = 0; i < n; i++)
            {
                var row = rows[i];
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                var name = (string) row["Name"];
                if (refDefTypes != null)
                {
                    var refDefType = (int) row["RefDefType"];
                    foreach (var r in refDefTypes)
                    {
                        if (refDefType == r)
                        {
                            result.AddLast(row);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Makes a string literal for DataTable LIKE. The wildcards % and *, and the brackets
        /// themselves, are wrapped in brackets, and a quote is doubled. For example, A%B' becomes
        /// A[%]B''. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            var sb = new StringBuilder(value.Length);
            foreach (var ch in value)
            {
                switch (ch)
                {
                    case '[':
                    case ']':
                    case '%':
                    case '*':
                        sb.Append('[').Append(ch).Append(']');
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        private IIsaGrafDataSet GetIsaDataSet(int processorId)
        {
            return _rtu.IsaGraf.FindIsaDataSet(processorId);
        }

        private SymbolTable GetSymbols(int processorId)
        {
            return GetIsaDataSet(processorId).Symbols;
        }
    }
}
