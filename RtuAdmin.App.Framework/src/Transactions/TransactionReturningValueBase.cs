/*
 * Transaction base that delivers a typed result to its listener at most once. Completion takes the
 * current listener, calls Stop to replace it with a discarding NullTransactionListener, and then
 * notifies the listener it took, all under SyncRoot.
 */
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Transactions
{
    public abstract class TransactionReturningValueBase<TResult> : TransactionBase
    {
        protected TransactionReturningValueBase(ITransactionListener<TResult> listener, string transactionName, ILogger logger)
            : base(transactionName, logger)
        {
            Listener = listener;
        }

        public ITransactionListener<TResult> Listener { get; private set; }

        public override void OnCompleted(Outcome outcome, string message)
        {
            // Completion without a value passes default(TResult), for example null for reference
            // types.
            OnCompleted(outcome, message, default(TResult));
        }

        protected void OnCompleted(Outcome outcome, string message, TResult value)
        {
            ITransactionListener<TResult> listener;
            lock (SyncRoot)
            {
                Logger.Trace("Transaction completed");
                // Taken before Stop replaces Listener. Because of the lock, a second completion
                // finds only the null listener.
                listener = Listener;
                Stop();
                listener.OnCompleted(new TransactionResult<TResult>(this, outcome, message, value));
            }
        }

        public override void Stop()
        {
            Listener = new NullTransactionListener<TResult>();
        }
    }
}
