/*
 * Passes connect and disconnect straight to the wrapped SshSession, and exposes its session object
 * and connection info, read from it on every access.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using Renci.SshNet;

    public class SshNetSessionWrapper : ISshNetSessionWrapper
    {
        private readonly SshSession _sshSession;
        public Session Session { get { return _sshSession.Session; } }
        public ConnectionInfo ConnectionInfo { get { return _sshSession.ConnectionInfo; } }

        public SshNetSessionWrapper(SshSession sshSession)
        {
            _sshSession = sshSession;
        }

        public void Connect()
        {
            _sshSession.Connect();
        }

        public void Disconnect()
        {
            _sshSession.Disconnect();
        }
    }
}
