namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// InProgress sits among the outcomes, so a result can be read before the workflow finishes.
    /// </summary>
    public enum WorkflowResult
    {
        Unknown = 0,
        InProgress = 1,
        Succeeded = 2,
        Cancelled = 3,
        Failed = 4
    }
}
