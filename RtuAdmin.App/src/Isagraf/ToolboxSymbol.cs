/*
 * Wraps an IsaGraf symbol row with protocol data for an RTU. When the name matches the DNP or IEC
 * naming rules, a DnpSymbolParams or IecSymbolParams object is built at construction; both are
 * dropped when the row changes. Most properties go through GetParams, which tries DNP first and
 * then IEC, and fall back to a default when neither applies. Protocol names are parsed as a
 * prefix, an optional remote RTU address, variable type letters and a trailing register number;
 * CreateName, GetAddress, SetAddress, GetVarType and GetRegister build or take apart that shape.
 * Description joins protocol or IO mapping text with the symbol's comment line.
 */
using System;
using System.Data;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Isagraf
{
    public class ToolboxSymbol : IsaGrafSymbol, IToolboxSymbol
    {
        private readonly ILogger _logger;
        private readonly IRtu _rtu;
        /// <summary>
        /// Rebuilt on every read of Description; it keeps no value between reads.
        /// </summary>
        private string _description;
        /// <summary>
        /// Built by InitParams for DNP-named symbols and cleared when Row is replaced.
        /// </summary>
        private DnpSymbolParams _dnpParams;
        /// <summary>
        /// Built by InitParams for IEC-named symbols and cleared along with the DNP parameters when
        /// the row changes.
        /// </summary>
        private IecSymbolParams _iecParams;

        /// <summary>
        /// Each constructor ends with InitParams, which reads the Name set up by the base
        /// constructor to decide which protocol parameters to build.
        /// </summary>
        public ToolboxSymbol(
            IRtu rtu, 
            IIsaGrafDataSet isaDataSet,
            DataRow row, 
            ILogger logger)
            : base(isaDataSet, row, logger)
        {
            _rtu = rtu;
            _logger = logger;
            InitParams();
        }

        public ToolboxSymbol(IRtu rtu, 
            string name, 
            int refDefType,
            int refResourcePOU,
            int group,
            IIsaGrafDataSet ds,
            ILogger logger) : base(name, refResourcePOU, refDefType, group, ds, logger)
        {
            _rtu = rtu;
            _logger = logger;
            InitParams();
        }

        public ToolboxSymbol(
            IRtu rtu, 
            string name, 
            int newRefDefType,
            int newRefResourcePOU,
            int group,
            IIsaGrafDataSet ds, 
            int newRefScope, 
            int newRefAttribute, 
            DataDirection newRefDirection,
            bool newIsRetain, 
            string newInitialValue, ILogger logger)
            : base(name, newRefResourcePOU, newRefDefType, group,
                   ds, newRefScope, newRefAttribute, 
                   newRefDirection, newIsRetain, newInitialValue, logger)
        {
            _rtu = rtu;
            _logger = logger;
            InitParams();
        }

        /// <summary>
        /// The name is built by CreateName from prefix, address, variable type and register before
        /// the base constructor runs.
        /// </summary>
        public ToolboxSymbol(Rtu rtu, 
            string prefix, int rtuAddress, 
            string varType, int register, 
            int refDefType,
            int refResourcePOU,
            int group,
            IIsaGrafDataSet ds,
            ILogger logger) : base(CreateName(prefix, rtuAddress, varType, register, rtu), 
                            refResourcePOU, refDefType, group, ds, logger)
        {
            _rtu = rtu;
            _logger = logger;
            InitParams();
        }

        /// <summary>
        /// Reads -1 when the symbol has no DNP parameters; setting it then does nothing.
        /// </summary>
        public int ControlActionsMask
        {
            get
            {
                var dnpParams = GetParams() as DnpSymbolParams;
                if (dnpParams == null)
                {
                    return -1;
                }

                return dnpParams.ControlActions;
            }
            set
            {
                var dnpParams = GetParams() as DnpSymbolParams;
                if (dnpParams != null)
                {
                    dnpParams.ControlActions = value;
                }
            }
        }

        /// <summary>
        /// Takes the first case that matches. Protocol index 2 or 3 gives MakeDescription, and
        /// index 1 gives "Mapped to " plus the linked IO symbol's description. Otherwise, a
        /// non-empty Wiring uses the IO symbol's description with its module found. The comment
        /// line is appended last, after a CRLF when text came before it.
        /// </summary>
        public string Description
        {
            get
            {
                _description = "";
                ToolboxIoSymbol ioSym = ToolboxIoSym;

                if (ProtocolVarInfos.IsProtocol(this, 2, ioSym))
                {
                    _description = MakeDescription(2);
                }
                else if (ProtocolVarInfos.IsProtocol(this, 3, ioSym))
                {
                    _description = MakeDescription(3);
                }
                else if (ProtocolVarInfos.IsProtocol(this, 1, ioSym))
                {
                    if (ioSym != null)
                    {
                        // An exception from the module lookup or the description is logged, and
                        // the description stays empty before the comment is added.
                        var ioToolSym = new ToolboxIoSymbol(_rtu, ioSym, _logger);
                        try
                        {
                            ioToolSym.ToolboxModule = ioToolSym.FindModule();
                            _description = "Mapped to " + ioToolSym.Description;
                        }
                        catch(Exception ex)
                        {
                            _logger.ErrorException("Exception throw while getting description.", ex);
                        }
                    }
                }
                else if ((Wiring != null) && (Wiring.Length > 0))
                {
                    if (ioSym != null)
                    {
                        // Requires the RTU's project to be a ToolboxProject; the module is found
                        // by RTU id, slot and component number.
                        ModuleCollection modules = ((ToolboxProject)_rtu.Project).Modules;
                        Module mod = modules.FindModule(_rtu.Id, ioSym.Slot, ioSym.ComponentNum);
                        ioSym.ToolboxModule = mod;
                        _description = ioSym.Description;
                    }
                }

                string comment = SingleTextLine;
                if ((comment != null) && (comment.Length > 0))
                {
                    if ((_description != null) && (_description.Length > 0))
                    {
                        _description += "\r\n";
                    }

                    _description += comment;
                }

                return _description;
            }
        }

        /// <summary>
        /// If the DNP parameters were cleared, for example by a Row change, reading this rebuilds
        /// them through InitParams and logs a warning. The result stays null when the name is not a
        /// DNP one.
        /// </summary>
        public DnpSymbolParams DnpParams
        {
            get
            {
                if (_dnpParams == null)
                {
                    InitParams();
                    _logger.Warn("DNP3 field life-cycle mismatch.");
                }
                return _dnpParams;
            }
            private set
            {
                _dnpParams = value;
            }
        }

        /// <summary>
        /// Unlike DnpParams, this getter does not rebuild: reading while no IEC parameters are set
        /// logs an error and throws InvalidOperationException. Setting a non-null value links it
        /// back to this symbol.
        /// </summary>
        public IecSymbolParams IecParams
        {
            get
            {
                if (_iecParams == null)
                {
                    _logger.Error("IEC field life-cycle mismatch.");
                    throw new InvalidOperationException("DNP3 parameters not set.");
                }
                return _iecParams;
            }
            set
            {
                _iecParams = value;
                if (_iecParams != null)
                {
                    _iecParams.Symbol = this;
                }
            }
        }

        /// <summary>
        /// Returns the close mapping from the DNP parameters only when the protocol check with
        /// index 2 passes, and null otherwise. MappingTrip works the same way for the trip mapping.
        /// </summary>
        public ToolboxIoSymbol MappingClose
        {
            get
            {
                ToolboxIoSymbol ioSym = ToolboxIoSym;
                bool isDNP = ProtocolVarInfos.IsProtocol(this, 2, ioSym);

                if (isDNP)
                {
                    var dnpParams = GetParams() as DnpSymbolParams;
                    return dnpParams.MappingClose;
                }

                return null;
            }
        }

        public ToolboxIoSymbol MappingTrip
        {
            get
            {
                ToolboxIoSymbol ioSym = ToolboxIoSym;
                if (ProtocolVarInfos.IsProtocol(this, 2, ioSym))
                {
                    var dnpParams = GetParams() as DnpSymbolParams;
                    return dnpParams.MappingTrip;
                }

                return null;
            }
        }

        /// <summary>
        /// Replacing the row drops both parameter objects. DnpParams rebuilds on its next read,
        /// while IecParams throws until it is set again.
        /// </summary>
        public override DataRow Row
        {
            get
            {
                return base.Row;
            }
            protected set
            {
                base.Row = value;
                DnpParams = null;
                IecParams = null;
                ToolboxIoSymbol ioSym = ToolboxIoSym;
            }
        }

        /// <summary>
        /// False when the symbol has no DNP parameters.
        /// </summary>
        public bool TripCloseModeEnabled
        {
            get
            {
                var dnpParams = GetParams() as DnpSymbolParams;
                if (dnpParams == null)
                {
                    return false;
                }

                return dnpParams.TripCloseModeEnabled;
            }
        }

        /// <summary>
        /// An empty string when neither protocol applies.
        /// </summary>
        public string VarType
        {
            get
            {
                ProtocolSymbolParams p = GetParams();
                if (p != null)
                {
                    return p.VarType;
                }
                return "";
            }
        }

        /// <summary>
        /// Builds a new ToolboxIoSymbol from the linked IO row on every read, or returns null when
        /// there is none. Changes made to a returned object, such as its module, are therefore not
        /// kept on this symbol.
        /// </summary>
        public ToolboxIoSymbol ToolboxIoSym
        {
            get
            {
                ToolboxIoSymbol ioSym = null;
                DataRow symIoRow = IoSymbolRow;
                if (symIoRow != null)
                {
                    ioSym = new ToolboxIoSymbol(_rtu, _isaDataSet, symIoRow, _logger);
                }
                return ioSym;
            }
        }

        /// <summary>
        /// Skips the digits after prefix and returns the run of letters that follows; with prefix
        /// "DNP", both "DNP12AI5" and "DNPAI3" give "AI". The digit scan always leaves the last
        /// character unchecked. A name with no letters at that point, or nothing after prefix,
        /// returns "".
        /// </summary>
        public string GetVarType(string prefix)
        {
            string varType = "";
            int startIndex = prefix.Length;
            int endIndex = startIndex;
            if (startIndex < Name.Length)
            {
                for (; (startIndex + 1 < Name.Length) && Char.IsDigit(Name[startIndex]); startIndex++)
                {
                }
                endIndex = startIndex;
                for (; (endIndex < Name.Length) && Char.IsLetter(Name[endIndex]); endIndex++)
                {
                }
                endIndex--;
                int count = endIndex - startIndex + 1;
                varType = Name.Substring(startIndex, count);
            }

            return varType;
        }

        /// <summary>
        /// Leaves out the RTU address when it equals this RTU's number or is 0. With prefix "DNP",
        /// type "AI" and register 10, address 0 or the RTU's own number gives "DNPAI10", and
        /// address 5 on another RTU gives "DNP5AI10". A null RTU number never counts as equal.
        /// </summary>
        public static string CreateName(string prefix, int rtuAddress, string varType, int register, Rtu rtu)
        {
            string symbolName = "";
            string symbolNameFormat = "";
            string[] headersNames = CreateNameHeaders(prefix, rtuAddress, varType);
            int? rtuNum = rtu.Number;
            if (((rtuNum == rtuAddress) && (rtuNum != null)) || (rtuAddress == 0))
            {
                // Name starts with either prefix or prefix and varType.
                symbolNameFormat = headersNames[1] + "{0}";
            }
            else
            {
                symbolNameFormat = headersNames[0] + "{0}";
            }

            symbolName = string.Format(symbolNameFormat, register);

            return symbolName;
        }

        /// <summary>
        /// Returns the header with the address first and the bare prefix second.
        /// </summary>
        public static string[] CreateNameHeaders(string prefix, int rtuAddress)
        {
            return new[] 
                       {
                           prefix + rtuAddress,
                           prefix.Clone() as string
                       };
        }

        /// <summary>
        /// Same order as the two-argument overload, with varType appended to both headers.
        /// </summary>
        public static string[] CreateNameHeaders(string prefix, int rtuAddress, string varType)
        {
            return new[] 
                       {
                           prefix + rtuAddress + varType,
                           prefix + varType
                       };
        }

        /// <summary>
        /// Looks at the protocol symbols found for the IO symbol's slot, component and channel. It
        /// returns the last one whose DNP variable type matches the IO device type, or null if none
        /// does.
        /// </summary>
        public static ToolboxSymbol FindDNPSymbol(ToolboxIoSymbol ioSym, IRtu rtu, IIsaGrafDataSet isaDataSet)
        {
            ToolboxSymbol[] toolSyms = ProtocolSymbolParams.FindSymbol(
                            rtu, isaDataSet, ioSym.Slot, ioSym.ComponentNum, ioSym.Channel);

            ToolboxSymbol toolSym = null;
            if (toolSyms != null)
            {
                foreach (ToolboxSymbol sym in toolSyms)
                {
                    string varType = sym.GetVarType("DNP");
                    if (ioSym.IsThisDeviceType(varType))
                    {
                        toolSym = sym;
                    }
                }
            }

            return toolSym;
        }

        /// <summary>
        /// Returns -1 when the name does not start with prefix. Otherwise it returns the number
        /// parsed after prefix when a variable type follows it, and this RTU's number when none
        /// does. That second branch needs the RTU number to be set, or Value throws.
        /// </summary>
        public int GetAddress(string prefix)
        {
            int address = -1;
            if (Name.StartsWith(prefix))
            {
                string varType;
                int tempAddress = StringUtil.GetNumber(Name, prefix.Length, out varType);
                if (varType.Length > 0)
                {
                    // This address is the variable's address.
                    address = tempAddress;
                }
                else
                {
                    // The address is the base address.
                    address = _rtu.Number.Value;
                }
            }

            return address;
        }

        public ProtocolSymbolParams GetParams()
        {
            bool isDNP = ProtocolVarInfos.DnpInfo.IsThisProtocol(this);
            if (isDNP)
            {
                return DnpParams;
            }

            bool isIEC = ProtocolVarInfos.IecInfo.IsThisProtocol(this);
            if (isIEC)
            {
                return IecParams;
            }

            return null;
        }

        /// <summary>
        /// Counts back over the trailing digits of the name and parses them; "DNP5AI10" gives 10,
        /// and a name ending in a non-digit gives -1.
        /// </summary>
        public int GetRegister()
        {
            int register = -1;
            string name = Name;

            bool keepGoing = true;
            int index = name.Length;
            while (keepGoing && (index > 0))
            {
                keepGoing = Char.IsDigit(Name[index - 1]);
                if (keepGoing)
                {
                    index--;
                }
            }

            register = GetRegister(name, index);

            return register;
        }

        /// <summary>
        /// Parses everything from prefixLength onward. Returns -1 when nothing is left or the text
        /// is not a valid int, including values too large for int.
        /// </summary>
        public static int GetRegister(string name, int prefixLength)
        {
            int register = -1;
            if (prefixLength < name.Length)
            {
                string numberString = name.Substring(prefixLength);
                try
                {
                    register = int.Parse(numberString);
                }
                catch (Exception)
                {
                    register = -1;
                }
            }

            return register;
        }

        /// <summary>
        /// True when the name matches no protocol prefix; otherwise the answer comes from IsLocal
        /// for that prefix.
        /// </summary>
        public bool IsLocal()
        {
            bool retVal = true;
            ProtocolVariableInfo info = ProtocolVarInfos.GetInfo(Name);
            if (info != null)
            {
                retVal = IsLocal(info.Prefix);
            }

            return retVal;
        }

        /// <summary>
        /// A name under prefix is local when parsing after the prefix yields no variable type; a
        /// name without the prefix is not local.
        /// </summary>
        public bool IsLocal(string prefix)
        {
            bool isLocal = false;
            if (Name.StartsWith(prefix))
            {
                string varType;
                StringUtil.GetNumber(Name, prefix.Length, out varType);
                isLocal = varType.Length == 0;
            }

            return isLocal;
        }

        /// <summary>
        /// Renames the symbol to prefix + address + the rest of the name, where the rest starts
        /// varType's length past the prefix. When no variable type follows and address equals this
        /// RTU's number, it returns true without renaming. Returns false when the name lacks prefix
        /// or any step throws.
        /// </summary>
        public bool SetAddress(string prefix, int address)
        {
            bool wasSuccessful = false;
            if (Name.StartsWith(prefix))
            {
                try
                {
                    string varType;
                    int tempAddress = StringUtil.GetNumber(Name, prefix.Length, out varType);
                    int varTypeIndex = varType.Length;
                    if ((varTypeIndex == 0) && (address == _rtu.Number))
                    {
                        // No change.
                        return true;
                    }

                    // Set new name.
                    string eos = Name.Substring(prefix.Length + varTypeIndex);
                    Name = prefix + address + eos;
                    wasSuccessful = true;
                }
                catch (Exception)
                {
                    wasSuccessful = false;
                }
            }

            return wasSuccessful;
        }

        /// <summary>
        /// A name can pass both checks, and then both parameter objects are built. The DNP
        /// constructor runs inside a ProcessorLoading debug scope of the logger.
        /// </summary>
        private void InitParams()
        {
            if (ProtocolVarInfos.DnpInfo.IsThisProtocol(this))
            {
                string varType = GetVarType(ProtocolVarInfos.DnpInfo.Prefix);
                using (_logger.ProcessorLoading.Debug("DnpSymbolParams constructor", 4000).Enter())
                {
                    DnpParams = new DnpSymbolParams(_rtu, this, varType, _logger, new NullChangeListener<DnpSymbolParams>());
                }
            }

            if (ProtocolVarInfos.IecInfo.IsThisProtocol(this))
            {
                IecParams= new IecSymbolParams(_rtu, this, GetVarType(ProtocolVarInfos.IecInfo.Prefix), _logger);
            }
        }

        /// <summary>
        /// Only indexes inside ProtocolVarInfos.Infos are used; any other index, or a symbol
        /// without parameters, gives "". Local symbols use the parameters' own description. Remote
        /// ones read like "Remote &lt;protocol name&gt; device 5, &lt;type description&gt;, object
        /// 10", built from GetAddress, the variable type's entry and GetRegister, with an empty
        /// type description when the type is unknown.
        /// </summary>
        private string MakeDescription(int protocolIndex)
        {
            string description = "";

            if ((protocolIndex >= 0) && (protocolIndex < ProtocolVarInfos.Infos.Length))
            {
                ProtocolVariableInfo varInfo = ProtocolVarInfos.Infos[protocolIndex];
                string prefix = varInfo.Prefix;
                ProtocolSymbolParams p = GetParams();
                if (p != null)
                {
                    // Get info based on variable type
                    if (IsLocal(prefix))
                    {
                        // This is a local variable
                        description = p.Description;
                    }
                    else
                    {
                        // This is a remote variable.
                        // Get RTU address and variable type description.
                        int rtuAddress = GetAddress(prefix);
                        string varType = GetVarType(prefix);
                        int varTypeIndex = varInfo.GetVarTypeIndex(varType);
                        string varTypeDescription = "";
                        if (varTypeIndex >= 0)
                        {
                            varTypeDescription = varInfo.Types[varTypeIndex].Description;
                        }

                        int register = GetRegister();

                        // Make description
                        description = "Remote " + varInfo.Name+ " device " + rtuAddress + ", " + varTypeDescription + ", object " + register;
                    }
                }
            }

            return description;
        }
    }
}
