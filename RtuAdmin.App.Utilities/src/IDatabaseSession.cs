using System;
using System.Data;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// An open connection to one Access database file; disposing it closes the connection.
    /// </summary>
    public interface IDatabaseSession : IDisposable
    {
        bool TableExists(string tableName);

        int DoCommand(string sql);

        DataRowCollection GetRows(string sql);
    }
}
