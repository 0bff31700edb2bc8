using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Every migration step, listed in the order of the schema versions they migrate to.
    /// </summary>
    public class MigratorCollection : IEnumerable<IDatabaseMigrator>
    {
        private readonly ILogger _logger;
        private readonly IDatabaseMigrator[] _migrators;
        private readonly string _projectPath;

        public MigratorCollection(string projectPath, string defaultProjectPath, string projectDbFileName, IReport report, ILogger logger)
        {
            _projectPath = projectPath;
            _logger = logger;
            _migrators = new IDatabaseMigrator[]
                {
                    // No lowest supported version is named, so every saved-by version is accepted.
                    new Migrator000100SupportedVersionCheck(version => true, logger),
                    new Migrator000210OptionCardsAndProtocols(logger),
                    new Migrator000220Schema(defaultProjectPath, projectDbFileName, logger),
                    new Migrator000230ResizeNameColumns(defaultProjectPath, projectDbFileName),
                    new Migrator000250Schema(),
                    new Migrator000400RtuISaGRAFDirectoriesCheck(projectPath, report, logger),
                    new Migrator000410ModuleISaGRAFDirectoriesCheck(projectPath, report, logger),
                    new Migrator000450IsaGrafCleanDnp3SymbolNames(projectPath, report, logger),
                    new Migrator000510Dnp3BoSwapLatchPulseParameters(projectPath, report, logger),
                    new Migrator000520Dnp3ChannelOffsetFormat(projectPath, report, logger),
                    new Migrator000530Dnp3InsertRefDefType(projectPath, report, logger),
                    new Migrator000540Dnp3NoMappingCleaning(projectPath, report, logger),
                    new Migrator000600Dnp3BoTripCloseMapping(projectPath, report, logger),
                    new Migrator000602Dnp3TripCloseExclusiveToLatchPulseParametersParameters(projectPath, report, logger),
                    new Migrator000610Dnp3FixOffset(projectPath, report, logger),
                    new Migrator000615Dnp3AoControlActions(projectPath, report, logger),
                    new Migrator010100AddProjectHistoryTable(projectPath, logger),
                    new Migrator020101SnmpRmsProtocolFix(logger),
                    new Migrator020300RtuISaGRAFDirectoriesCheck(projectPath, report, logger),
                    new Migrator020310ModuleISaGRAFDirectoriesCheck(projectPath, report, logger),
                    new Migrator030100PortClassSchema(defaultProjectPath, projectDbFileName, logger),
                    new Migrator030200Dnp3InsertRefDefType(projectPath, report, logger),
                    new Migrator030400Dnp3Variations(projectPath, report, logger),
                    new Migrator030600Dnp3InsertRefDefType(projectPath, report, logger),
                    new Migrator040000Dnp3EventBufferLimit(report, logger),
                    new Migrator040200PassThruTerminalServerProtocol(logger),
                    new Migrator040210AddDefaultGroup(logger),
                    new Migrator040500Dnp3Defaults(projectPath, report, logger),
                    new Migrator050000Security(projectPath, report, logger),
                    new Migrator050020LastBackup(),
                    new Migrator050030LimitRtuEventLogSize(report, logger),
                    new Migrator050055AddCardSlotToPorts(),
                    new Migrator060000AddEntityFile(projectPath, report, logger),
                    new Migrator060060SmsProtocol(logger),
                    new Migrator060070AllowNtpProtocolOnCp30Mc31EthernetWiz5(),
                    new Migrator060080MoveNtpServerAddressToNewRoute(report, logger),
                    new Migrator060100FailWhenProjectHasG30Component(report),
                    new Migrator060120HttpProtocol(logger)
                };
        }

        /// <summary>
        /// The schema version of the newest migrator.
        /// </summary>
        public SchemaVersion CurrentSchemaVersion => _migrators.Last().ToVersion;

        /// <summary>
        /// Records the migration in the history table of every ISaGRAF module project.
        /// </summary>
        public void AtLeastOneMigratorRan(SchemaVersion schemaVersion, MigratingProjectConnection conn)
        {
            new RecordAnyMigrationInIsaGrafProjectHistoryTables(_projectPath, _logger, schemaVersion).Migrate(schemaVersion, conn);
        }

        public IEnumerator<IDatabaseMigrator> GetEnumerator() => ((IEnumerable<IDatabaseMigrator>) _migrators).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
