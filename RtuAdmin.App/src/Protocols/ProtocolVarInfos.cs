/*
 * Holds one ProtocolVariableInfo per supported protocol in Infos, each built from a table of
 * variable type entries, and answers which protocol a symbol or name belongs to. The constants KF,
 * MODBUS, DNP and IEC are indexes into Infos, so the array's order must match them, and
 * NUMPROTOCOLS bounds the search in GetProtocol. GetInfo matches a name prefix, while GetProtocol
 * and IsProtocol ask the info objects whether a symbol is theirs.
 */
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;


namespace RtuAdmin.App.Protocols
{
    public class ProtocolVarInfos
    {
        /// <summary>
        /// These values index Infos. Changing one, or reordering Infos, makes the typed accessors
        /// below throw InvalidCastException.
        /// </summary>
        public const int KF       = 0;
        public const int MODBUS   = 1;
        public const int DNP      = 2;
        public const int IEC      = 3;
        /// <summary>
        /// Returned by GetProtocol when no info claims the symbol. It is not a valid Infos index.
        /// </summary>
        public const int NOPROTOCOL = -1;
        public const int NUMPROTOCOLS = 4;

        static readonly RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo[] IecTypes = new[]
{
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("MSP", "Single Point Information", 1, 65535, "IOPOINT_B"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("MBO", "32 Bit Bitstring", 1, 65535, "IOPOINT_D"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("MEA", "Measured Value, Normalized", 1, 65535, "IOPOINT_D"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("MEB", "Measured Value, Scaled", 1, 65535, "IOPOINT_D"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("MEC", "Measured Value, Short Float", 1, 65535, "IOPOINT_R"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("MIT", "Integrated Total", 1, 65535, "IOPOINT_D")
};
        static readonly RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo[] ModTypes = new[]
{
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("D", "Discrete inputs", 1, 65536, "BOOL"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("C", "Coils", 1, 65536, "BOOL"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("I", "Input registers", 1, 65536, "DINT"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("H", "Holding registers", 1, 65536, "DINT"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("D", "Discrete inputs", 1, 65536, "IOPOINT_B"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("C", "Coils", 1, 65536, "IOPOINT_B"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("I", "Input registers", 1, 65536, "IOPOINT_D" ),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("I", "Input registers", 1, 65536, "IOPOINT_B" ),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("H", "Holding registers", 1, 65536, "IOPOINT_D" )
};

        /// <summary>
        /// Unlike the other tables, this one is public and comes from Dnp3TypesRegister instead of
        /// being listed here.
        /// </summary>
        public static readonly RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo[] DnpTypes =
            new RtuAdmin.Framework.Protocols.Dnp3TypesRegister().GetTypeInfos();

        static readonly RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo[] KfTypes = new[]
{
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("R", "Local registers", 1, 2048, "DINT"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("N", "Network registers", 1, 2048, "DINT"),
    new RtuAdmin.Framework.Protocols.ProtocolTypeVarInfo("F", "Floating Point registers", 1, 2048, "REAL")
};

        /// <summary>
        /// Static initializers run in textual order, so the four type tables above must stay
        /// declared before this array or it would receive null tables.
        /// </summary>
        public static readonly ProtocolVariableInfo[] Infos = new ProtocolVariableInfo[]
{
    new KfVariableInfo(ToolboxApplication.Brand.BaseProtocol, ToolboxApplication.Brand.BaseProtocolPrefix, 1, KfTypes),
    new ModbusVariableInfo( "Modbus", "MOD", 1, ModTypes),
    new DNPVariableInfo("DNP3", "DNP",2, DnpTypes),
    new IecVariableInfo("IEC", "IEC", 3, IecTypes)
};

        public static DNPVariableInfo DnpInfo { get { return ((DNPVariableInfo)Infos[DNP]); } }
        public static KfVariableInfo KfInfo { get { return ((KfVariableInfo)Infos[KF]); } }
        public static IecVariableInfo IecInfo { get { return ((IecVariableInfo)Infos[IEC]); } }
        public static ModbusVariableInfo ModbusInfo { get { return ((ModbusVariableInfo)Infos[MODBUS]); } }

        /// <summary>
        /// Matches name prefixes in the order KF, DNP, MOD. There is no IEC branch, so IEC names,
        /// null and any other name give null.
        /// </summary>
        public static ProtocolVariableInfo GetInfo(string name)
        {
            if (name != null)
            {
                if (name.StartsWith("KF"))
                {
                    return KfInfo;
                }

                if (name.StartsWith("DNP"))
                {
                    return DnpInfo;
                }

                if (name.StartsWith("MOD"))
                {
                    return ModbusInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// There is no range check, so NOPROTOCOL (-1) or any value from NUMPROTOCOLS up throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string GetPrefix(int protocol)
        {
            return Infos[protocol].Prefix;
        }

        /// <summary>
        /// Returns the first index whose info claims the symbol, so if several would claim it, KF
        /// wins over MODBUS, DNP and IEC. Returns NOPROTOCOL if none does.
        /// </summary>
        public static int GetProtocol(IIsaGrafSymbolRow symbol)
        {
            int protocol = NOPROTOCOL;

            for(int i=0; i<NUMPROTOCOLS; i++)
            {
                if (Infos[i].IsThisProtocol(symbol))
                {
                    protocol = i;
                    break;
                }
            }

            return protocol;
        }

        /// <summary>
        /// The cast to IIsaGrafSymbolRow throws InvalidCastException if the symbol does not
        /// implement that interface.
        /// </summary>
        public static bool IsProtocol(IToolboxSymbol symbol, int protocolNum)
        {
            return Infos[protocolNum].IsThisProtocol((IIsaGrafSymbolRow)symbol);
        }

        /// <summary>
        /// Passes the symbol and the I/O symbol to the info's two-argument check without any cast.
        /// </summary>
        public static bool IsProtocol(IToolboxSymbol symbol, int protocolNum, IsaGrafIoSymbol ioSym)
        {
            return Infos[protocolNum].IsThisProtocol(symbol, ioSym);
        }
    }
}
