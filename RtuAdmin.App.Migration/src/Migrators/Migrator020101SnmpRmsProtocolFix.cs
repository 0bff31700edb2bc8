/*
 * Schema 2.1.1 step that overwrites the EthProtocolTypes list in ComponentClass for the row named
 * CP-30 and for every row whose name starts with G30. The CP-30 list includes 20 and the G30 list
 * does not.
 */
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator020101SnmpRmsProtocolFix : IDatabaseMigrator
    {
        readonly ILogger _logger;

        public Migrator020101SnmpRmsProtocolFix( ILogger logger )
        {
            ToVersion = new SchemaVersion( 2, 1, 1 );
            // The child logger is named with the zero-padded version, so 2.1.1 gives 020101.
            _logger = logger.GetChild( string.Format( "{0:00}{1:00}{2:00}", ToVersion.Major, ToVersion.Minor, ToVersion.Revision ) );
        }

        public string Description
        {
            get
            {
                return "Make SNMP RMS protocol available on selected ethernet ports.";
            }
        }

        public void Migrate( SchemaVersion fromVersion, MigratingProjectConnection conn )
        {
            conn.ExecuteSql( @"UPDATE [ComponentClass] SET [EthProtocolTypes] = '1,8,10,11,12,16,20' WHERE Name =    'CP-30'" );
            conn.ExecuteSql( @"UPDATE [ComponentClass] SET [EthProtocolTypes] = '1,8,10,11,12,16' WHERE Name LIKE 'G30%'" );
        }

        public SchemaVersion ToVersion { get; private set; }
    }
}
