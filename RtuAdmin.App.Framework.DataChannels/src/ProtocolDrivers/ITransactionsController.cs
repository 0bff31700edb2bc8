using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    // a transaction queue that flows many/all tx channel functions
    public interface ITransactionsController : ITransactionOutcomeListener, ISynchronisable
    {
        /// <summary>
        /// True while a queued transaction is still being worked on.
        /// </summary>
        bool IsBusy { get; }
        /// <summary>
        /// Transactions are queued and run in the order they arrive.
        /// </summary>
        void Enqueue(ITransaction transaction);        
        /// <summary>
        /// Drops the transactions still waiting in the queue.
        /// </summary>
        void Flush();
        void Stop();
    }
}
