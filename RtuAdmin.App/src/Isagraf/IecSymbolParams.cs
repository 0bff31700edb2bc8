using System.Globalization;
using RtuAdmin.App.Framework;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// IEC 60870 settings of one point: its group (0 to 16), stored as the symbol's Param string.
    /// </summary>
    public class IecSymbolParams : ProtocolSymbolParams
    {
        public IecSymbolParams(IRtu rtu, ToolboxSymbol symbol, string varType, ILogger logger)
            : base(rtu, symbol, null, varType, logger)
        {
            Load();
        }

        public int Group { get; set; }

        public override string ParamString
        {
            get { return Group.ToString(CultureInfo.InvariantCulture); }
            set
            {
                int group;
                string first = (value ?? "").Split(',')[0].Trim();
                if (int.TryParse(first, NumberStyles.Integer, CultureInfo.InvariantCulture, out group))
                {
                    Group = group;
                }
            }
        }

        /// <summary>
        /// The point's line in protocols.txt.
        /// </summary>
        public string FileParamString
        {
            get { return ParamString; }
        }
    }
}
