/*
 * Builds the Network Time Protocol section of an RTU's config text and copies its update interval
 * to and from an IProtocol. The RTU constructor builds a RouteList, wraps it in an
 * NtpAddressesFinder and passes that on; the other public constructor takes any
 * INtpAddressesFinder directly. GetConfigText asks that finder for the time server's RTU address
 * and server address for the given processor.
 */
using System.Text;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Routes;

namespace RtuAdmin.App.Protocols
{
	public class NtpProtocolConfig : ProtocolConfig
	{
		private readonly INtpAddressesFinder _ntpAddressesFinder;
		public int Interval;

		public NtpProtocolConfig(Rtu rtu, ILogger logger)
			: this(new RouteList(rtu.Project, rtu, logger))
		{
		}

		private NtpProtocolConfig(RouteList routeList)
			: this(new NtpAddressesFinder(routeList))
		{
		}

		public NtpProtocolConfig(INtpAddressesFinder ntpAddressesFinder)
		{
			_ntpAddressesFinder = ntpAddressesFinder;
			ProtParams = new RtuAdmin.Framework.Protocols.ProtocolParam[1];
			// Defaults to 600 seconds; this value also becomes the parameter default that Load
			// falls back to when the protocol has no stored interval.
			Interval = 600;
			ProtParams[0] = new RtuAdmin.Framework.Protocols.ProtocolParam("interval", Interval, "Interval in seconds between updates");
		}

		public override string GetConfigText(Rtu rtu, int processorId, object generic)
		{
		    var b = new StringBuilder();
			var pre = "protocol[" + 254 + "].";
			b.Append("#Network Time Protocol Configuration\n");
			var interval = pre + "interval = " + Interval + "\n";
			b.Append(interval);

			var ntpAddresses = _ntpAddressesFinder.Find(processorId);
			b.Append(pre + "serverRtuAddr = " + ntpAddresses.Target + "\n");
			b.Append(pre + "server = " + ntpAddresses.Address + "\n");

			b.Append("\n");
			return b.ToString();
		}

		public override void Load(RtuAdmin.Framework.Protocols.IProtocol prot)
		{
			Interval = prot.GetIntParam(ProtParams[0].ParamName, (int)ProtParams[0].DefaultValue);
		}

		public override void Store(RtuAdmin.Framework.Protocols.IProtocol prot)
		{
			prot.SetIntParam(ProtParams[0].ParamName, Interval);
		}
	}
}
