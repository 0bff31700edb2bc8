/*
 * Wraps a transaction listener so that each completed result reaches it marked as a success. The
 * original transaction, message and value pass through unchanged, and progress updates are
 * forwarded as they are.
 */
namespace RtuAdmin.Framework.Protocols.SSH
{
    using App.Framework;
    using App.Framework.Transactions;
    using IxvoRio.NWorkflow;

    public class PermissiveTransactionListenerDecorator<T> : ITransactionListener<T>
    {
        private readonly ITransactionListener<T> _inner;

        public PermissiveTransactionListenerDecorator(ITransactionListener<T> inner)
        {
            _inner = inner;
        }

        void ITransactionListener<T>.OnCompleted(TransactionResult<T> value)
        {
            // Only the outcome is replaced, so a failed inner result still carries its message to
            // the listener.
            _inner.OnCompleted(new TransactionResult<T>(value.Transaction,
                                                        Outcome.Success,
                                                        value.Message,
                                                        value.Value));
        }

        void ITransactionListener<T>.OnProgressUpdate(TransactionProgress value)
        {
            _inner.OnProgressUpdate(value);
        }
    }
}
