/*
 * Provides KF file reads and sends by queuing one transaction per request on the transactions
 * controller. Every transaction shares the same KfInitialiser and logger, and results arrive
 * through the listener passed in. It also reports the KF path rules: paths of at most 255
 * characters and ~ as the DcpPrefix.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf
{
    using DataChannels.ProtocolDrivers;
    using DataChannels.TransactionChannels.FileTransfers;
    using Files;
    using NLog;
    using IxvoRio.NWorkflow;
    using ProtocolDrivers.Kf.Transactions;
    using global::Zalnemex.Protocols.Kf.Kingfisher;
    using global::Zalnemex.Utilities.Logging;
    using ILogger = global::Zalnemex.Utilities.Logging.ILogger;
    using RtuAdmin.App.Framework.Transactions;

    public class KfFileTransferTransactions : IFileTransferTransactions
    {
        private readonly KfInitialiser _initialiser;
        private readonly ILogger _logger;
        private readonly ITransactionsController _transactionsQueue;

        public KfFileTransferTransactions(ITransactionsController transactionsQueue, KfInitialiser initialiser,
            ILogger logger)
        {
            _transactionsQueue = transactionsQueue;
            _initialiser = initialiser;
            _logger = logger;
            SyncRoot = new object();
        }

        public int MaxPathLength => 255;
        public string DcpPrefix => "~";

        public void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode,
            ConnectionLostTolerance connectionLostTolerance, LogLevel logLevel)
        {
            // The read mode and log level are passed on to the transaction, which delivers the
            // read IFile to the listener.
            _transactionsQueue.Enqueue(new KfReadFileTransaction(_initialiser, sourcePath, listener, readFileMode, _logger, logLevel));
        }

        public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener,
            ConnectionLostTolerance connectionLostTolerance)
        {
            // The send reports only an Outcome to its listener; no file comes back.
            _transactionsQueue.Enqueue(new KfSendFileTransaction(_initialiser, file,
                destination, listener, _logger));
        }

        public object SyncRoot { get; private set; }
    }
}
