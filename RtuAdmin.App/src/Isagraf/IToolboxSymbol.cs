/*
 * Extends the symbol row with its ToolboxIoSymbol and a var type lookup that takes a string
 * prefix.
 */
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Isagraf
{
    public interface IToolboxSymbol : IIsaGrafSymbolRow
    {
        ToolboxIoSymbol ToolboxIoSym { get; }
        string GetVarType(string prefix);
    }
}
