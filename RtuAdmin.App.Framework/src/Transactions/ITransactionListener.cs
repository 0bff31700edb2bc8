/*
 * Receives a transaction's progress updates and its final result of type T.
 */
namespace RtuAdmin.App.Framework.Transactions
{
    public interface ITransactionListener<T>
    {
        void OnCompleted(TransactionResult<T> value);
        void OnProgressUpdate(TransactionProgress value);
    }
}
