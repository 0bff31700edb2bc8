using System;
using System.Data;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// ProtocolEditor helps create and modify protocol definitions in <see cref="IDatabaseMigrator"/>s.
    /// </summary>
    public class ProtocolEditor
    {
        private readonly MigratingProjectConnection _conn;
        private readonly RtuProtocolType _protocolType;

        public ProtocolEditor(MigratingProjectConnection conn, RtuProtocolType protocolType)
        {
            _conn = conn;
            _protocolType = protocolType;
        }

        /// <summary>
        /// Insert new protocol enabling it to be selected.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="portCategories"></param>
        public void InsertNewProtocol(string name, string description, params PortCategory[] portCategories)
        {
            var categories = PortCategoryMask.From(portCategories);
            // Single quotes in the text are doubled before being placed in the SQL literal. The
            // type code and the mask are numeric.
            _conn.ExecuteSql(string.Format("insert into [ProtocolClass] (ProtocolType, Name, Description, Categories) values ({0}, '{1}', '{2}', {3})",
                (int)_protocolType, EscapeSqlText(name), EscapeSqlText(description), categories));
        }

        /// <summary>
        /// Specify which port categories can have the protocol.
        /// Useful when updating previous protocol entries, eg new protocol type for use on EES ports.
        /// </summary>
        /// <param name="portCategories"></param>
        public void UpdateCategories(params PortCategory[] portCategories)
        {
            var categories = PortCategoryMask.From(portCategories);
            _conn.ExecuteSql(string.Format("update [ProtocolClass] set Categories = {0} where ProtocolType = {1}",
                categories, (int)_protocolType));
        }

        /// <summary>
        /// Adds new protocols to components by protocol class
        /// </summary>
        /// <param name="componentName">Name of the component to find in ComponentClass to modify</param>
        public void AddProtocolToComponent(string componentName)
        {
            // componentName is a LIKE pattern, so % and _ in it act as wildcards.
            var rows = DbUtil.GetRows(
                string.Format("SELECT [Name], [EthProtocolTypes] FROM [ComponentClass] as cc " +
                              "WHERE cc.Name LIKE '{0}'", EscapeSqlText(componentName)), _conn.OleDbConnection);
            foreach (DataRow row in rows)
            {
                var oldProtocols = (string)row["EthProtocolTypes"];
                var name = (string)row["Name"];
                // Appends ",type" to the existing list without checking for duplicates. Running it
                // twice adds the type twice.
                _conn.ExecuteSql(string.Format("UPDATE [ComponentClass] SET [EthProtocolTypes] = '{0},{1}' WHERE Name = '{2}'",
                    EscapeSqlText(oldProtocols), (int)_protocolType, EscapeSqlText(name)));
            }
        }

        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
