/*
 * Holds a protocol's processor id, parameter list and type name, with virtual hooks for loading,
 * storing and producing configuration text, and a helper that reads a number in square brackets
 * from a key.
 */
using System;
using RtuAdmin.App.Framework;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolConfig
    {
        public int ProcessorId;
        public ProtocolParam[] ProtParams;
        public string ProtocolType;

        public virtual string GetConfigText(Rtu rtu, int processorId, object generic)
        {
            string s = "";
            return s;
        }

        /// <summary>
        /// Returns the integer between the first [ and the first ], or -99999 when there is no such
        /// pair, the brackets are empty or the text is not an integer. For example, Param[12] gives
        /// b = 6 and e = 8, so the substring 12 parses to 12.
        /// </summary>
        public static int GetKeyNum(String key)
        {
            var num = -99999;
            
            var b = key.IndexOf("[")+1; 
            var e = key.IndexOf("]");

            if (b>0 && e>b)
            {
                var n = key.Substring(b, e - b);

                int n1;
                bool f = int.TryParse(n,out n1);
                if (f)
                {
                    num = n1;
                }
            }
            return num;
        }

        public virtual void Load(IProtocol prot) { }

        public virtual void Store(IProtocol prot) { }

        public virtual void StoreDefaults(IProtocol prot)
        {
            // With no parameter list, nothing is written.
            if (ProtParams == null)
            {
                return;
            }

            // Writes each parameter's default value to the protocol in array order.
            for (int i = 0; i < ProtParams.Length; i++)
            {
                prot.SetParam(ProtParams[i].ParamName, ProtParams[i].DefaultValue);
            }
        }
    }
}
