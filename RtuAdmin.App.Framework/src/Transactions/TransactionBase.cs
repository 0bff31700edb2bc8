/*
 * Common base for transactions, giving each one a numeric Id, a name and a child logger built from
 * the name.
 */
using IxvoRio.NWorkflow;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Transactions
{
    public abstract class TransactionBase : ITransaction
    {
        public readonly ILogger Logger;
        protected readonly object SyncRoot = new object();
        private static int NextId = 1;

        protected TransactionBase(string transactionName, ILogger logger)
        {
            // Ids count up from 1 across all instances. Once NextId reaches int.MaxValue it is
            // reset to 1, so ids never take the values 0 or int.MaxValue.
            Id = NextId++;
            if (NextId == int.MaxValue)
            {
                NextId = 1;
            }
            Name = transactionName;
            Logger = logger.GetChildFormatted("Transaction.{0}", transactionName);
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public abstract void OnCompleted(Outcome outcome, string message);


        public abstract void Start();

        public abstract void Stop();
    }
}
