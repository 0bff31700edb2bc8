/*
 * A record of a finished transaction. Outcome, Message and Progress are set only in the
 * constructor, while Value and Transaction stay publicly settable.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Transactions
{
    public class TransactionResult<T>
    {
        public TransactionResult(ITransaction transaction, NWorkflow.Outcome outcome, string message, T value)
        {
            Transaction = transaction;
            Value = value;
            Outcome = outcome;
            Message = message;
            // Progress is always built as Completed at 1.0 with the message "Completed", whatever
            // the outcome, so a failed result still reports full progress.
            Progress = new TransactionProgress
                       {
                               Message = "Completed",
                               Progress = 1.0,
                               State = TransactionState.Completed
                       };
        }

        public string Message { get; private set; }
        public NWorkflow.Outcome Outcome { get; private set; }
        public TransactionProgress Progress { get; private set; }
        public ITransaction Transaction { get; set; }
        public T Value { get; set; }

        public override string ToString()
        {
            // Message and Transaction are left out of the text. For example, Value 5 gives "Value:
            // 5. " followed by the outcome and the progress text.
            return string.Format("Value: {0}. {1} {2}", Value, Outcome, Progress);
        }
    }
}
