/*
 * Workflow activity with an Outcome result that also exposes a value of type T.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Transactions
{
    public interface ITransactionActivity<T> : IActivity<Outcome>
    {
        T Value { get; }
    }
}
