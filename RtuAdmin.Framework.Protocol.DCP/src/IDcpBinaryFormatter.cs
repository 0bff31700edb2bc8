/*
 * Encodes command fields, and separately a delimiter, as bytes appended to a list.
 */
using System.Collections.Generic;


namespace RtuAdmin.Framework.Protocol.DCP
{
    public interface IDcpBinaryFormatter
    {
        int AppendFormat(IEnumerable<object> fields, List<byte> dest);
        void AppendDelimiter(IList<byte> dest);
    }
}
