/*
 * Holds the VRRP settings of one protocol instance, loads and stores them by parameter name
 * through IProtocol, and renders them as configuration text. The constructor builds ProtParams
 * from the fields' initial values. Load and Store address those entries by index 0 to 3, so the
 * order id, priority, interval, address must stay the same in all three. GetConfigText writes the
 * current field values under the fixed prefix protocol[26].
 */
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
    public class VrrpProtocolConfig : ProtocolConfig
    {
        public uint Interval = 1;

        public uint Priority = 100;

        public string VirtualIpAddress = "192.168.0.254";

        public uint VirtualRouterId = 1;

        /// <summary>
        /// The values passed here are whatever the fields hold at construction. Load casts
        /// DefaultValue of entries 0 to 2 to uint and entry 3 to string, so these entries must keep
        /// those types.
        /// </summary>
        public VrrpProtocolConfig()
        {
            ProtParams = new RtuAdmin.Framework.Protocols.ProtocolParam[4];
            ProtParams[0] = new RtuAdmin.Framework.Protocols.ProtocolParam("id", VirtualRouterId, "");
            ProtParams[1] = new RtuAdmin.Framework.Protocols.ProtocolParam("priority", Priority, "");
            ProtParams[2] = new RtuAdmin.Framework.Protocols.ProtocolParam("interval", Interval, "");
            ProtParams[3] = new RtuAdmin.Framework.Protocols.ProtocolParam("address", VirtualIpAddress, "");
        }
        /// <summary>
        /// Only the four fields feed the text. With the initial values one line reads
        /// "protocol[26].priority = 100", and a blank line closes the block.
        /// </summary>
        public override string GetConfigText(Rtu rtu, int processorId, object generic)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            string text = "protocol[" + 26 + "].";
            stringBuilder.Append("#VRRP Configuration\n");
            string value = text + "id = " + VirtualRouterId + "\n";
            stringBuilder.Append(value);
            value = text + "priority = " + Priority + "\n";
            stringBuilder.Append(value);
            value = text + "interval = " + Interval + "\n";
            stringBuilder.Append(value);
            value = text + "address = " + VirtualIpAddress + "\n";
            stringBuilder.Append(value);
            stringBuilder.Append("\n");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Each field receives its entry's DefaultValue as the fallback passed to the protocol when
        /// the parameter is read.
        /// </summary>
        public override void Load(IProtocol prot)
        {
            VirtualRouterId = prot.GetUintParam(ProtParams[0].ParamName, (uint)ProtParams[0].DefaultValue);
            Priority = prot.GetUintParam(ProtParams[1].ParamName, (uint)ProtParams[1].DefaultValue);
            Interval = prot.GetUintParam(ProtParams[2].ParamName, (uint)ProtParams[2].DefaultValue);
            VirtualIpAddress = prot.GetParam(ProtParams[3].ParamName, (string)ProtParams[3].DefaultValue);
        }

        /// <summary>
        /// Writes the current field values under the same parameter names that Load reads, so a
        /// Store followed by a Load round-trips them.
        /// </summary>
        public override void Store(IProtocol prot)
        {
            prot.SetParam(ProtParams[0].ParamName, VirtualRouterId);
            prot.SetParam(ProtParams[1].ParamName, Priority);
            prot.SetParam(ProtParams[2].ParamName, Interval);
            prot.SetParam(ProtParams[3].ParamName, VirtualIpAddress);
        }
    }
}
