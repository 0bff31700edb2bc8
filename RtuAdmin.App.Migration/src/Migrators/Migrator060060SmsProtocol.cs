/*
 * Migration step to schema 6.0.60 that inserts an SMS protocol allowed on the Network and
 * ControlNet port categories. It then attaches that protocol to the CP-30 and MC-31 components.
 * The logger argument is not stored.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator060060SmsProtocol : IDatabaseMigrator
    {
        public Migrator060060SmsProtocol(ILogger logger)
        {
        }

        public string Description
        {
            get { return "Add SMS protocol."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            // Adds SMS protocol to CP30 & MC31
            var pe = new ProtocolEditor(conn, RtuProtocolType.SMS);
            // The protocol is inserted through an editor bound to RtuProtocolType.SMS, and only
            // afterwards attached to the components.
            pe.InsertNewProtocol("SMS", "SMS Protocol",
                PortCategory.Network			// Network
              , PortCategory.ControlNet);		// CONTROLNET

            pe.AddProtocolToComponent("CP-30");
            pe.AddProtocolToComponent("MC-31");
        }


        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(6, 0, 60); }
        }
    }
}
