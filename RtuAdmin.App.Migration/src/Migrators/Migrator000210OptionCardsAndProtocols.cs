/*
 * Adds a text EthProtocolTypes column to ComponentClass and fills it per component model, then
 * aligns the Slave bit of each ProtocolClass Categories value with its Any bit. The presence of
 * EthProtocolTypes marks this migration as already run: when the column exists, Migrate returns at
 * once and the Categories step is skipped too. Both steps work directly on conn.OleDbConnection,
 * and the Categories step runs only when ProtocolClass already has a Categories column.
 */
using System.Data;
using System.Data.OleDb;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator000210OptionCardsAndProtocols : IDatabaseMigrator
    {
        /// <summary>
        /// Bit masks inside ProtocolClass.Categories; 128 and 256 are separate bits, so each can be
        /// tested and set on its own.
        /// </summary>
        private const int AnyNodeFlag = 128;
        private const int SlaveNodeFlag = 256;

        private readonly ILogger _logger;

        public Migrator000210OptionCardsAndProtocols(ILogger logger)
        {
            _logger = logger.GetChild("000210");
        }

        public string Description { get { return "Update option cards and protocols."; } }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            var schemaTable = conn.OleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, "ComponentClass", "EthProtocolTypes" });
            if (schemaTable.Rows.Count > 0) return; // Already migrated.

            using (OleDbCommand command = new OleDbCommand())
            {
                command.CommandType = CommandType.Text;
                command.Connection = conn.OleDbConnection;

                // Append EthProtocolTypes column.
                command.CommandText = "ALTER TABLE [ComponentClass] ADD [EthProtocolTypes] text DEFAULT ''";
                command.ExecuteNonQuery();

                // Set EthProtocolTypes values.
                // Clear all values.
                command.CommandText = "UPDATE [ComponentClass] SET [EthProtocolTypes] = ''";
                // Runs before the per-model updates, so every row that matches none of the names
                // below ends with an empty string rather than whatever the ALTER left in it.
                command.ExecuteNonQuery();
                // Add for "CP-30" and "G30".
                command.CommandText = "UPDATE [ComponentClass] SET [EthProtocolTypes] = '1,8,10,11,12,16' WHERE Name =    'CP-30'";
                command.ExecuteNonQuery();
                // LIKE 'G30%' matches every name starting with G30, while CP-30 above needs an
                // exact match; the MC-3% pattern below likewise covers any name starting with
                // MC-3.
                command.CommandText = "UPDATE [ComponentClass] SET [EthProtocolTypes] = '1,8,10,11,12,16' WHERE Name LIKE 'G30%'";
                command.ExecuteNonQuery();
                // Add for "MC-3000" and "MC-3500".
                command.CommandText = "UPDATE [ComponentClass] SET [EthProtocolTypes] = '1,8,16'          WHERE Name LIKE 'MC-3%'";
                command.ExecuteNonQuery();
            }

            // Make the Slave flag of each protocol match its Any flag. An older project has no
            // Categories column yet, so no flags to match; Migrator000220Schema adds the column.
            schemaTable = conn.OleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, "ProtocolClass", "Categories" });
            if (schemaTable.Rows.Count == 0) return;

            var rows = DbUtil.GetRows("SELECT [ProtocolType], [Categories] FROM [ProtocolClass]", conn.OleDbConnection);
            foreach (DataRow row in rows)
            {
                int rowId   = (int)row["ProtocolType"];
                int rowCategories = (int)row["Categories"];
                // Example: Categories 128 (Any only) becomes 128 | 256 = 384, Categories 256
                // (Slave only) becomes 256 & ~256 = 0, and values 0 and 384 are skipped by the
                // check below.
                bool isMaster = (rowCategories & AnyNodeFlag ) != 0;
                bool isSlave  = (rowCategories & SlaveNodeFlag) != 0;
                if (isMaster == isSlave) continue; // Protocol is already correct.
                if (isMaster) rowCategories |=  SlaveNodeFlag;
                else          rowCategories &= ~SlaveNodeFlag;
                DbUtil.DoCommand("UPDATE [ProtocolClass] SET [Categories] = '" + rowCategories.ToString() + "' WHERE [ProtocolType] = " + rowId.ToString(), conn.OleDbConnection);
            }
        }

        public SchemaVersion ToVersion { get { return new SchemaVersion(0, 2, 10); } }
    }
}
