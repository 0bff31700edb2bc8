/*
 * Handles KF system operations. Reading device info and starting the updater are queued as
 * transactions on the shared KfInitialiser. ImproveSecurityOnRtu reports Success at once without
 * contacting the RTU, and command execution throws RtuAdminOperationNotSupportedByProtocol.
 * GetDeviceInfo connects the initialiser first if needed. When there is no initialiser or the
 * connect fails, it queues an ImmediateTransaction that completes with Failure and a
 * NullDeviceInfo, so the listener is still called through the queue.
 */
namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf
{
    using DataChannels.ProtocolDrivers;
    using DataChannels.TransactionChannels.SystemOperations;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Protocols.Kf.Kingfisher;
    using global::Zalnemex.Protocols.Kf.KFPackets;
    using global::Zalnemex.Utilities.Logging;
    using ProtocolDrivers.Kf.Transactions;
    using RtuAdmin.App.Framework.Transactions;
    using DataChannels.Exceptions;

    public class KfSystemOperationTransactions : ISystemOperationTransactions
    {
        private readonly ILogger _logger;
        private readonly ITransactionsController _transactionsController;
        private readonly KfInitialiser _kfInitialiser;

        public KfSystemOperationTransactions(ITransactionsController transactionsController, ILogger logger,
            KfInitialiser kfInitialiser)
        {
            _transactionsController = transactionsController;
            _kfInitialiser = kfInitialiser;
            _logger = logger.GetChild("System");
            SyncRoot = new object();
        }

        public void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener)
        {
            var transaction = new NullTransaction();
            var executeCommandResult = new ExecuteCommandResult();
            // Completes on the caller's thread, with a NullTransaction and an empty
            // ExecuteCommandResult.
            var transactionResult = new TransactionResult<ExecuteCommandResult>(transaction, Outcome.Success, "ImproveSecurityOnRtu doesn't do anything in KfSystemOperations", executeCommandResult);
            listener.OnCompleted(transactionResult);
        }

        public void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener)
        {
            // Throws at the call instead of completing the listener, so callers have to catch the
            // exception; ExecuteCommands below does the same.
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener)
        {
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener)
        {
            // A missing initialiser is reported as Failure through the listener rather than as an
            // exception.
            if (_kfInitialiser == null)
            {
                EnqueueFailingTransaction(listener);
                return;
            }

            if (!_kfInitialiser.Connected)
            {
                // The connect happens here, outside the queue, so a failed connect gives Failure
                // without queuing a device-info read.
                if (!_kfInitialiser.Connect())
                {
                    EnqueueFailingTransaction(listener);
                    return;
                }
            }

            _transactionsController.Enqueue(new KfGetDeviceInfoTransaction(_kfInitialiser, listener, _logger));
        }

        public void StartUpdater(ITransactionListener<VoidType> listener)
        {
            // Starting the updater sends the ActivateConfig function code through a queued command
            // transaction.
            _transactionsController.Enqueue(new KfSendCommandTransaction(KFFuncCodes.ActivateConfig, _kfInitialiser, listener, _logger));
        }

        public object SyncRoot { get; private set; }

        private void EnqueueFailingTransaction(ITransactionListener<IDeviceInfo> listener)
        {
            // Goes through the queue rather than calling the listener directly, so a failure
            // reaches the listener the same way a real result does.
            _transactionsController.Enqueue(new ImmediateTransaction<IDeviceInfo>(Outcome.Failure, new NullDeviceInfo(), listener, _logger));
        }
    }
}
