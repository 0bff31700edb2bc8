using System.Data;

namespace Zalnemex.Utilities
{
    public static class DataRowExtensions
    {
        /// <summary>
        /// Sets the value of the named column of the row.
        /// </summary>
        public static void SetRow(this DataRow row, string column, object value)
        {
            row[column] = value;
        }
    }
}
