// Stand-in for the Jet OLE DB engine (Microsoft.Jet.OLEDB.4.0), compiled into RtuAdmin only off
// Windows: writes an adapter's missing INSERT, UPDATE and DELETE commands from its SELECT, with ?
// markers as Jet takes them.
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder()
        {
        }

        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        public new OleDbDataAdapter DataAdapter
        {
            get { return (OleDbDataAdapter) base.DataAdapter; }
            set { base.DataAdapter = value; }
        }

        public new OleDbCommand GetInsertCommand()
        {
            return (OleDbCommand) base.GetInsertCommand();
        }

        public new OleDbCommand GetUpdateCommand()
        {
            return (OleDbCommand) base.GetUpdateCommand();
        }

        public new OleDbCommand GetDeleteCommand()
        {
            return (OleDbCommand) base.GetDeleteCommand();
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return "?";
        }

        /// <summary>
        /// Called before the builder takes the adapter on and again when it lets it go.
        /// </summary>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            if (adapter == base.DataAdapter)
            {
                ((OleDbDataAdapter) adapter).RowUpdating -= OleDbRowUpdatingHandler;
            }
            else
            {
                ((OleDbDataAdapter) adapter).RowUpdating += OleDbRowUpdatingHandler;
            }
        }

        private void OleDbRowUpdatingHandler(object sender, OleDbRowUpdatingEventArgs e)
        {
            RowUpdatingHandler(e);
        }
    }
}
