/*
 * Migration step to schema 6.1.20 that inserts an HTTP protocol allowed on the Network and
 * ControlNet port categories. It then attaches that protocol to the CP-30 component only.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator060120HttpProtocol : IDatabaseMigrator
    {
        public Migrator060120HttpProtocol(ILogger logger)
        {
        }

        public string Description
        {
            get { return "Add HTTP protocol."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            // Adds HTTP protocol to CP30
            var pe = new ProtocolEditor(conn, RtuProtocolType.HTTP);
            // Follows the same pattern as the SMS step: the protocol is inserted on the editor
            // bound to RtuProtocolType.HTTP, then attached.
            pe.InsertNewProtocol("HTTP", "HTTP Protocol",
                PortCategory.Network			// Network
              , PortCategory.ControlNet);		// CONTROLNET

            pe.AddProtocolToComponent("CP-30");
        }


        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(6, 1, 20); }
        }
    }
}
