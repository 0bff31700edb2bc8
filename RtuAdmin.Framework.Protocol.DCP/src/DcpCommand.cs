using System.Collections.Generic;

namespace RtuAdmin.Framework.Protocol.DCP
{
    /// <summary>
    /// A DCP command as its list of fields; the first field is the session id.
    /// </summary>
    public class DcpCommand
    {
        public DcpCommand(IEnumerable<object> fields)
        {
            Fields = fields;
        }

        public IEnumerable<object> Fields { get; private set; }
    }
}
