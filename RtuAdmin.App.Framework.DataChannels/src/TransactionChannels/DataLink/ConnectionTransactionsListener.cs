/*
 * Decorator over IConnectionTransactions that forwards Connect, Disconnect and TestConnection to
 * an inner instance. Each caller's listener is wrapped in a TransactionOutcomeAdapter together
 * with one shared ITransactionOutcomeListener. SyncRoot is the inner instance's lock.
 */
using RtuAdmin.App.Framework.StateControl;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink
{
    public class ConnectionTransactionsListener : IConnectionTransactions
    {
        private readonly IConnectionTransactions _inner;
        private readonly ITransactionOutcomeListener _transactionOutcomeListener;

        public ConnectionTransactionsListener(IConnectionTransactions inner, ITransactionOutcomeListener transactionOutcomeListener)
        {
            _inner = inner;
            _transactionOutcomeListener = transactionOutcomeListener;
        }

        public void Connect(ITransactionListener<VoidType> listener)
        {
            _inner.Connect(GetListener(listener));
        }

        public void Disconnect(ITransactionListener<VoidType> listener)
        {
            _inner.Disconnect(GetListener(listener));
        }

        public object SyncRoot { get { return _inner.SyncRoot; } }

        public void TestConnection(ITransactionListener<VoidType> listener)
        {
            _inner.TestConnection(GetListener(listener));
        }

        private ITransactionListener<T> GetListener<T>(ITransactionListener<T> transactionListener)
        {
            // Creates a new adapter for each call, while every adapter shares the same outcome
            // listener.
            return new TransactionOutcomeAdapter<T>(_transactionOutcomeListener, transactionListener);
        }
    }
}
