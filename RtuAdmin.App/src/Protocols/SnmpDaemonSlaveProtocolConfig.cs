/*
 * Holds the public and private SNMP community strings, which start as "public" and "private". Load
 * reads them from an IProtocol, Store writes them back under the same parameter names, and
 * GetConfigText turns them into config lines.
 */
using System.Text;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
	public class SnmpDaemonSlaveProtocolConfig : ProtocolConfig
	{
		public string CommunityPrivate;
		public string CommunityPublic;

		public SnmpDaemonSlaveProtocolConfig() {
			ProtParams = new ProtocolParam[2];
			CommunityPublic = "public";
			CommunityPrivate = "private";
			ProtParams[0] = new ProtocolParam("community_public", CommunityPublic, "");
			ProtParams[1] = new ProtocolParam("community_private", CommunityPrivate, "");
		}

		public override string GetConfigText(Rtu rtu, int processorId, object generic) {
			var sb = new StringBuilder();
			// The arguments are ignored and the index 11 is fixed, so with the starting values the
			// first line after the header reads protocol[11].community_public = public.
			string basestr = "protocol[" + 11 + "].";
			string line;
			sb.Append("#SNMP Daemon(Slave) Configuration\n");
			line = basestr + "community_public = " + CommunityPublic + "\n";
			sb.Append(line);
			line = basestr + "community_private = " + CommunityPrivate + "\n";
			sb.Append(line);
			sb.Append("\n");
			return sb.ToString();
		}

		public override void Load(IProtocol prot) {
			// Index 0 is the public parameter and index 1 the private one, as set in the
			// constructor. A null or empty value falls back to that parameter's default.
			CommunityPublic = prot.GetParam(ProtParams[0].ParamName);
			if (CommunityPublic == null || CommunityPublic.Length == 0)
				CommunityPublic = (string) ProtParams[0].DefaultValue;
			CommunityPrivate = prot.GetParam(ProtParams[1].ParamName);
			if (CommunityPrivate == null || CommunityPrivate.Length == 0)
				CommunityPrivate = (string) ProtParams[1].DefaultValue;
		}

		public override void Store(IProtocol prot) {
			prot.SetParam(ProtParams[0].ParamName, CommunityPublic);
			prot.SetParam(ProtParams[1].ParamName, CommunityPrivate);
		}
	}
}
