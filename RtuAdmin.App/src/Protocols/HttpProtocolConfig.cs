/*
 * HTTP protocol settings: a listen port held as text, loaded from and stored to a protocol object
 * under the name httpListenPort, and written out as a protocol[31].listenerPort line.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
    public class HttpProtocolConfig : ProtocolConfig
    {
        public string HttpListenPort = "80";

        public HttpProtocolConfig()
        {
            Initialise();
        }

        public HttpProtocolConfig(Rtu rtu, Dictionary<string, string> settings)
        {
            //http
            if (settings.ContainsKey("httpListenPort"))
            {
                // The setting is parsed as a decimal and divided by 1000 before being kept as
                // text; decimal.Parse throws FormatException on non-numeric input.
                decimal http = decimal.Parse(settings["httpListenPort"])/1000;
                HttpListenPort = http.ToString("G");
            }
            // Initialise runs last so that the parameter default is the port just read.
            Initialise();
        }

        public override string GetConfigText(Rtu rtu, int processorId, object generic)
        {
            // Convert.ToDecimal throws FormatException if the stored text is not numeric.
            string s = $"#HTTP Configuration\nprotocol[{31}].listenerPort  = {System.Convert.ToDecimal(HttpListenPort)}\n\n";
            return s;
        }

        public void Initialise()
        {
            ProtParams = new []
            {
                new ProtocolParam("httpListenPort", HttpListenPort, ""),
            };
        }

        public override void Load(IProtocol prot)
        {
            string s = prot.GetParam(ProtParams[0].ParamName, (string)ProtParams[0].DefaultValue);
            try
            {
                HttpListenPort = s;
            }
            catch
            { }
        }

        /// <summary>
        /// Casts prot to IDevice, so an object that does not implement IDevice throws
        /// InvalidCastException.
        /// </summary>
        public override void Store(IProtocol prot)
        {
            ((IDevice)prot).SetParam(ProtParams[0].ParamName, HttpListenPort);
        }
    }
}
