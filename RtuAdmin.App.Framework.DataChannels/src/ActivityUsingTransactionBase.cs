/*
 * Adapts a transaction activity into a workflow activity whose outcome is computed by a subclass.
 * Begin stores the caller's listener and starts the transaction with this object as its listener.
 * Completion, activity progress and step progress all arrive through the explicit interface
 * methods. On completion, under the data channel's lock, the subclass turns the transaction
 * outcome and value into a TOutcome. A non-default result is stored and reported to the caller,
 * while a default one reports nothing and leaves the subclass free to restart the transaction with
 * RepeatTransaction.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataChannels
{
    public abstract class ActivityUsingTransactionBase<TOutcome, TValue> : IActivity<TOutcome>, IActivityListener<Outcome>, IStepProgressListener
    {
        private readonly IDataChannel _dataChannel;
        protected readonly ITransactionActivity<TValue> TransactionActivity;
        /// <summary>
        /// Last value returned by OnTransactionCompleted; it stays default(TOutcome) until a
        /// completion has been handled.
        /// </summary>
        private TOutcome _outcome;
        protected IActivityListener<TOutcome> Listener;

        protected ActivityUsingTransactionBase(IDataChannel dataChannel, ITransactionActivity<TValue> transactionActivity)
        {
            _dataChannel = dataChannel;
            TransactionActivity = transactionActivity;
            _outcome = default(TOutcome);
        }

        public void Begin(IActivityListener<TOutcome> listener)
        {
            Listener = listener;
            // Passing this makes the transaction report back through the
            // IActivityListener<Outcome> and IStepProgressListener members below.
            TransactionActivity.Begin(this);
        }

        public void Cancel()
        {
            TransactionActivity.Cancel();
        }

        public TOutcome End()
        {
            // Returns default(TOutcome) if called before completion or if the subclass returned
            // the default.
            return _outcome;
        }

        public void OnEvent(object value)
        {
        }

        /// <summary>
        /// Uses the data channel's lock rather than its own, so completion handling is serialized
        /// with other work that locks the same channel.
        /// </summary>
        public object SyncRoot { get { return _dataChannel.SyncRoot; } }

        void IActivityListener<Outcome>.OnCompleted(IActivity<Outcome> activity)
        {
            lock (SyncRoot)
            {
                _outcome = OnTransactionCompleted(TransactionActivity.End(), TransactionActivity.Value);
                // The default value works as a "not finished" signal: the caller's listener is
                // only told of completion when the subclass returns something else.
                if (!_outcome.Equals(default(TOutcome)))
                {
                    Listener.OnCompleted(this);
                }
            }
        }

        void IActivityListener<Outcome>.OnProgress(IActivityProgress progress)
        {
            OnTransactionProgress(progress);
        }

        protected abstract TOutcome OnTransactionCompleted(Outcome transactionOutcome, TValue value);

        protected virtual void OnTransactionProgress(IActivityProgress progress)
        {
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            // Step-level progress goes to the same hook as activity-level progress, so subclasses
            // handle both in one place.
            OnTransactionProgress(progress);
        }

        protected void RepeatTransaction()
        {
            // Starts the same transaction activity again with this as listener; the caller's
            // Listener is kept, so a later non-default result still reaches it.
            TransactionActivity.Begin(this);
        }
    }
}
