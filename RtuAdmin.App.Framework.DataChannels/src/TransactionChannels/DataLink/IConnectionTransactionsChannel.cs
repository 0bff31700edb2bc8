using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;

namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink
{
    /// <summary>
    /// Connection transactions that are refused until the channel is opened.
    /// </summary>
    public interface IConnectionTransactionsChannel : IConnectionTransactions, ITransactionsChannel
    {
    }
}
