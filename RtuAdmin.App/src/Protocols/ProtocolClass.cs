/*
 * Finds the row in a protocol-class table whose ProtocolType column matches a given type, using
 * its integer code.
 */
using System.Data;
using System.Windows.Forms;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolClass
    {

        private readonly DataTable _dtProtClass;

        public ProtocolClass(DataTable dtProtClass)
        {
            _dtProtClass = dtProtClass;
        }

        public DataTable dtProtClass
        {
            get { return _dtProtClass; }
        }

        public DataRow GetProtRow(RtuProtocolType ProtType)
        {
            string Expression;
            // The enum is written as its integer code, so a type with code 3 gives the filter
            // "ProtocolType = 3".
            Expression = "ProtocolType = " + (int) ProtType;
            var foundRows = _dtProtClass.Select(Expression);
            if ((foundRows.Length != 0))
            {
                // Only the first match is examined, and null is returned when nothing matches or
                // that row is deleted.
                if (foundRows[0].RowState != DataRowState.Deleted) return foundRows[0];
            }

            return null;
        }
    }
}
