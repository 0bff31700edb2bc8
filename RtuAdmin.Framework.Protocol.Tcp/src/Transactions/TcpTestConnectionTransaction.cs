/*
 * Health check that completes at once with Success and a fixed message, without sending anything
 * over the network; its name is always "Test connection health".
 */
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.Framework.Protocol.Tcp.Transactions
{
    public class TcpTestConnectionTransaction : TransactionReturningValueBase<VoidType>
    {
        public TcpTestConnectionTransaction(IDataStream dataStream, ITransactionListener<VoidType> listener, ILogger logger) : base(listener, "Test connection health", logger)
        {
        }

        public override void Start()
        {
            OnCompleted(Outcome.Success, "Connection managed by underlying keep alive.");
        }
    }
}
