/*
 * Stops migration of a project saved by an application version the caller does not accept. Migrate
 * reads the saved-by version through the connection only when fromVersion equals 0.0.0, then
 * passes it to the supplied predicate. A project already at a later schema version passes without
 * any database read. ToVersion reports 0.1.0.
 */
using System;
using RtuAdmin.App.Migration.Exceptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator000100SupportedVersionCheck : IDatabaseMigrator
    {
        /// <summary>
        /// The caller decides which saved-by versions are accepted; this class keeps no list of its
        /// own.
        /// </summary>
        readonly Func< AppVersion, bool > _supportedVersionPredicate;

        public Migrator000100SupportedVersionCheck( 
            Func< AppVersion, bool > supportedVersionPredicate, 
            ILogger logger )
        {
            _supportedVersionPredicate = supportedVersionPredicate;
        }

        public string Description
        {
            get
            {
                return "First supported version check.";
            }
        }

        /// <summary>
        /// Only a project with no stored schema version is checked, which GetSchemaVersion reports
        /// as 0.0.0. A rejected version throws RaMigrationNotSupportedException with a four-part
        /// version in the message.
        /// </summary>
        public void Migrate( SchemaVersion fromVersion, MigratingProjectConnection conn )
        {
            var zero = new SchemaVersion(0, 0, 0);
            if (fromVersion.Equals(zero))
            {
                // GetSavedByVersion throws unless ProjectParam holds exactly one Version row, so a
                // missing row fails here before the predicate runs.
                AppVersion version = conn.GetSavedByVersion();
                if (!_supportedVersionPredicate( version ))
                {
                    throw new RaMigrationNotSupportedException( string.Format( "Cannot open a version {0} project.", version.ToString( 4 ) ) );
                }
            }
        }

        public SchemaVersion ToVersion
        {
            get
            {
                return new SchemaVersion( 0, 1, 0 );
            }
        }
    }
}
