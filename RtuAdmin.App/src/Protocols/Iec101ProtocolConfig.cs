/*
 * Holds the IEC 101 link-layer options (link mode, confirm mode, link address size,
 * cause-of-transmission size, two timeouts and retries) on top of the shared IEC 60870 settings.
 * Values can come from field defaults, a settings dictionary or an IProtocol parameter store, and
 * each path extends the base version by calling it first. Initialise and LoadSettings are invoked
 * from the base constructor and dispatch to these overrides. Each option is kept in a fixed
 * ProtParams slot from 3 to 9, and Load, Store and Initialise must use the same index for the same
 * field.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Zalnemex.Utilities.Logging;

using RtuAdmin.Dictionary;
using RtuAdmin.Framework.Protocols;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Isagraf;

namespace RtuAdmin.App.Protocols
{


    /// <summary>
    /// IEC 101 protocol specific options.
    /// </summary>
    public class Iec101ProtocolConfig : IecProtocolConfig
    {
        #region Public Protocol Variables

        /// <summary>
        /// C# runs these initialisers before the base constructor, so Initialise, called from that
        /// constructor, already sees these defaults when it builds ProtParams 3 to 9.
        /// </summary>
        public int CauseOfTransmissionSize = 1;
        public int LinkAddressSize = 2;             // ie 2 bytes
        public int LinkConfirmMode = 2;
        public int LinkMode = 1;                    // ie unbalanced
        public uint LinkTimeout = 2000;
        public uint ReceiveTimeout = 15000;
        public int Retries = 3;

        #endregion

        /// <summary>
        /// The base constructor calls the Initialise override, so the parameter table is built
        /// without any code here.
        /// </summary>
        public Iec101ProtocolConfig()
        {
        }

        /// <summary>
        /// The base constructor runs Initialise and then the LoadSettings override, which is why
        /// this body is empty.
        /// </summary>
        public Iec101ProtocolConfig(Dictionary<String, String> settings, ILogger logger)
            : base(settings, logger)
        {
        }

        /// <summary>
        /// Appends the seven IEC 101 lines after the base master and asdu lines; with defaults this
        /// gives lines such as "iec101.linkMode = 1" and "iec101.confirmTimeout = 2000".
        /// </summary>
        public override void GetConfigText(StringBuilder txt)
        {
            txt.Append("iec" + _variant + ".linkMode = " + LinkMode + "\n");
            txt.Append("iec" + _variant + ".confirmMode = " + LinkConfirmMode + "\n");
            txt.Append("iec" + _variant + ".linkAddressSize = " + LinkAddressSize + "\n");
            txt.Append("iec" + _variant + ".cot = " + CauseOfTransmissionSize + "\n");
            txt.Append("iec" + _variant + ".confirmTimeout = " + LinkTimeout + "\n");
            txt.Append("iec" + _variant + ".timeout = " + ReceiveTimeout + "\n");
            txt.Append("iec" + _variant + ".retries = " + Retries + "\n");
        }


        /// <summary>
        /// The base call fills slots 0 to 2 first; the current field value is passed along with
        /// each parameter name.
        /// </summary>
        public override void Load(IProtocol protocol)
        {
            base.Load(protocol);
            LinkMode = protocol.GetIntParam(ProtParams[3].ParamName, LinkMode);
            LinkConfirmMode = protocol.GetIntParam(ProtParams[4].ParamName, LinkConfirmMode);
            LinkAddressSize = protocol.GetIntParam(ProtParams[5].ParamName, LinkAddressSize);
            CauseOfTransmissionSize = protocol.GetIntParam(ProtParams[6].ParamName, CauseOfTransmissionSize);
            LinkTimeout = protocol.GetUintParam(ProtParams[7].ParamName, LinkTimeout);
            ReceiveTimeout = protocol.GetUintParam(ProtParams[8].ParamName, ReceiveTimeout);
            Retries = protocol.GetIntParam(ProtParams[9].ParamName, Retries);
        }

        /// <summary>
        /// Mirrors Load slot for slot, so a field stored here is read back from the same name.
        /// </summary>
        public override void Store(IProtocol protocol)
        {
            base.Store(protocol);
            protocol.SetIntParam(ProtParams[3].ParamName, LinkMode);
            protocol.SetIntParam(ProtParams[4].ParamName, LinkConfirmMode);
            protocol.SetIntParam(ProtParams[5].ParamName, LinkAddressSize);
            protocol.SetIntParam(ProtParams[6].ParamName, CauseOfTransmissionSize);
            protocol.SetUintParam(ProtParams[7].ParamName, LinkTimeout);
            protocol.SetUintParam(ProtParams[8].ParamName, ReceiveTimeout);
            protocol.SetIntParam(ProtParams[9].ParamName, Retries);
        }

        protected override void Initialise()
        {
            // Must be set before base.Initialise, which builds names such as "iec_101_asduAddress"
            // from it.
            _variant = "101";

            // Sized for three base slots plus seven IEC 101 slots; adding an option means growing
            // this array and keeping Load and Store on the same index.
            ProtParams = new ProtocolParam[10];

            base.Initialise();

            ProtParams[3] = new ProtocolParam("iec_" + _variant + "_linkMode", LinkMode);
            ProtParams[4] = new ProtocolParam("iec_" + _variant + "_linkConfirmMode", LinkConfirmMode);
            ProtParams[5] = new ProtocolParam("iec_" + _variant + "_linkAddressSize", LinkAddressSize);
            ProtParams[6] = new ProtocolParam("iec_" + _variant + "_causeOfTransmissionSize", CauseOfTransmissionSize);
            ProtParams[7] = new ProtocolParam("iec_" + _variant + "_linkTimeout", LinkTimeout);
            ProtParams[8] = new ProtocolParam("iec_" + _variant + "_receiveTimeout", ReceiveTimeout);
            ProtParams[9] = new ProtocolParam("iec_" + _variant + "_retries", Retries);
        }

        protected override void LoadSettings(Dictionary<String, String> settings)
        {
            // The base LoadSettings has no null check of its own, and the base constructor passes
            // settings through unchanged.
            if (settings == null)
                return;

            // Any parse exception is swallowed, so keys parsed before the failing one keep their
            // new values and later ones keep defaults; for example, cot = "x" leaves linkMode
            // already set but timeouts and retries unchanged, and UInt32.Parse of "-1" throws
            // OverflowException the same way.
            try
            {
                base.LoadSettings(settings);
                if (settings.ContainsKey("linkMode"))
                {
                    LinkMode = Int32.Parse(settings["linkMode"]);
                }

                if (settings.ContainsKey("confirmMode"))
                {
                    LinkConfirmMode = Int32.Parse(settings["confirmMode"]);
                }

                if (settings.ContainsKey("linkAddressSize"))
                {
                    LinkAddressSize = Int32.Parse(settings["linkAddressSize"]);
                }

                if (settings.ContainsKey("cot"))
                {
                    CauseOfTransmissionSize = Int32.Parse(settings["cot"]);
                }

                if (settings.ContainsKey("confirmTimeout"))
                {
                    LinkTimeout = UInt32.Parse(settings["confirmTimeout"]);
                }

                if (settings.ContainsKey("timeout"))
                {
                    ReceiveTimeout = UInt32.Parse(settings["timeout"]);
                }

                if (settings.ContainsKey("retries"))
                {
                    Retries = Int32.Parse(settings["retries"]);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
