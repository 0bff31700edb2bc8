/*
 * Routes file reads and sends either to the real transactions or to a NullFileTransfersChannel,
 * depending on whether the channel was last opened or closed. It starts closed. Open and Close
 * only swap the target under SyncRoot, which is borrowed from the real transactions object.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;
using NLog;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    public class FileTransactionsChannel : IFileTransactionsChannel
    {
        private readonly IFileTransferTransactions _channelClosedTransactions;
        private readonly IFileTransferTransactions _channelOpenTransactions;
        private readonly ILogger _logger;
        private IFileTransferTransactions _currentState;

        public FileTransactionsChannel(IFileTransferTransactions channelOpenTransactions, ILogger logger)
        {
            _logger = logger.GetChild("FileTransactions");
            _channelOpenTransactions = channelOpenTransactions;
            _channelClosedTransactions = new NullFileTransfersChannel(_logger);
            _currentState = _channelClosedTransactions;
        }

        void ITransactionsChannel.Close()
        {
            lock (SyncRoot)
            {
                _currentState = _channelClosedTransactions;
                _logger.Debug("Closed");
            }
        }

        void ITransactionsChannel.Open()
        {
            lock (SyncRoot)
            {
                _currentState = _channelOpenTransactions;
                _logger.Debug("Open");
            }
        }

        /// <summary>
        /// Taken from the real transactions even while closed, so callers can size paths before the
        /// channel opens.
        /// </summary>
        public int MaxPathLength
        {
            get { return _channelOpenTransactions.MaxPathLength; }
        }

        public string DcpPrefix
        {
            get { return _channelOpenTransactions.DcpPrefix; }
        }

        public void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode,
            ConnectionLostTolerance connectionLostTolerance, LogLevel logLevel)
        {
            // The target is read without the lock, so a call racing Close may still reach
            // whichever target was set just before.
            _currentState.ReadFile(sourcePath, listener, readFileMode, connectionLostTolerance, logLevel);
        }

        public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener,
            ConnectionLostTolerance connectionLostTolerance)
        {
            _currentState.SendFile(file, destination, listener, connectionLostTolerance);
        }

        public object SyncRoot
        {
            // Sharing the inner object's lock makes Open and Close serialise with anything that
            // locks the real transactions.
            get { return _channelOpenTransactions.SyncRoot; }
        }
    }
}
