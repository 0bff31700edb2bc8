using System;
using System.IO;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Migration.Migrators;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration
{
    /// <summary>
    /// Applies every migrator newer than the project's schema version in order and records each
    /// version as it goes.
    /// </summary>
    public class DatabaseMigrationController
    {
        private readonly string _dbPath;
        private readonly string _defaultProjectPath;
        private readonly ILogger _logger;
        private readonly string _projectDbFileName;
        private readonly IReport _report;
        private readonly MigratorCollection _migrators;

        public DatabaseMigrationController(string dbPath, string defaultProjectPath, string projectDbFileName, IReport report, ILogger logger)
        {
            _dbPath = dbPath;
            _defaultProjectPath = defaultProjectPath;
            _projectDbFileName = projectDbFileName;
            _report = report;
            _logger = logger.GetChild("Migration");
            _migrators = new MigratorCollection(Path.GetDirectoryName(_dbPath), _defaultProjectPath, _projectDbFileName, report, _logger.GetChild("Migrators"));
        }

        public SchemaVersion GetSchemaVersion()
        {
            SchemaVersion schemaVersion;
            using (var conn = new MigratingProjectConnection(_dbPath, _logger))
            {
                conn.Open();
                schemaVersion = conn.GetSchemaVersion();
                conn.Close();
            }
            return schemaVersion;
        }

        /// <summary>Does the project require migration.</summary>
        /// <returns>True iff yes it does.</returns>
        public bool RequiresMigration()
        {
            // True when the stored schema version is older than the newest migrator's version.
            return GetSchemaVersion() < _migrators.CurrentSchemaVersion;
        }

        /// <summary>
        /// Migrates the project to the latest version of the document (schema) and
        /// registers this version of the schema in the database.
        /// </summary>
        public void Migrate()
        {
            var cursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                FlushDownloadFolder();

                // A project folder ending in "cut New Project" switches to trace logging and
                // suppresses the per-step log lines.
                var isTest = Path.GetDirectoryName(_dbPath).EndsWith("cut New Project");
                var logLevel = isTest ? NLog.LogLevel.Trace : NLog.LogLevel.Debug;

                // open the database with a migrating database connection
                using (var migratingDbConn = new MigratingProjectConnection(_dbPath, _logger))
                {
                    migratingDbConn.Open();
                    try
                    {
                        //get application version that originally saved the project
                        var projectSavedByVersion = migratingDbConn.GetSavedByVersion();

                        // get the document version that the project is in 
                        var projectSchemaVersion = migratingDbConn.GetSchemaVersion();

                        _logger.Log(logLevel, "Migrating project '{0}'. Last saved by application version {1}. Schema version is {2}.", _dbPath, projectSavedByVersion, projectSchemaVersion);

                        bool atLeastOneMigratorRan = false;

                        // run through migration objects until a migration object's version number is the same as the project version, or the migrator runs out of migration steps
                        foreach (var migrator in _migrators)
                        {
                            // Steps at or below the current version are skipped, so a rerun
                            // resumes after the last recorded version.
                            if (migrator.ToVersion <= projectSchemaVersion) continue;
                            if (!isTest)
                            {
                                _logger.Log(logLevel, "Migrating from {0} to {1} - {2}", projectSchemaVersion.ToString(3), migrator.ToVersion.ToString(3), migrator.Description);
                            }
                            migrator.Migrate(projectSchemaVersion, migratingDbConn);
                            atLeastOneMigratorRan = true;

                            // The version is saved only after a step finishes without report
                            // errors. An aborting step leaves the version at the previous step,
                            // and the completion hook is skipped.
                            if (_report.Errors.Length > 0)
                            {
                                _logger.Error("Error during migration. Aborting migration.");
                                atLeastOneMigratorRan = false;
                                break;
                            }
                            projectSchemaVersion = migrator.ToVersion;
                            migratingDbConn.SetSchemaVersion(projectSchemaVersion);
                        }
                        if (atLeastOneMigratorRan)
                            _migrators.AtLeastOneMigratorRan(projectSchemaVersion, migratingDbConn);
                    }
                    finally
                    {
                        migratingDbConn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _report.ErrorException("Exception while migrating the database.", ex);
                // The exception is recorded in the report and then rethrown. The cursor is
                // restored in every case.
                throw;
            }
            finally
            {
                Cursor.Current = cursor;
            }
        }

        /// <summary>
        /// Delete old files so that a full download takes place when downloading to an RTU.
        /// Without this, any file that did not change would not be downloaded to the RTU,
        /// leaving the RTU in an incompatible configuration state.
        /// </summary>
        private void FlushDownloadFolder()
        {
            // A failed deletion only produces a warning, because migration can go on if the user
            // rebuilds before downloading.
            try
            {
                var folder = Path.Combine(Path.GetDirectoryName(_dbPath), "download");
                if (Directory.Exists(folder))
                {
                    _logger.Debug("Flushing download files '{0}'.", folder);
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception ex)
            {
                _logger.WarnException("Exception while flushing download files folder.", ex);
                _report.Warn("There was an error deleting old download/build files. Be sure to rebuild before downloading to any RTU.");
            }
        }

        public void UpdateLastSavedByVersion(AppVersion appVersion)
        {
            using (var migratingDbConn = new MigratingProjectConnection(_dbPath, _logger))
            {
                migratingDbConn.Open();
                var lastSavedByVersion = migratingDbConn.GetSavedByVersion();
                // The saved-by version only moves forward. A newer saved version is kept and only
                // logged.
                if (lastSavedByVersion < appVersion)
                {
                    migratingDbConn.SetSavedByVersion(appVersion);
                }
                else if (lastSavedByVersion > appVersion)
                {
                    _logger.Warn("Opening project is older version of application");
                }
                migratingDbConn.Close();
            }
        }
    }
}
