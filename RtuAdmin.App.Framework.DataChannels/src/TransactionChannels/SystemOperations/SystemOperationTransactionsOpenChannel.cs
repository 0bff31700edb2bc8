/*
 * Serves system operations while the channel is open. Each call, with its arguments and listener
 * untouched, goes to the SystemOperations of the data channel given at construction.
 * SystemOperations is read again on every call rather than cached, so it follows whatever the data
 * channel returns at that moment.
 */
namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations
{
    using Framework.Transactions;


    public class SystemOperationTransactionsOpenChannel : ISystemOperationTransactions
    {
        private readonly IDataChannel _dataChannel;


        public SystemOperationTransactionsOpenChannel(IDataChannel dataChannel)
        {
            _dataChannel = dataChannel;
        }


        public void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener)
        {
            _dataChannel.SystemOperations.ImproveSecurityOnRtu(listener);
        }


        public void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener)
        {
            _dataChannel.SystemOperations.ExecuteCommand(command, listener);
        }


        public void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener)
        {
            _dataChannel.SystemOperations.ExecuteCommands(commands, listener);
        }


        public void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener)
        {
            _dataChannel.SystemOperations.GetDeviceInfo(listener);
        }


        public void StartUpdater(ITransactionListener<VoidType> listener)
        {
            _dataChannel.SystemOperations.StartUpdater(listener);
        }


        /// <summary>
        /// Locking on this object locks the data channel's own SyncRoot, so system operations can
        /// be serialised with other uses of that channel.
        /// </summary>
        public object SyncRoot => _dataChannel.SyncRoot;
    }
}
