/*
 * Schema step to 4.0.0 that caps the bufferDepth parameter of every DNP3 protocol (protocol type
 * 8) at 100000. It reads every bufferDepth row and handles only the values above the cap. For each
 * of those it reports a warning with the RTU name and rewrites the stored value. Values at or
 * below the cap are left untouched.
 */
using System.Data;
using System.Data.OleDb;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator040000Dnp3EventBufferLimit : IDatabaseMigrator
    {
        private const int EventBufferLimit = 100000;

        private readonly IReport _report;
        private readonly ILogger _logger;

        public Migrator040000Dnp3EventBufferLimit(IReport report, ILogger logger)
        {
            _report = report;
            _logger = logger.GetChild("040000");
        }

        public string Description
        {
            get { return "DNP3 event buffer depth limit."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            var rows = DbUtil.GetRows("SELECT * FROM [Protocol] as p INNER JOIN [ProtocolParam] as pp on pp.ID = p.ProtocolId " +
                "WHERE p.ProtocolType = 8 AND pp.Name = 'bufferDepth'", conn.OleDbConnection);
            foreach (DataRow row in rows)
            {
                // Val is stored as text. A non-numeric value throws out of Migrate, and the
                // controller then records the exception on the report.
                var currentValue = int.Parse((string)row["Val"]);
                if (currentValue > EventBufferLimit)
                {
                    var rtuName = conn.GetRtuName((int)row["RTUID"]);
                    _report.Warn("On RTU '{0}', limited DNP3 event buffer to {1} entries. Was {2} entries.", rtuName, EventBufferLimit, currentValue);
                    // ProtocolParam rows are keyed by the joined ProtocolID, so the update touches
                    // only this protocol's bufferDepth. For example, 150000 becomes 100000.
                    var id = (int)row["ProtocolID"];
                    using (var cmd = new OleDbCommand
                    {
                        CommandType = CommandType.Text,
                        Connection = conn.OleDbConnection,
                        CommandText = string.Format("UPDATE [ProtocolParam] SET [Val] = '{0}' WHERE ID = {1} AND Name = 'bufferDepth'", EventBufferLimit, id)
                    })
                        cmd.ExecuteNonQuery();
                }
            }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(4, 0, 0); }
        }
    }
}
