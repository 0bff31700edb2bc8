/*
 * Writes command fields into request text. The adapter compares the returned count with the
 * command's field count.
 */
using System.Collections.Generic;
using System.Text;


namespace RtuAdmin.Framework.Protocol.DCP
{
    public interface IDcpTextFormatter
    {
        int AppendFormat(IEnumerable<object> fields, StringBuilder dest);
        void AppendDelimiter(StringBuilder commandText);
    }
}
