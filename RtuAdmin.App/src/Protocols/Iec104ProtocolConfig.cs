using System;
using System.Collections.Generic;
using System.Text;
using RtuAdmin.Framework.Protocols;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// Adds the t1, t2, t3, k and w link parameters to the base IEC settings and keeps them in step
    /// across the settings list, the stored protocol and the config text.
    /// </summary>
    public class Iec104ProtocolConfig : IecProtocolConfig
    {
        /// <summary>
        /// The amount of tame in milliseconds which the Controller will wait for an acknowledgment for a
        /// sent I-frame. If an acknowledgment is not received within t2 then an acknowledgement is sent
        /// by the Controller. Must be less than t1.
        /// </summary>
        public uint AcknowledgementTimeout = 10000;

        /// <summary>
        /// Amount of time the Controller will wait after a TCP connection is established or I-frame has been sent
        /// before aborting the connection.  Units: milliseconds.
        /// </summary>
        public uint ConnectionTimeout = 15000;

        /// <summary>
        /// The amount of time in milliseconds a RTU will minimally wait to receive a test frame acknowledgment
        /// if the connection is idle before attempting to reset the connection. Units: milliseconds.
        /// </summary>
        public uint TestFrameTimeout = 20000;

        /// <summary>
        /// The maximum value of unacknowledged APDUs received. Once the maximum number is reached
        /// the Controller will send an S-frame acknowledging the received I-frames.
        /// </summary>
        public int UnacknowledgedReceivedAPDUs = 8;

        /// <summary>
        /// The maximum value of unacknowledged APDUs sent. Once the maximum number is reached
        /// the Controller will not send more I-frames until it receives acknowledgement for the
        /// sent I-frames.
        /// </summary>
        public int UnacknowledgedTransmittedAPDUs = 12;

        public Iec104ProtocolConfig()
        {
        }

        public Iec104ProtocolConfig(Dictionary<string, string> settings, ILogger logger)
            : base(settings, logger)
        {
            
        }

        /// <summary>
        /// Writes one line per setting, prefixed with the variant, for example "iec104.t1 = 15000"
        /// with the default connection timeout.
        /// </summary>
        public override void GetConfigText(StringBuilder txt)
        {
            txt.Append("iec" + _variant + ".t1 = " + ConnectionTimeout + "\n");
            txt.Append("iec" + _variant + ".t2 = " + AcknowledgementTimeout + "\n");
            txt.Append("iec" + _variant + ".t3 = " + TestFrameTimeout + "\n");
            // k is the transmit window and w the receive window; the field names pair them the
            // other way round from their declaration order.
            txt.Append("iec" + _variant + ".k = " + UnacknowledgedTransmittedAPDUs + "\n");
            txt.Append("iec" + _variant + ".w = " + UnacknowledgedReceivedAPDUs + "\n");
        }

        /// <summary>
        /// Each value keeps its current setting when the stored protocol lacks that parameter,
        /// because the current value is passed as the fallback.
        /// </summary>
        public override void Load(IProtocol protocol)
        {
            base.Load(protocol);
            ConnectionTimeout = protocol.GetUintParam(ProtParams[3].ParamName, ConnectionTimeout);
            AcknowledgementTimeout = protocol.GetUintParam(ProtParams[4].ParamName, AcknowledgementTimeout);
            TestFrameTimeout = protocol.GetUintParam(ProtParams[5].ParamName, TestFrameTimeout);
            UnacknowledgedTransmittedAPDUs = protocol.GetIntParam(ProtParams[6].ParamName, UnacknowledgedTransmittedAPDUs);
            UnacknowledgedReceivedAPDUs = protocol.GetIntParam(ProtParams[7].ParamName, UnacknowledgedReceivedAPDUs);
        }

        public override void Store(IProtocol protocol)
        {
            base.Store(protocol);
            protocol.SetUintParam(ProtParams[3].ParamName, ConnectionTimeout);
            protocol.SetUintParam(ProtParams[4].ParamName, AcknowledgementTimeout);
            protocol.SetUintParam(ProtParams[5].ParamName, TestFrameTimeout);
            protocol.SetIntParam(ProtParams[6].ParamName, UnacknowledgedTransmittedAPDUs);
            protocol.SetIntParam(ProtParams[7].ParamName, UnacknowledgedReceivedAPDUs);
        }

        protected override void Initialise()
        {
            // Set before base.Initialise so any parameter names the base builds use the "104"
            // variant.
            _variant = "104";
            // The array is sized to 8 before base.Initialise runs, so the base fills the lower
            // slots and this class owns slots 3 to 7; Load and Store index those same slots.
            ProtParams = new ProtocolParam[8];
            base.Initialise();
            // Built from the field values at initialisation, so each parameter starts with the
            // field's default.
            ProtParams[3] = new ProtocolParam("iec_" + _variant + "_connectionTimeout_t1", ConnectionTimeout, "");
            ProtParams[4] = new ProtocolParam("iec_" + _variant + "_acknowledgementTimeout_t2", AcknowledgementTimeout, "");
            ProtParams[5] = new ProtocolParam("iec_" + _variant + "_testFrameTimeout_t3", TestFrameTimeout, "");
            ProtParams[6] = new ProtocolParam("iec_" + _variant + "_unacknowledgedTransmittedAPDUs_k", UnacknowledgedTransmittedAPDUs, "");
            ProtParams[7] = new ProtocolParam("iec_" + _variant + "_unacknowledgedReceivedAPDUs_w", UnacknowledgedReceivedAPDUs, "");
        }

        /// <summary>
        /// Load configuration settings from dictionary. Extend base function by adding '104'
        /// specific items.
        /// </summary>
        /// <param name="settings"></param>
        protected override void LoadSettings(Dictionary<string, string> settings)
        {
            // A null settings list leaves every value at its default.
            if (settings != null)
            {
                try
                {
                    base.LoadSettings(settings);
                    if (settings.ContainsKey("t1"))
                    {
                        // uint.Parse rejects negative text, which then ends loading through the
                        // catch below.
                        ConnectionTimeout = uint.Parse(settings["t1"]);
                    }
                    if (settings.ContainsKey("t2"))
                    {
                        AcknowledgementTimeout = uint.Parse(settings["t2"]);
                    }
                    if (settings.ContainsKey("t3"))
                    {
                        TestFrameTimeout = uint.Parse(settings["t3"]);
                    }
                    if (settings.ContainsKey("k"))
                    {
                        UnacknowledgedTransmittedAPDUs = int.Parse(settings["k"]);
                    }
                    if (settings.ContainsKey("w"))
                    {
                        UnacknowledgedReceivedAPDUs = int.Parse(settings["w"]);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
