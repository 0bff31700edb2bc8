using System;
using System.IO;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace RtuAdmin.Framework.Protocols.SSH
{
    /// <summary>
    /// One SSH session with a device, shared by every transaction of a driver. The transactions
    /// build their SSH and SCP clients on its Session.
    /// </summary>
    public class SshSession
    {
        public SshSession(ConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
            Session = new Session(connectionInfo);
        }

        public Session Session { get; private set; }

        public ConnectionInfo ConnectionInfo { get; private set; }

        public void Connect()
        {
            Session.Connect();
        }

        public void Disconnect()
        {
            Session.Disconnect();
        }
    }

    /// <summary>
    /// The connection the shared session holds. SSH.NET builds no client on a session that is
    /// already open, so the session keeps one SSH.NET command client and one SCP client, both
    /// connected with its ConnectionInfo, and the clients built on it work through these.
    /// </summary>
    public class Session
    {
        public Session(ConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
            CommandClient = new Renci.SshNet.SshClient(connectionInfo);
            FileClient = new Renci.SshNet.ScpClient(connectionInfo);
        }

        public ConnectionInfo ConnectionInfo { get; private set; }

        public bool IsConnected
        {
            get { return CommandClient.IsConnected && FileClient.IsConnected; }
        }

        internal Renci.SshNet.SshClient CommandClient { get; private set; }

        internal Renci.SshNet.ScpClient FileClient { get; private set; }

        public void Connect()
        {
            CommandClient.Connect();
            FileClient.Connect();
        }

        public void Disconnect()
        {
            CommandClient.Disconnect();
            FileClient.Disconnect();
        }
    }
}

namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    /// <summary>
    /// Runs commands on a shared session.
    /// </summary>
    public class SshClient
    {
        private readonly Session _session;

        public SshClient(Session session)
        {
            _session = session;
        }

        public SshCommand CreateCommand(string commandText)
        {
            return _session.CommandClient.CreateCommand(commandText);
        }
    }

    /// <summary>
    /// Copies files over a shared session. Its events and buffer size apply only to the transfers
    /// made through it.
    /// </summary>
    public class ScpClient
    {
        private readonly Session _session;

        public ScpClient(Session session)
        {
            _session = session;
            BufferSize = session.FileClient.BufferSize;
        }

        public event EventHandler<ExceptionEventArgs> ErrorOccurred;

        public event EventHandler<ScpUploadEventArgs> Uploading;

        public uint BufferSize { get; set; }

        public void Download(string filename, Stream destination)
        {
            Transfer(client => client.Download(filename, destination));
        }

        public void Upload(FileInfo fileInfo, string path)
        {
            Transfer(client => client.Upload(fileInfo, path));
        }

        private void Transfer(Action<Renci.SshNet.ScpClient> transfer)
        {
            var client = _session.FileClient;
            if (!client.IsConnected)
            {
                // SSH.NET's command client refuses a session that is not open in the same way.
                throw new SshConnectionException("Client not connected.");
            }
            EventHandler<ExceptionEventArgs> onError = (sender, e) => ErrorOccurred?.Invoke(this, e);
            EventHandler<ScpUploadEventArgs> onUploading = (sender, e) => Uploading?.Invoke(this, e);
            client.BufferSize = BufferSize;
            client.ErrorOccurred += onError;
            client.Uploading += onUploading;
            try
            {
                transfer(client);
            }
            finally
            {
                client.ErrorOccurred -= onError;
                client.Uploading -= onUploading;
            }
        }
    }
}
