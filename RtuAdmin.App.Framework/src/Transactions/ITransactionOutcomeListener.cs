/*
 * Receives the outcome of a transaction together with the transaction itself.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Transactions
{
    public interface ITransactionOutcomeListener
    {
        void OnCompleted(Outcome outcome, ITransaction transaction);
    }
}
