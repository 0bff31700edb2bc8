/*
 * Extends the response result with Start, which runs a DCP command as a task, and GetOutcome,
 * which folds a faulted or cancelled task into a final outcome.
 */
using System.Threading;
using System.Threading.Tasks;
using IxvoRio.NWorkflow;
using RtuAdmin.Framework.Protocol.DCP.Transactions;


namespace RtuAdmin.Framework.Protocol.DCP.TransportAdapter
{
    public interface IDcpTransportAdapter : IDcpResponseResult
    {
        Task<IDcpResponseResult> Start(DcpCommand command, CancellationToken cancellationToken);

        Outcome GetOutcome(Task task, CancellationTokenSource cancellationTokenSource);
    }
}
