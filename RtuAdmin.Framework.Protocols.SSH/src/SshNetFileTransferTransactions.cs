/*
 * Turns file read and send requests into transactions on the shared transactions queue. Each
 * transaction is bound to the device information and to the SSH session current at the moment of
 * the call. The class holds no transfer state of its own, and a connect must have set a session
 * before either method is called.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using Transactions;
    using App.Framework;
    using App.Framework.DataChannels.ProtocolDrivers;
    using App.Framework.DataChannels.TransactionChannels.FileTransfers;
    using App.Framework.Files;
    using App.Framework.ModelLayer;
    using App.Framework.Transactions;
    using NLog;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using ILogger = global::Zalnemex.Utilities.Logging.ILogger;

    public class SshNetFileTransferTransactions : IFileTransferTransactions, ISynchronisable
    {
        private readonly ILogger _logger;
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly ITransactionsController _transactionsQueue;
        private readonly SshNetSessionManager _sshNetSessionManager;

        public SshNetFileTransferTransactions(ITransactionsController transactionsQueue, ICp30DeviceInfo cp30DeviceInfo, ILogger logger, SshNetSessionManager sshNetSessionManager)
        {
            _transactionsQueue = transactionsQueue;
            _cp30DeviceInfo = cp30DeviceInfo;
            _sshNetSessionManager = sshNetSessionManager;
            _logger = logger.GetChild("FileTransfers");
            
            SyncRoot = new object();
        }

        public int MaxPathLength
        {
            // Fixed value reported to callers; nothing in this class checks paths against it.
            get { return 255; }
        }

        public string DcpPrefix
        {
            get { return "~"; }
        }

        public void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode, ConnectionLostTolerance connectionLostTolerance, LogLevel logLevel)
        {
            // Read requests carry the caller's connection-lost tolerance and log level into the
            // transaction.
            _transactionsQueue.Enqueue(new SshNetReadFileTransaction(_sshNetSessionManager.Session, sourcePath, listener, _cp30DeviceInfo, connectionLostTolerance, _logger, logLevel));
        }

        public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener, ConnectionLostTolerance connectionLostTolerance)
        {
            // The session wrapper is captured here, so a reconnect after queueing does not change
            // the session a queued send uses.
            _transactionsQueue.Enqueue(new SshNetSendFileTransaction(_sshNetSessionManager.Session, file, destination, listener, _cp30DeviceInfo, _logger));
        }

        public object SyncRoot { get; private set; }
    }
}
