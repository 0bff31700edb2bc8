/*
 * Gate in front of a set of connection transactions: while open, calls go to the inner
 * implementation passed in, and while closed they go to a NullConnectionTransactions. It starts
 * closed, and the ITransactionsChannel Open and Close methods only swap which target is current.
 */
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink
{
    public class ConnectionTransactionsChannel : IConnectionTransactionsChannel, ITransactionsChannel
    {
        private readonly IConnectionTransactions _channelClosedTransactions;
        private readonly IConnectionTransactions _channelOpenTransactions;
        /// <summary>
        /// The target for every call and for SyncRoot; it is always one of the two fields above.
        /// </summary>
        private IConnectionTransactions _currentState;

        public ConnectionTransactionsChannel(IConnectionTransactions inner)
        {
            _channelOpenTransactions = inner;
            _channelClosedTransactions = new NullConnectionTransactions();
            _currentState = _channelClosedTransactions;
        }

        void ITransactionsChannel.Close()
        {
            _currentState = _channelClosedTransactions;
        }

        public void Connect(ITransactionListener<VoidType> listener)
        {
            _currentState.Connect(listener);
        }

        public void Disconnect(ITransactionListener<VoidType> listener)
        {
            _currentState.Disconnect(listener);
        }

        void ITransactionsChannel.Open()
        {
            _currentState = _channelOpenTransactions;
        }

        /// <summary>
        /// The lock object follows the current target, so it changes whenever the channel is opened
        /// or closed.
        /// </summary>
        public object SyncRoot => _currentState.SyncRoot;

        public void TestConnection(ITransactionListener<VoidType> listener)
        {
            _currentState.TestConnection(listener);
        }
    }
}
