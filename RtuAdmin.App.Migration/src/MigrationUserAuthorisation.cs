/*
 * Decides whether a project may be opened by reading the application version that last saved it
 * and passing that to VersionChecker with this program's name and version. It also reports whether
 * the project holds any G30 RTU. Each call opens its own short-lived MigratingProjectConnection on
 * the project path and disposes it before returning.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration
{
    public class MigrationUserAuthorisation : IAuthoriser< string >
    {
        readonly string _programName;
        readonly string _programVersion;
        readonly IOwningWindow _parent;
        readonly ILogger _logger;

        public MigrationUserAuthorisation( string programName, string programVersion, IOwningWindow parent, ILogger logger )
        {
            _programName = programName;
            _programVersion = programVersion;
            _parent = parent;
            _logger = logger;
        }

        /// <summary>
        /// Returns false, with an info log, only when VersionChecker.Check declines. A missing or
        /// duplicated Version row throws out of GetSavedByVersion instead.
        /// </summary>
        public bool Allow( string projectPath )
        {
            AppVersion savedByVersion;
            using ( var conn = new MigratingProjectConnection( projectPath, _logger ) )
            {
                conn.Open();
                savedByVersion = conn.GetSavedByVersion();
                conn.Close();
            }
            var versionChecker = new VersionChecker( _programName, savedByVersion.ToString(), _programVersion, _parent );
            if ( !versionChecker.Check() )
            {
                _logger.Info( "Abort opening project '{0}'.", projectPath );
                return false;
            }
            return true;
        }

        public bool ContainsG30( string projectPath )
        {
            bool containsG30 = false;
            using ( var conn = new MigratingProjectConnection( projectPath, _logger ) )
            {
                conn.Open();
                containsG30 = conn.ContainsG30();
                conn.Close();
            }
            return containsG30;
        }
    }
}
