/*
 * Workflow outcome codes. Completed and Pass share Succeeded's value, so one switch statement
 * cannot hold separate case labels for them.
 */
namespace RtuAdmin.App.Framework
{
    public enum WorkflowResult
    {
        Unknown = 0,
        InProgress = 1,
        Succeeded = 2,
        Cancelled = 3,
        Failed = 4,
        Completed = Succeeded,
        Pass = Succeeded,
        Inconclusive = 5,
        Rejected = 6,
        CommunicationFailed = 7,
        LogicErrorDecline = 8,
        Other = 9,
        Terminated = 10,
        Aborted = 11,
        FailedToCompleteRequest = 12,
        FailedUnexpectedResult = 13
    }
}
