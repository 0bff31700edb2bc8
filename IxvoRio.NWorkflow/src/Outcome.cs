namespace IxvoRio.NWorkflow
{
    /// <summary>
    /// Overall result of a run; Unknown is the default value. Names of one meaning share a value,
    /// since steps choose their next step by value: an activity that ends Success or Completed
    /// moves on a step waiting for Succeeded, Continue or WaitForever. Unknown (also Undefined,
    /// InProgress, Repeat) means not done yet. Warning, like Ok, ends a connection without
    /// running its main work.
    /// </summary>
    public enum Outcome
    {
        Unknown,
        Undefined = Unknown,
        InProgress = Unknown,
        Repeat = Unknown,

        // Mono prints a value as the name its binary search over the names (in declaration
        // order) lands on, here the third of this value's names: Succeeded stands there.
        Success,
        Continue = Success,
        Succeeded = Success,
        Completed = Succeeded,
        Complete = Succeeded,
        WaitForever = Succeeded,
        Normal = Succeeded,

        Failed,
        Failure = Failed,
        Error = Failed,
        ErrorFailure = Failed,
        HardwareFailed = Failed,

        Inconclusive,
        FailedWithInconclusiveResult = Inconclusive,

        Cancelled,
        Canceled = Cancelled,
        Aborted = Cancelled,
        Abort = Cancelled,

        TimedOut,
        Rejected,
        FileMismatch,
        Halted,

        Ok,
        Warning = Ok,

        Terminate,
        Redo
    }
}
