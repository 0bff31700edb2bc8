/*
 * Implements KF connection handling on a shared KfInitialiser. Connect and TestConnection queue
 * transactions on the transactions controller, and their listeners are called when those
 * transactions finish. Disconnect instead closes the initialiser directly, pauses 10 ms, and
 * reports Success at once without queuing anything. TestConnection reuses the device-info
 * transaction and adapts its typed result to the VoidType listener the interface expects.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf
{
    using System.Threading;
    using DataChannels.TransactionChannels.DataLink;
    using IxvoRio.NWorkflow;
    using ProtocolDrivers.Kf.Transactions;
    using global::Zalnemex.Protocols.Kf.Kingfisher;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.Transactions;
    using DataChannels.ProtocolDrivers;

    public class KfConnectionTransactions : IConnectionTransactions
    {
        private readonly KfInitialiser _kfInitialiser;
        private readonly ILogger _logger;
        private readonly ITransactionsController _transactionsController;

        public KfConnectionTransactions(ITransactionsController transactionsController,
            KfInitialiser kfInitialiser, ILogger logger)
        {
            _transactionsController = transactionsController;
            _kfInitialiser = kfInitialiser;
            _logger = logger.GetChild("Connection");
        }

        public void Connect(ITransactionListener<VoidType> listener)
        {
            _transactionsController.Enqueue(new KfConnectTransaction(_kfInitialiser, listener, _logger));
        }

        public void Disconnect(ITransactionListener<VoidType> listener)
        {
            _kfInitialiser.Close();
            Thread.Sleep(10);

            // The result is built around a NullTransaction because no queued transaction ran. Its
            // outcome is always Success, with the message Closed.
            listener.OnCompleted(new VoidTransactionResult(new NullTransaction(), Outcome.Success, "Closed"));
        }

        public object SyncRoot { get; private set; }

        public void TestConnection(ITransactionListener<VoidType> listener)
        {
            // A device-info read serves as the connection test. Only its transaction, outcome and
            // message reach the caller; the device info itself is dropped.
            _transactionsController.Enqueue(new KfGetDeviceInfoTransaction(_kfInitialiser,
                new VoidTransactionListenerAdapter<IDeviceInfo>(listener), _logger));
        }

        /// <summary>
        /// Forwards completion and progress from a typed listener to a VoidType one. It keeps the
        /// transaction, outcome and message of each result and discards the returned value.
        /// </summary>
        private class VoidTransactionListenerAdapter<T> : ITransactionListener<T>
        {
            private readonly ITransactionListener<VoidType> _listener;

            public VoidTransactionListenerAdapter(ITransactionListener<VoidType> listener)
            {
                _listener = listener;
            }

            #region ITransactionListener<T> Members

            public void OnCompleted(TransactionResult<T> value)
            {
                _listener.OnCompleted(new VoidTransactionResult(value.Transaction, value.Outcome, value.Message));
            }

            public void OnProgressUpdate(TransactionProgress value)
            {
                _listener.OnProgressUpdate(value);
            }

            #endregion
        }
    }
}
