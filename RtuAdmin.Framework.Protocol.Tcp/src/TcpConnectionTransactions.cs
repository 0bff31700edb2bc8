/*
 * Exposes the TCP connection operations as queued transactions. Connect, Disconnect and
 * TestConnection do no network work themselves. Each wraps the shared data stream in a transaction
 * object and enqueues it on the transactions controller, which later runs it and reports the
 * result to the given listener. Every transaction gets the same data stream and the logger child
 * named "Connection".
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.Framework.Protocol.Tcp.Transactions;

namespace RtuAdmin.Framework.Protocol.Tcp
{
    public class TcpConnectionTransactions : IConnectionTransactions, ISynchronisable
    {
        private readonly ILogger _logger;
        private readonly ITransactionsController _transactionsController;
        private readonly IDataStream _dataStream;
        private readonly TcpConnectionParameters _connectionParameters;

        public TcpConnectionTransactions(ITransactionsController transactionsController, IDataStream dataStream, TcpConnectionParameters connectionParameters, ILogger logger)
        {
            _transactionsController = transactionsController;
            _dataStream = dataStream;
            _connectionParameters = connectionParameters;
            // Connection messages are logged under a "Connection" child of the caller's logger.
            _logger = logger.GetChild("Connection");
            SyncRoot = new object();
        }

        public void Connect(ITransactionListener<VoidType> listener)
        {
            _transactionsController.Enqueue(
                new TcpConnectTransaction(_dataStream, _connectionParameters, listener, "Connect", _logger));
        }

        public void Disconnect(ITransactionListener<VoidType> listener)
        {
            _transactionsController.Enqueue(
                new TcpDisconnectTransaction(_dataStream, listener, "Disconnect", _logger));
        }

        /// <summary>
        /// A new object made in the constructor and exposed for ISynchronisable; nothing in this
        /// class locks on it.
        /// </summary>
        public object SyncRoot { get; private set; }

        public void TestConnection(ITransactionListener<VoidType> listener)
        {
            // No name is passed here, because this transaction supplies its own fixed name.
            _transactionsController.Enqueue(new TcpTestConnectionTransaction(_dataStream, listener, _logger));
        }
    }
}
