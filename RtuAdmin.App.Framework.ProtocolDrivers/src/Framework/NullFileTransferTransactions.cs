/*
 * Serves as the file transfer service for a protocol that cannot transfer files. ReadFile and
 * SendFile both throw RtuAdminOperationNotSupportedByProtocol at once, so their listeners are
 * never called back. Callers must handle that exception rather than wait for a completion.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels.Exceptions;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework
{
    public class NullFileTransferTransactions : IFileTransferTransactions
    {
        private readonly ILogger _logger;

        public NullFileTransferTransactions(ILogger logger)
        {
            _logger = logger;
            SyncRoot = new object();
        }

        public int MaxPathLength
        {
            get { return 0; }
        }

        public string DcpPrefix
        {
            get { return "~"; }
        }

        public void ReadFile(string sourcePath, ITransactionListener<IFile> listener,
            ReadFileMode readFileMode,
            ConnectionLostTolerance connectionLostTolerance, NLog.LogLevel logLevel)
        {
            // Throws before touching the listener, so no progress or completion call follows.
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener,
            ConnectionLostTolerance connectionLostTolerance)
        {
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        /// <summary>
        /// The lock object is created once per instance in the constructor and never replaced.
        /// </summary>
        public object SyncRoot { get; private set; }
    }
}
