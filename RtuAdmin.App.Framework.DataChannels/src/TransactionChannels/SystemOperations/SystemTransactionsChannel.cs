/*
 * Switches system operations between a closed and an open behaviour. It starts closed, pointing at
 * a NullSystemOperationTransactionsChannel that throws on each call. The explicit
 * ITransactionsChannel Open points it at the implementation passed in, and Close points it back.
 * Public operations forward to whichever implementation is current, so calling one before Open or
 * after Close throws.
 */
namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations
{
    using Framework.Transactions;
    using FileTransfers;
    using global::Zalnemex.Utilities.Logging;


    /// <summary>
    ///     RTU and device digitiser operations base bearer transactions channel.
    /// </summary>
    public class SystemTransactionsChannel : ISystemTransactionsChannel
    {
        private readonly ISystemOperationTransactions _channelClosedTransactions;
        private readonly ISystemOperationTransactions _channelOpenTransactions;
        private readonly ILogger _logger;
        /// <summary>
        /// This field is replaced as a whole by Open, Close or the test setter, and public calls
        /// read it afresh each time.
        /// </summary>
        private ISystemOperationTransactions _currentState;


        public SystemTransactionsChannel(ISystemOperationTransactions channelOpenOperationTransactions, ILogger logger)
        {
            _logger = logger.GetChild("SystemOperations");
            _channelOpenTransactions = channelOpenOperationTransactions;
            // The closed implementation receives the SystemOperations child logger, so its
            // exceptions carry that logger.
            _channelClosedTransactions = new NullSystemOperationTransactionsChannel(_logger);
            _currentState = _channelClosedTransactions;
        }


        /// <summary>
        /// Open and Close are explicit, so they are reachable only through ITransactionsChannel, as
        /// in OpeningState's loop over its transactions channels.
        /// </summary>
        void ITransactionsChannel.Close()
        {
            _currentState = _channelClosedTransactions;
        }


        public void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener)
        {
            _currentState.ImproveSecurityOnRtu(listener);
        }


        public void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener)
        {
            _currentState.ExecuteCommand(command, listener);
        }


        public void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener)
        {
            _currentState.ExecuteCommands(commands, listener);
        }


        public void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener)
        {
            _currentState.GetDeviceInfo(listener);
        }


        void ITransactionsChannel.Open()
        {
            _currentState = _channelOpenTransactions;
        }


        public void StartUpdater(ITransactionListener<VoidType> listener)
        {
            _currentState.StartUpdater(listener);
        }


        /// <summary>
        /// The lock is taken from the open implementation even while closed, so callers lock the
        /// same object before and after Open.
        /// </summary>
        public object SyncRoot => _channelOpenTransactions.SyncRoot;


        /// <summary>
        /// Sets the current implementation directly, bypassing Open and Close.
        /// </summary>
        public void ForTestingOnly_SetCurrentStateTo(ISystemOperationTransactions currentState)
        {
            _currentState = currentState;
        }
    }
}
