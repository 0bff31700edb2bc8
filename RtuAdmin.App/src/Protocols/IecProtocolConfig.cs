/*
 * Writes and reads the IEC 60870 settings shared by its protocol variants: the class access flags,
 * ASDU common address and master address. A subclass supplies _variant and the variant-specific
 * text, and the constructors call the virtual Initialise and then LoadSettings. GetConfigText
 * builds one configuration text block; only the block flagged as first adds the header, the flags
 * line and one line per polled symbol with a register. These symbol lines come from walking each
 * IEC type in Info and the symbols found for it in the RTU's IsaGraf data.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zalnemex.Utilities.Logging;

using RtuAdmin.App.Framework;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.Framework.Protocols;


using RtuAdmin.Users;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// IEC 60870 protocol specific options.
    /// </summary>
    public class IecProtocolConfig : ProtocolConfig
    {
        /// <summary>
        /// Assigned only by the settings constructor; after the parameterless one it stays null and
        /// is still handed to every ToolboxSymbol.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// IEC 60870 protocol information (types and ranges).
        /// </summary>
        public static ProtocolVariableInfo Info
        {
            get { return ProtocolVarInfos.IecInfo; }
        }

        #region Protocol Variables

        public int AsduAddress = 1;                     // Common Address of ASDU
        /// <summary>
        /// Written to text only in the first block, and stored under a name with no variant, so all
        /// variants share one value.
        /// </summary>
        public int Flags = 0x3F;                        // Class Access Flags (* 1, 2, 4)
        public int MasterAddress = 1;
        /// <summary>
        /// Allocated in Initialise with one zeroed entry per IEC type in Info.
        /// </summary>
        public int[] NumVars;
        public bool NumVarsUsed = true;
        /// <summary>
        /// String concatenation treats a null variant as empty, so without a subclass the names
        /// become "iec__asduAddress" and "iec.master".
        /// </summary>
        protected string _variant;

        #endregion

        public IecProtocolConfig()
        {
            // Initialise is virtual, so a subclass override runs here before the subclass
            // constructor body.
            Initialise();
        }

        // subtypes should always override and call this one
        public IecProtocolConfig(Dictionary<String, String> settings, ILogger logger)
        {
            _logger = logger;

            // Initialise runs before LoadSettings, so ProtParams holds default values, and
            // settings change only the fields.
            Initialise();
            LoadSettings(settings);
        }

        // writes protocol-specific params
        public virtual void GetConfigText(StringBuilder txt)
        {
        }

        // Writes all configuration settings to text for writing to an rtu configuration (file)
        // Some configuration options are only applicable to some rtus. In this case a generic object
        // must be used that contains the relevant information.
        public override string GetConfigText(Rtu rtu, int processorId, object generic)
        {
            // The unboxing cast throws if generic is null or not a boxed bool.
            bool firstBlock = (bool)generic;
            StringBuilder txt = new StringBuilder();

            if (firstBlock)
            {
                txt.Append("#IEC60870 Configuration\n");
                txt.Append("iec.classes_flag = " + Flags + "\n");
            }
            // Written in every block, giving per-variant lines such as "iec101.master = 1".
            txt.Append("iec" + _variant + ".master = " + MasterAddress + "\n");
            txt.Append("iec" + _variant + ".asdu = " + AsduAddress + "\n");

            // protocol subclass writes the rest
            GetConfigText(txt);
            // Separates this variant's settings from the symbol lines or the next block.
            txt.Append("\n");

            // write command lines for each polled symbol
            if (firstBlock)
            {
                // With no data set for this processor, no symbol lines are written.
                IIsaGrafDataSet isaDs = rtu.IsaGraf.FindIsaDataSet(processorId);
                if (isaDs != null)
                {
                    string pre = Info.Prefix;
                    int rtuNum = rtu.Number.Value;
                    bool found = false;

                    // for each symbol type
                    for (int i = 0; i < Info.Types.Length; i++)
                    {
                        ProtocolTypeVarInfo talkingType = Info.Types[i];
                        string typeName = talkingType.Name.ToLower();
                        string prefix = "iec." + typeName + "[";

                        int[] htypes = Info.GetRefDefTypes(talkingType, isaDs);
                        // Symbols are matched on the IEC prefix, RTU number, talking type, its
                        // resolved types and the processor.
                        var syms = rtu.IsaGraf.MultiSym.Find(pre, rtuNum, talkingType, htypes, processorId);

                        // for each symbol
                        foreach (System.Data.DataRow row in syms)
                        {
                            ToolboxSymbol sym = new ToolboxSymbol(rtu, isaDs, row, _logger);
                            int reg = sym.GetRegister();
                            // Symbols without a valid register are skipped; a type named "Sp" with
                            // register 12 gives "iec.sp[12] = " followed by its FileParamString.
                            if (reg >= 0)
                            {
                                IecSymbolParams sp = sym.IecParams;
                                string com = sp.FileParamString;

                                // send all symbols...
                                txt.Append(prefix + reg + "] = " + com + "\n");
                                // Records that at least one symbol line was written, so the
                                // trailing blank line is added only then.
                                found = true;
                            }
                        }
                    }

                    // add newline if symbols found
                    if (found)
                    {
                        txt.Append("\n");
                    }

                }
            }

            return txt.ToString();
        }

        /// <summary>
        /// Subclasses call this first; slots 0 to 2 must match the names created in Initialise.
        /// </summary>
        public override void Load(IProtocol protocol)
        {
            Flags = protocol.GetIntParam(ProtParams[0].ParamName, Flags);
            AsduAddress = protocol.GetIntParam(ProtParams[1].ParamName, AsduAddress);
            MasterAddress = protocol.GetIntParam(ProtParams[2].ParamName, MasterAddress);
        }

        public override void Store(IProtocol protocol)
        {
            protocol.SetIntParam(ProtParams[0].ParamName, Flags);
            protocol.SetIntParam(ProtParams[1].ParamName, AsduAddress);
            protocol.SetIntParam(ProtParams[2].ParamName, MasterAddress);
        }

        // creates the common protocol parameters and the per-type variable counts.
        protected virtual void Initialise()
        {
            // ProtParams must already be allocated, because this method only fills slots 0 to 2.
            int numTypes = Info.Types.Length;
            NumVars = new int[numTypes];

            ProtParams[0] = new ProtocolParam("iec_classes_flag", Flags);
            ProtParams[1] = new ProtocolParam("iec_" + _variant + "_asduAddress", AsduAddress);
            ProtParams[2] = new ProtocolParam("iec_" + _variant + "_masterAddress", MasterAddress);
        }

        /// <summary>
        /// Has no null check, and parse exceptions reach the caller; its keys match the text
        /// suffixes classes_flag, asdu and master.
        /// </summary>
        protected virtual void LoadSettings(Dictionary<String, String> settings)
        {
            if (settings.ContainsKey("classes_flag"))
            {
                Flags = Int32.Parse(settings["classes_flag"]);
            }

            if (settings.ContainsKey("asdu"))
            {
                AsduAddress = Int32.Parse(settings["asdu"]);
            }

            if (settings.ContainsKey("master"))
            {
                MasterAddress = Int32.Parse(settings["master"]);
            }
        }
    }
}
