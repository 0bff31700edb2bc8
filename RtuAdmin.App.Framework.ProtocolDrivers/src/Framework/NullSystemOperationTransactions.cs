/*
 * Serves as the system operation service for a protocol without command or device-info support.
 * Each of the five operations throws RtuAdminOperationNotSupportedByProtocol synchronously and
 * never reports to its listener. If a channel's SystemOperations is this class,
 * ImproveRtuSecurityActivity.Begin therefore throws instead of completing.
 */
using RtuAdmin.App.Framework.DataChannels.Exceptions;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.Transactions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework
{
    public class NullSystemOperationTransactions : ISystemOperationTransactions
    {
        private readonly ILogger _logger;

        public NullSystemOperationTransactions(ILogger logger)
        {
            _logger = logger.GetChild("System");
            SyncRoot = new object();
        }

        public void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener)
        {
            // The exception escapes from the caller's call, since it is thrown before any listener
            // is stored or called.
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener)
        {
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener)
        {
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener)
        {
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public void StartUpdater(ITransactionListener<VoidType> listener)
        {
            throw new RtuAdminOperationNotSupportedByProtocol();
        }

        public object SyncRoot { get; private set; }
    }
}
