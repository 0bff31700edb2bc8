/*
 * Adds the pass-through terminal server protocol to a project database. It inserts the protocol
 * linked to five port categories, attaches it to components matched by three name strings, and
 * then creates the PortPassThru table.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator040200PassThruTerminalServerProtocol : IDatabaseMigrator
	{
		private const string CommsLibName = "Terminal Server";
		private const string CommsLibDescription = "Pass through Terminal Server Protocol";

		public Migrator040200PassThruTerminalServerProtocol(ILogger logger)
		{
			
		}

		#region IDatabaseMigrator Members

		public string Description
		{
			get { return "DNP3 event buffer depth limit."; }
		}

		public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
		{
			// Terminal, plus the pass-through and Ethernet categories in both directions.
			PortCategory[] portCategoriesToLinkTo = new[]
			                                             {
															 PortCategory.Terminal, 
															 PortCategory.PassThruOut, 
															 PortCategory.EthernetOut, 
															 PortCategory.PassThruIn, 
															 PortCategory.EthernetIn
			                                             };

			var protocol = new ProtocolEditor(conn, RtuProtocolType.PassThruTS);
			protocol.InsertNewProtocol(CommsLibName, CommsLibDescription, portCategoriesToLinkTo);

			protocol.AddProtocolToComponent("CP-30");
			protocol.AddProtocolToComponent("G30%");
			protocol.AddProtocolToComponent("MC-3%");
			AddPortRoutesTable(conn);
		}

		private static void AddPortRoutesTable(MigratingProjectConnection conn)
		{
			// Counter(1,5) makes PortPassThruID an auto-number that starts at 1 and steps by 5.
			// The unique constraint lets each serial port appear in at most one pass-through row.
			conn.ExecuteSql	(
										@"create table PortPassThru  (
    [PortPassThruID] Counter(1,5) not null,
    [EthernetPortID] integer not null, 
    [SerialPortID] integer not null, 
    [BufferTimeMilliseconds] integer not null, 
    [PortNumber] integer not null, 
    [EthernetPortType] integer not null, 
    CONSTRAINT  PortRouteIDPK       PRIMARY KEY (PortPassThruID),
    CONSTRAINT  SerialPortAK1       UNIQUE      (SerialPortID)
  )"
									);
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(4, 2, 0); }
		}

		#endregion
	}
}
