/*
 * Wraps another IFileTransferTransactions and forwards every member to it. ReadFile and SendFile
 * pass each argument unchanged except the listener, which is swapped for a
 * TransactionOutcomeAdapter built from the shared outcome listener and the caller's listener.
 * MaxPathLength, DcpPrefix and SyncRoot come straight from the inner implementation, so the
 * wrapper holds no state beyond its three references.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.StateControl;
using RtuAdmin.App.Framework.Transactions;
using NLog;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    /// <summary>
    /// A decorator that wraps each caller's listener, so every file transfer outcome also reaches
    /// the broadcast ITransactionOutcomeListener.
    /// </summary>
    public class FileTransferTransactionsListener : IFileTransferTransactions
    {
        private readonly IFileTransferTransactions _inner;
        private readonly ILogger _logger;
        private readonly ITransactionOutcomeListener _transactionOutcomeListener;

        public FileTransferTransactionsListener(IFileTransferTransactions inner,
            ITransactionOutcomeListener transactionOutcomeListener, ILogger logger)
        {
            _transactionOutcomeListener = transactionOutcomeListener;
            _inner = inner;
            // The child logger name is the same one FileTransactionsChannel uses, so messages from
            // both appear under the same logger name.
            _logger = logger.GetChild("FileTransactions");
        }

        public int MaxPathLength
        {
            get { return _inner.MaxPathLength; }
        }

        public string DcpPrefix
        {
            get { return _inner.DcpPrefix; }
        }

        public void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode,
            ConnectionLostTolerance connectionLostTolerance, LogLevel logLevel)
        {
            // Only the listener is wrapped; the path, read mode, tolerance and log level reach the
            // inner call unchanged.
            _inner.ReadFile(sourcePath, GetListener(listener), readFileMode, connectionLostTolerance, logLevel);
        }

        public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener,
            ConnectionLostTolerance connectionLostTolerance)
        {
            _inner.SendFile(file, destination, GetListener(listener), connectionLostTolerance);
        }

        public object SyncRoot
        {
            // Locking on this wrapper locks the inner object's lock. If this wrapper is the open
            // implementation given to FileTransactionsChannel, its Open and Close serialise on
            // that same object.
            get { return _inner.SyncRoot; }
        }

        private ITransactionListener<T> GetListener<T>(ITransactionListener<T> transactionListener)
        {
            // A new adapter is made per call, so each transaction reports its own outcome exactly
            // as its inner listener receives it.
            return new TransactionOutcomeAdapter<T>(_transactionOutcomeListener, transactionListener);
        }
    }
}
