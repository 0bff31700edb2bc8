/*
 * A result for transactions with no payload. The base Value is fixed to VoidType.NoValue, so only
 * the transaction, outcome and message vary.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Transactions
{
    public class VoidTransactionResult : TransactionResult<VoidType>
    {
        public VoidTransactionResult(ITransaction transaction, Outcome outcome, string message) : base(transaction, outcome, message,
                                                                                                       VoidType.NoValue)
        {
        }
    }
}
