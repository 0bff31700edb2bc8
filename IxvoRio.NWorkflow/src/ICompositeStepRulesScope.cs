/*
 * Defines the rules of one composite step: each member returns an ActionScope that actions are
 * attached to, for entry, leaving, timeout, a given result, any unhandled result, a progress delta
 * or an event.
 */
using System;
using IxvoRio.NWorkflow.Scopes;

namespace IxvoRio.NWorkflow
{
    public interface ICompositeStepRulesScope<TResult, TStepResult> : IDisposable
    {
        ActionScope<TResult, TStepResult> OnEntry { get; }
        ActionScope<TResult, TStepResult> OnLeaving { get; }
        ActionScope<TResult, TStepResult> OnTimeout { get; }

        ActionScope<TResult, TStepResult> OnAnyUnhandledResult { get; }
        ActionScope<TResult, TStepResult> OnResult(TStepResult result);

        /// <summary>
        /// T must be both this step's result type and the workflow's result type.
        /// </summary>
        void ExitWithAnyResult<T>() where T : TStepResult, TResult;

        ActionScope<TResult, TStepResult> OnProgress(double percentageDelta);

        ActionScope<TResult, TStepResult> OnEvent<TEvent>(TEvent eventValue);
    }
}
