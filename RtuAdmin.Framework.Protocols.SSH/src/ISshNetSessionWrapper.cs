using NLog;
using Renci.SshNet;
using Renci.SshNet.Common;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Framework.Protocols.SSH
{
    /// <summary>
    ///     SSH.NET session wrapper.
    ///     Used for stubbing.
    /// </summary>
    public interface ISshNetSessionWrapper
    {
        /// <summary>
        /// The underlying SSH.NET session, which the SCP clients and command runners in these
        /// transactions work on directly.
        /// </summary>
        Session Session { get; }
        ConnectionInfo ConnectionInfo { get; }
        void Connect();
        void Disconnect();
    }
}
