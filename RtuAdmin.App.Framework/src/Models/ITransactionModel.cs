/*
 * Exposes a transaction's download info and its error messages, and lets the caller cancel it.
 */
using RtuAdmin.App.Framework.Presenters;

namespace RtuAdmin.App.Framework.Models
{
    public interface ITransactionModel
    {
        TransactionInfo DownloadInfo { get; }
        string[] Errors { get; }
        void Cancel();
    }
}
