/*
 * File transfer channel for a channel that is not open: both transfer operations throw
 * RtuAdminChannelOperationNotAvailableException, and the properties return fixed values. It keeps
 * its own lock object, created in the constructor.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.Exceptions;
using RtuAdmin.App.Framework.Transactions;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    public class NullFileTransfersChannel : IFileTransferTransactions
    {
        private readonly ILogger _logger;

        public NullFileTransfersChannel(ILogger logger)
        {
            _logger = logger;
            SyncRoot = new object();
        }

        /// <summary>
        /// A maximum path length of zero.
        /// </summary>
        public int MaxPathLength => 0;
        public string DcpPrefix => "~";

        public void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode, ConnectionLostTolerance connectionLostTolerance, NLog.LogLevel logLevel)
        {
            throw new RtuAdminChannelOperationNotAvailableException("Cannot read a file over a channel that is not open.", _logger);
        }

        public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener, ConnectionLostTolerance connectionLostTolerance)
        {
            throw new RtuAdminChannelOperationNotAvailableException("Cannot send a file over a channel that is not open.", _logger);
        }

        public object SyncRoot { get; private set; }
    }
}
