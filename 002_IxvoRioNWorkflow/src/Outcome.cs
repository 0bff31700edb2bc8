namespace IxvoRio.NWorkflow
{
    /// <summary>
    /// Overall result of a run; Unknown is the default value.
    /// </summary>
    public enum Outcome
    {
        Unknown,

        Succeeded,
        Failed,
        Inconclusive,
        Cancelled
    }
}
