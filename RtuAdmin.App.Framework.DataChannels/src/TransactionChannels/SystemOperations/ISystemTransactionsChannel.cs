using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations
{
    /// <summary>
    /// System operations that are refused until the channel is opened.
    /// </summary>
    public interface ISystemTransactionsChannel : ISystemOperationTransactions, ITransactionsChannel
    {
    }
}
