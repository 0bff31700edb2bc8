/*
 * Modbus/TCP settings for a remote server port and a local listener port, both 502 by default.
 * They are read from a settings dictionary or a protocol object, stored back under the same names,
 * and written out as protocol[16] lines.
 */
using System;
using System.Collections.Generic;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
    public class MbTcpProtocolConfig : ProtocolConfig
    {
        public const int DefaultModbusPort = 502;
        public int RemoteServerPort = 502;
        public int ListenerPort = 502;

        public MbTcpProtocolConfig()
        {
            Initialise();
        }

        public MbTcpProtocolConfig(Rtu rtu, Dictionary<string, string> settings)
        {
            if (settings.ContainsKey("remoteServerPort"))
            {
                // int.Parse throws FormatException or OverflowException on bad text.
                RemoteServerPort = int.Parse(settings["remoteServerPort"]);
            }

            if (settings.ContainsKey("listenerPort"))
            {
                ListenerPort = int.Parse(settings["listenerPort"]);
            }

            // Runs after parsing so that each ProtocolParam default holds the parsed port.
            Initialise();
        }

        public override string GetConfigText(Rtu rtu, int processorId, object generic)
        {
            // With the default ports this yields protocol[16].remoteServerPort = 502 and
            // protocol[16].listenerPort = 502.
            string s = $"#Modbus/TCP Configuration\nprotocol[{16}].remoteServerPort = {Math.Round(Convert.ToDecimal(RemoteServerPort),0)}\nprotocol[{16}].listenerPort = {Math.Round(Convert.ToDecimal(ListenerPort),0)}\n\n";
            return s;
        }

        public void Initialise()
        {
            ProtParams = new[]
            {
                new ProtocolParam("remoteServerPort", RemoteServerPort, ""),  // remote server port
                new ProtocolParam("listenerPort", ListenerPort, ""),  // local listener port
            };
        }

        public override void Load(IProtocol prot)
        {
            // Values missing from prot fall back to the boxed int defaults set by Initialise,
            // which the casts rely on.
            RemoteServerPort = prot.GetIntParam(ProtParams[0].ParamName, (int)ProtParams[0].DefaultValue);
            ListenerPort = prot.GetIntParam(ProtParams[1].ParamName, (int)ProtParams[1].DefaultValue);
        }

        public override void Store(IProtocol prot)
        {
            prot.SetIntParam(ProtParams[0].ParamName, RemoteServerPort);
            prot.SetIntParam(ProtParams[1].ParamName, ListenerPort);
        }
    }
}
