using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels
{
    /// <summary>
    /// A workflow activity that runs one transaction over the data channel. The subclass starts
    /// the transaction in Begin with this object as its listener; the transaction's outcome and
    /// value become the activity's, and its progress is passed on to the workflow.
    /// </summary>
    public abstract class WorkflowTransactionActivityBase<T> : ITransactionActivity<T>, ITransactionListener<T>
    {
        private IActivityListener<Outcome> _listener;
        private Outcome _outcome;

        protected WorkflowTransactionActivityBase()
        {
            SyncRoot = new object();
        }

        public object SyncRoot { get; private set; }

        public T Value { get; private set; }

        /// <summary>
        /// The listener is kept before the transaction starts, because the transaction may
        /// complete on another thread at once.
        /// </summary>
        public void Begin(IActivityListener<Outcome> listener)
        {
            _listener = listener;
            Begin();
        }

        public void Cancel()
        {
        }

        public virtual Outcome End()
        {
            return _outcome;
        }

        public void OnEvent(object value)
        {
        }

        void ITransactionListener<T>.OnCompleted(TransactionResult<T> value)
        {
            // Outcome and value are set before the listener is told, so End and Value read this
            // run's result.
            _outcome = value.Outcome;
            Value = value.Value;
            _listener.OnCompleted(this);
        }

        void ITransactionListener<T>.OnProgressUpdate(TransactionProgress value)
        {
            _listener.OnProgress(new ProgressInfo {Message = value.Message, Completed = value.Progress});
        }

        /// <summary>
        /// Starts the transaction, passing this object as its listener.
        /// </summary>
        protected abstract void Begin();
    }
}
