/*
 * Test-connection transaction that does no I/O: Start reports success at once, assuming the data
 * link is connected. Also defines DcpTransactionException, a DcpProtocolException that carries
 * only a message.
 */
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.Framework.Protocol.DCP.Transactions
{
    public class DcpTestConnectionTransaction : TransactionReturningValueBase<VoidType>
    {
        public DcpTestConnectionTransaction(ITransactionListener<VoidType> listener, ILogger logger) : base(listener, "TestConnection", logger)
        {
        }

        public override void Start()
        {
            OnCompleted(Outcome.Succeeded, "Data link assumed connected.");
        }
    }

    public class DcpTransactionException : DcpProtocolException
    {
        public DcpTransactionException(string message) : base(message) {}
    }
}
