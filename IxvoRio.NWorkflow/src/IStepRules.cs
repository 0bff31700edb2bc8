/*
 * Exposes a step's configured rules as arrays of actions grouped by trigger (entry, leaving,
 * timeout, return and events), along with the progress settings the step reports against.
 */
using System;
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    public interface IStepRules
    {
        string StepRulesName { get; }
        Action OnProgressAction { get; }
        double OnProgressPercentage { get; }
        IProgress StepRuleProgress { get; }
        bool TimedProgress { get; set; }
        Action[] GetOnEventActions(object eventType);
        Action[] GetOnEntryActions();
        Action[] GetOnLeavingActions();
        Action[] GetOnTimeoutActions();
        /// <summary>
        /// Of these action groups, only leaving actions can be added through this non-generic form.
        /// </summary>
        void AddOnLeavingAction(Action action);
        Action[] GetOnReturnActions();
    }

    /// <summary>
    /// Adds per-result action lookup and a catch-all event action that receives the event value.
    /// </summary>
    public interface IStepRules<TStepResult> : IStepRules
    {
        Action[] GetOnResultActions(TStepResult result);
        void AddOnAnyEventAction(Action<object> action);
    }
}
