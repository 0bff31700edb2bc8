using System;

namespace RtuAdmin.Framework.Protocol.DCP
{
    /// <summary>
    /// Base for DCP protocol errors.
    /// </summary>
    public class DcpProtocolException : Exception
    {
        public DcpProtocolException(string message) : base(message)
        {
        }
    }
}
