/*
 * Remote system operations: running one command or several, fetching device information, starting
 * the updater and a security step. A single command reports an ExecuteCommandResult, while a batch
 * reports only VoidType.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations
{
    public interface ISystemOperationTransactions : ISynchronisable
    {
        void ImproveSecurityOnRtu(ITransactionListener<ExecuteCommandResult> listener);

        void ExecuteCommand(string command, ITransactionListener<ExecuteCommandResult> listener);

        void ExecuteCommands(string[] commands, ITransactionListener<VoidType> listener);

        void GetDeviceInfo(ITransactionListener<IDeviceInfo> listener);

        void StartUpdater(ITransactionListener<VoidType> listener);
    }
}
