/*
 * Declares file transfer transactions: reading a remote path into an IFile and sending an IFile to
 * a destination. Each takes a connection-loss policy and a listener for its result.
 */
using NDependencyInjection.interfaces;
using NLog;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    public interface IFileTransferTransactions : ISynchronisable
    {
        int MaxPathLength { get; }

        string DcpPrefix { get; }

        void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode, ConnectionLostTolerance connectionLostTolerance,
            LogLevel logLevel);

        void SendFile(IFile file,
            string destination,
            ITransactionListener<Outcome> listener,
            ConnectionLostTolerance connectionLostTolerance);
    }

    /// <summary>
    /// A minimal open and close channel, separate from the file transfer interface.
    /// </summary>
    public interface ITransactionsChannel
    {
        void Close();

        void Open();
    }
}
