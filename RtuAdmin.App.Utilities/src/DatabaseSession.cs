using System.Data;
using System.Data.OleDb;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Runs queries and commands on one OLE DB connection, opening it for a call when it is
    /// closed; disposing the session closes and disposes the connection.
    /// </summary>
    public class DatabaseSession : IDatabaseSession
    {
        private readonly OleDbConnection _connection;
        private readonly ILogger _logger;

        public DatabaseSession(OleDbConnection connection, ILogger logger)
        {
            _connection = connection;
            _logger = logger;
        }

        public bool TableExists(string tableName)
        {
            return DbUtil.TableExists(_connection, tableName);
        }

        public int DoCommand(string sql)
        {
            _logger.Debug("Command: {0}", sql);
            return DbUtil.DoCommand(sql, _connection);
        }

        public DataRowCollection GetRows(string sql)
        {
            _logger.Debug("Query: {0}", sql);
            return DbUtil.GetRows(sql, _connection);
        }

        public void Dispose()
        {
            _connection.Close();
            _connection.Dispose();
        }
    }
}
