/*
 * Listener that keeps only the most recent completion result and ignores progress.
 * TransactionReturningValueBase.Stop installs it so that later completions are swallowed.
 */
namespace RtuAdmin.App.Framework.Transactions
{
    public class NullTransactionListener<T> : ITransactionListener<T>
    {
        public TransactionResult<T> Result { get; private set; }
        public void OnCompleted(TransactionResult<T> value)
        {
            Result = value;
        }

        public void OnProgressUpdate(TransactionProgress value)
        {
        }
    }
}
