/*
 * Wraps a symbol data table so that every row made through NewRow starts with its RefDefName
 * column set to DINT.
 */
using System.Data;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;

namespace RtuAdmin.App.Isagraf
{
    public class OutlookSymbolTable : SymbolTable
    {
        public OutlookSymbolTable(DataTable symTable, ILogger logger) : base(symTable, logger)
        {
        }

        public override DataRow NewRow()
        {
            DataRow row = base.NewRow();
            row["RefDefName"] = "DINT";
            return row;
        }
    }
}
