/*
 * Wraps another system-operations implementation. Each operation forwards its arguments unchanged
 * to the inner object, but replaces the caller's listener with a TransactionOutcomeAdapter. That
 * adapter holds both the shared outcome listener and the original listener. SyncRoot is taken from
 * the inner object, so locking on either locks the same object.
 */
namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations
{
    using Framework.Transactions;
    using global::Zalnemex.Utilities.Logging;
    using StateControl;


    public class SystemOperationTransactionsListener : ISystemOperationTransactions
    {
        private readonly ISystemOperationTransactions _inner;
        private readonly ILogger _logger;
        private readonly ITransactionOutcomeListener _transactionOutcomeListener;


        public SystemOperationTransactionsListener(ISystemOperationTransactions inner, ITransactionOutcomeListener transactionOutcomeListener, ILogger logger)
        {
            _transactionOutcomeListener = transactionOutcomeListener;
            // A child logger named SystemOperations is derived from the one passed in.
            _logger = logger.GetChild("SystemOperations");
            _inner = inner;
        }


        public void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener)
        {
            _inner.ImproveSecurityOnRtu(GetListener(listener));
        }


        public void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener)
        {
            _inner.ExecuteCommand(command, GetListener(listener));
        }


        public void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener)
        {
            _inner.ExecuteCommands(commands, GetListener(listener));
        }


        public void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener)
        {
            _inner.GetDeviceInfo(GetListener(listener));
        }


        public void StartUpdater(ITransactionListener<VoidType> listener)
        {
            _inner.StartUpdater(GetListener(listener));
        }


        public object SyncRoot => _inner.SyncRoot;


        /// <summary>
        /// A new adapter is built on every call, so separate transactions never share one. T keeps
        /// the result type, for example ExecuteCommandResult for ExecuteCommand or VoidType for
        /// ExecuteCommands.
        /// </summary>
        private ITransactionListener<T> GetListener<T>(ITransactionListener<T> transactionListener)
        {
            return new TransactionOutcomeAdapter<T>(_transactionOutcomeListener, transactionListener);
        }
    }
}
