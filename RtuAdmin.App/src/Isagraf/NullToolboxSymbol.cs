/*
 * Symbol implementing IToolboxSymbol and IIsaGrafSymbolRow whose read-only properties are never
 * assigned in this class, so they keep their default values (0, false, null or the enum default);
 * only Hook can be set. GetVarType builds a new Dnp3SymbolNameParser with a NullReport on every
 * call and returns its data type for the prefix.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Migration;
using RtuAdmin.App.Migration.Migrators;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Isagraf
{
    public class NullToolboxSymbol : IToolboxSymbol, IIsaGrafSymbolRow
    {
        public int RefDefType { get; private set; }

        public int Hook { get; set; }

        public int RefLibrary { get; private set; }

        public bool IsIoSymbol { get; private set; }

        public DataDirection RefDirection { get; private set; }
        public IIsaGrafDataSet IsaDataSet { get; private set; }

        public string Name { get; private set; }
        public ToolboxIoSymbol ToolboxIoSym { get; private set; }

        public string GetVarType(string prefix)
        {
            return new Dnp3SymbolNameParser(new NullReport()).GetDataType(prefix);
        }
    }
}
