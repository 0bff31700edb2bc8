/*
 * Stands in for system operations while the channel is not open. Every operation throws
 * RtuAdminChannelOperationNotAvailableException, built from a short phrase and the logger. As a
 * result, nothing is sent and the listener passed in is never called.
 */
namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations
{
    using Exceptions;
    using Framework.Transactions;
    using global::Zalnemex.Utilities.Logging;


    /// <summary>
    ///     The null system operations transactions channel with an RTU.
    /// </summary>
    public class NullSystemOperationTransactionsChannel : ISystemOperationTransactions
    {
        private readonly ILogger _logger;

        public NullSystemOperationTransactionsChannel(ILogger logger)
        {
            _logger = logger;
            // This lock object belongs to this instance alone and is not shared with any data
            // channel.
            SyncRoot = new object();
        }

        public void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener)
        {
            ThrowAndLog("Cannot improve security on RTU");
        }


        public void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener)
        {
            ThrowAndLog("Cannot execute a command");
        }


        public void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener)
        {
            ThrowAndLog("Cannot execute commands");
        }


        public void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener)
        {
            ThrowAndLog("Cannot get device info");
        }


        public void StartUpdater(ITransactionListener<VoidType> listener)
        {
            ThrowAndLog("Cannot execute commands");
        }


        public object SyncRoot { get; private set; }


        /// <summary>
        /// Appends the fixed suffix to the phrase and throws, so control never returns to the
        /// caller. For example, "Cannot get device info" becomes "Cannot get device info over a
        /// channel that is not open." The logger is handed to the exception constructor.
        /// </summary>
        private void ThrowAndLog(string messageFront)
        {
            throw new RtuAdminChannelOperationNotAvailableException($"{messageFront} over a channel that is not open.", _logger);
        }
    }
}
