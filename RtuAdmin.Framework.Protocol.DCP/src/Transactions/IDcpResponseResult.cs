/*
 * Result of a DCP exchange: its outcome, a text summary and the raw response bytes.
 */
using IxvoRio.NWorkflow;


namespace RtuAdmin.Framework.Protocol.DCP.Transactions
{
    public interface IDcpResponseResult
    {
        Outcome Outcome { get; }

        string ResultText { get; }

        byte[] Response { get; }
    }
}
