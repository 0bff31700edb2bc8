using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.ProtocolDrivers
{
    /// <summary>
    /// Outcomes a driver transaction reports. Each is cast to Outcome, so each takes the value of
    /// the Outcome of the same meaning.
    /// </summary>
    public enum TransactionOutcome
    {
        Succeeded = (int) Outcome.Succeeded,
        Failed = (int) Outcome.Failed,
        Cancelled = (int) Outcome.Cancelled,
        Incomplete = (int) Outcome.InProgress,
        TimedOut = (int) Outcome.TimedOut
    }
}
