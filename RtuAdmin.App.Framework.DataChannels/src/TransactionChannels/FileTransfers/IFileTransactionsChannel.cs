namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    /// <summary>
    /// File transfers that are refused until the channel is opened.
    /// </summary>
    public interface IFileTransactionsChannel : IFileTransferTransactions, ITransactionsChannel
    {
    }
}
