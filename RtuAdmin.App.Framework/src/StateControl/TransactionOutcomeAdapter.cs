using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.StateControl
{
    /// <summary>
    /// Reports a transaction's outcome to the shared outcome listener, then hands the result and
    /// any progress on to the caller's listener.
    /// </summary>
    public class TransactionOutcomeAdapter<T> : ITransactionListener<T>
    {
        private readonly ITransactionListener<T> _inner;
        private readonly ITransactionOutcomeListener _outcomeListener;

        public TransactionOutcomeAdapter(ITransactionOutcomeListener outcomeListener, ITransactionListener<T> inner)
        {
            _outcomeListener = outcomeListener;
            _inner = inner;
        }

        public void OnCompleted(TransactionResult<T> value)
        {
            _outcomeListener.OnCompleted(value.Outcome, value.Transaction);
            _inner.OnCompleted(value);
        }

        public void OnProgressUpdate(TransactionProgress value)
        {
            _inner.OnProgressUpdate(value);
        }
    }
}
