using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Allows CP30, MC31 to use NTP protocol on Ethernet and Wiz5 but not Wiz3 protocol
    /// </summary>

    public class Migrator060070AllowNtpProtocolOnCp30Mc31EthernetWiz5 : IDatabaseMigrator
    {
        /// <summary>
        /// The wording of this description is what users see in the migration list, so keep it
        /// readable.
        /// </summary>
        public string Description
        {
            get { return "Allow NTP protocol on CP30, MC31 on Ethernet and Wiz5 but not Wiz3 (T,A) ports"; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            // The editor is bound to NTP, so every call below acts only on that protocol.
            var pe = new ProtocolEditor(conn, RtuProtocolType.NTP);

            pe.AddProtocolToComponent("CP-30");
            pe.AddProtocolToComponent("MC-31");

            // Updates protocol categories (leave as is - merely to emphasis specific protocol allowance we're dealing with)
            pe.UpdateCategories(PortCategory.Network		// Network
			                  , PortCategory.ControlNet);	// CONTROLNET
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(6, 0, 70); }
        }
    }
}
