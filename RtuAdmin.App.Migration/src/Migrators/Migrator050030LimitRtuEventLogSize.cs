/*
 * Schema step to 5.0.30 that caps each RTU's EventsMaximum parameter at 100000. It reports a
 * warning for each RTU whose value is reduced. Rows come from joining RTU with RTUParam on the RTU
 * id, so each row is one RTU's setting.
 */
using System.Data;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator050030LimitRtuEventLogSize : IDatabaseMigrator
    {
        private const int RtuEventLogLimit = 100000;

        private readonly IReport _report;
        private readonly ILogger _logger;

        public Migrator050030LimitRtuEventLogSize(IReport report, ILogger logger)
        {
            _report = report;
            // Unlike the other migrators, this one stores the logger without creating a child
            // logger.
            _logger = logger;
        }

        public string Description
        {
            get { return "Limit RTU's event log size."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            var rows = DbUtil.GetRows(
                "SELECT * FROM [RTU] as p INNER JOIN [RTUParam] as param on param.ID = p.RTUID " +
                "WHERE param.Name = 'EventsMaximum'", conn.OleDbConnection);
            foreach (DataRow row in rows)
            {
                // Val is text, so a non-numeric value throws out of Migrate. For example, 250000
                // is written back as 100000, while 80000 is left as it is.
                var currentValue = int.Parse((string)row["Val"]);
                if (currentValue > RtuEventLogLimit)
                {
                    var rtuName = conn.GetRtuName((int)row["RTUID"]);
                    _report.Warn("On RTU '{0}', limited event log to {1} entries. Was {2} entries.", rtuName, RtuEventLogLimit, currentValue);
                    // RTUParam rows are keyed by RTUID, so the update changes only this RTU's
                    // EventsMaximum.
                    var id = (int)row["RTUID"];
                    using (var cmd = new System.Data.OleDb.OleDbCommand
                    {
                        CommandType = System.Data.CommandType.Text,
                        Connection = conn.OleDbConnection,
                        CommandText = string.Format("UPDATE [RTUParam] SET [Val] = '{0}' " +
                                        "WHERE ID = {1} AND Name = 'EventsMaximum'", RtuEventLogLimit, id)
                    })
                        cmd.ExecuteNonQuery();
                }
            }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(5, 0, 30); }
        }
    }
}
