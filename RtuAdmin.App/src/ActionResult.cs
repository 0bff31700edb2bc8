namespace RtuAdmin.App
{
    /// <summary>
    /// Outcome of a build or download step. The synonyms share a value.
    /// </summary>
    public enum ActionResult
    {
        Succeeded = 0,
        Success = Succeeded,
        Failed = 1,
        Failure = Failed,
        Canceled = 2,
        Cancel = Canceled
    }
}
