/*
 * Exposes a data channel's FileTransfer as an IFileTransferTransactions by forwarding each call
 * and property to it. FileTransfer is looked up again on every access, not kept in a field.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;
using NLog;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    /// <summary>
    /// Sends file transfers straight to the data channel's own FileTransfer. The data channel is
    /// whatever IDataChannel it receives, with no state check.
    /// </summary>
    public class FileTransfersOpenChannel : IFileTransferTransactions
    {
        private readonly IDataChannel _dataChannel;

        public FileTransfersOpenChannel(IDataChannel dataChannel)
        {
            _dataChannel = dataChannel;
        }

        public int MaxPathLength
        {
            get { return _dataChannel.FileTransfer.MaxPathLength; }
        }

        public string DcpPrefix
        {
            get { return _dataChannel.FileTransfer.DcpPrefix; }
        }

        public void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode,
            ConnectionLostTolerance connectionLostTolerance, LogLevel logLevel)
        {
            // The listener is passed as given, so nothing here reports outcomes. Wrapping this
            // class in FileTransferTransactionsListener adds that.
            _dataChannel.FileTransfer.ReadFile(sourcePath, listener, readFileMode, connectionLostTolerance, logLevel);
        }

        public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener,
            ConnectionLostTolerance connectionLostTolerance)
        {
            _dataChannel.FileTransfer.SendFile(file, destination, listener, connectionLostTolerance);
        }

        public object SyncRoot
        {
            // This is the data channel's own lock, not its FileTransfer's. For
            // ProtocolDriverDataChannel, that lock is an object created in its constructor.
            get { return _dataChannel.SyncRoot; }
        }
    }
}
