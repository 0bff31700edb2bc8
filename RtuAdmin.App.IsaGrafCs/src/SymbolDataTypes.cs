/*
 * Maps numeric symbol type codes to the edit type used for a symbol's value, through a fixed
 * lookup table.
 */
namespace RtuAdmin.App.IsaGrafCs
{
    public class SymbolDataTypeInfo
    {
        public EditDataTypes EditType;
        public int RefDefType;

        public SymbolDataTypeInfo(int refDef, EditDataTypes edType)
        {
            RefDefType = refDef;
            EditType = edType;
        }
    }

    public class SymbolDataTypes
    {
        /// <summary>
        /// Searches the table for the first entry with the given code. The codes are unique, so the
        /// order of entries does not matter. An unknown code, such as 5, falls back to String.
        /// </summary>
        public static EditDataTypes GetDataType(int refDef)
        {
            for (var i = 0; i < Infos.Length; i++)
                if (refDef == Infos[i].RefDefType)
                    return Infos[i].EditType;
            return EditDataTypes.String;
        }

        /// <summary>
        /// Codes 6 and 49 map to String explicitly, which is the same result as the fallback.
        /// </summary>
        private static readonly SymbolDataTypeInfo[] Infos = new[]
        {
            new SymbolDataTypeInfo(1, EditDataTypes.Boolean),
            new SymbolDataTypeInfo(2, EditDataTypes.Integer),
            new SymbolDataTypeInfo(3, EditDataTypes.Integer),
            new SymbolDataTypeInfo(4, EditDataTypes.Float),
            new SymbolDataTypeInfo(6, EditDataTypes.String),
            new SymbolDataTypeInfo(42, EditDataTypes.Float),
            new SymbolDataTypeInfo(43, EditDataTypes.Integer),
            new SymbolDataTypeInfo(44, EditDataTypes.Integer),
            new SymbolDataTypeInfo(45, EditDataTypes.UnsignedInteger),
            new SymbolDataTypeInfo(46, EditDataTypes.UnsignedInteger),
            new SymbolDataTypeInfo(47, EditDataTypes.UnsignedInteger),
            new SymbolDataTypeInfo(48, EditDataTypes.UnsignedInteger),
            new SymbolDataTypeInfo(49, EditDataTypes.String),
            new SymbolDataTypeInfo(50, EditDataTypes.Integer),
            new SymbolDataTypeInfo(51, EditDataTypes.Integer),
            new SymbolDataTypeInfo(52, EditDataTypes.Integer),
            new SymbolDataTypeInfo(53, EditDataTypes.Integer),
            new SymbolDataTypeInfo(55, EditDataTypes.Boolean),
            new SymbolDataTypeInfo(56, EditDataTypes.Integer),
            new SymbolDataTypeInfo(57, EditDataTypes.Float)
       };
    }
}
