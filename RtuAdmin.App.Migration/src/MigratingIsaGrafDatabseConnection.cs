/*
 * Opens an ISaGRAF module MDB through OLE DB to find and rename its DNP3 symbols.
 * GetDnp3SymbolsRows first calls GetIoDataTypeList for the type ids of IOPOINT_B, IOPOINT_D and
 * IOPOINT_R. It then selects the symbols whose names start with DNP and whose type is one of those
 * ids. Reads go straight to the connection through DbUtil, while SetSymbolName writes through a
 * DatabaseSession built on the same connection, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration
{
    /// <summary>
    /// Connection and basic operations on the MDB provided by ISaGRAF
    /// </summary>
    public class MigratingIsaGrafDatabseConnection : IDisposable
    {
        private readonly ILogger _logger;

        private readonly DatabaseSession _session;

        public String RTUName { get; private set; }

        public MigratingIsaGrafDatabseConnection(string connectionString, String rtuName, ILogger logger)
        {
            RTUName = rtuName;
            _logger = logger;

            // The connection is created closed; Open and Close toggle it without touching the
            // session.
            OleDbConnection = new OleDbConnection(connectionString);
            _session = new DatabaseSession(OleDbConnection, _logger);
        }

        public string GetIoDataTypeList()
        {
            // Builds the comma-separated id text for the IN clause of GetDnp3SymbolsRows, so ids 3
            // and 7 give "3,7".
            DataRowCollection ioPointRows = DbUtil.GetRows("SELECT Name, RefDefType FROM [Sorted definition type] where Name in ('IOPOINT_B', 'IOPOINT_D', 'IOPOINT_R')", OleDbConnection);

            List<string> ids = new List<string>();

            foreach (DataRow ioPointRow in ioPointRows)
            {
                // The cast requires RefDefType to come back as a 32-bit integer.
                ids.Add(((int)ioPointRow["RefDefType"]).ToString());
            }

            return string.Join(",", ids.ToArray());
        }

        public DataRowCollection GetDnp3SymbolsRows()
        {
            string idList = GetIoDataTypeList();

            return DbUtil.GetRows(string.Format(@"SELECT Symbols.RefSymbols, Symbols.Name FROM Symbols 
                                              WHERE Symbols.Name LIKE 'DNP%' AND Symbols.RefDefType IN ({0})", idList), OleDbConnection);
        }

        public OleDbConnection OleDbConnection { get; private set; }

        public void Dispose()
        {
            _session.Dispose();
        }

        public void Open()
        {
            OleDbConnection.Open();
        }

        public void Close()
        {
            OleDbConnection.Close();
        }

        public void SetSymbolName(int symbolId, string newName)
        {
            _logger.Debug("Setting symbol name to '{0}'", newName);
            // Doubling single quotes keeps the name a single SQL literal, so O'Neil becomes
            // O''Neil; a null name is written as an empty name.
            string escapedName = (newName ?? string.Empty).Replace("'", "''");
            _session.DoCommand(string.Format("UPDATE Symbols SET Name='{0}' WHERE RefSymbols={1}", escapedName, symbolId));
        }
    }
}
