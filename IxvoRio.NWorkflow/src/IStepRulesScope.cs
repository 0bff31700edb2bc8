namespace IxvoRio.NWorkflow
{
    /// <summary>
    /// Rules for one plain step: those of any step, plus its expected duration and whether it
    /// reports progress.
    /// </summary>
    public interface IStepRulesScope<TResult, TStepResult> : ICompositeStepRulesScope<TResult, TStepResult>
    {
        DurationScope Duration { get; }
        bool ProgressAvailable { get; set; }
    }
}
