/*
 * Transaction that does nothing: start, stop and completion are all ignored. Its Id is always 0, a
 * value TransactionBase never hands out.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Transactions
{
    public class NullTransaction : ITransaction
    {
        public NullTransaction()
        {
            Name = "Null transaction";
        }

        public int Id => 0;

        public string Name { get; set; }

        public void OnCompleted(Outcome outcome, string message)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
