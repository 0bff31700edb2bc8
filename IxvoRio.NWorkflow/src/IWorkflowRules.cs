/*
 * Describes how a workflow is defined and driven. The non-generic part covers progress, locking,
 * event delivery, validation, moving between steps, stopping and variables. The generic part adds
 * begin and end scopes, exiting with a result, setting or leaving with a step result, fetching a
 * step with its timer, and creating the workflow.
 */
using System;
using IxvoRio.NWorkflow.DotNetInterop;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Scopes;
using IxvoRio.NWorkflow.Steps;

namespace IxvoRio.NWorkflow
{
    public interface IWorkflowRules
    {
        ProgressData Progress { get; }
        object SyncRoot { get; }
        void OnEventFired(object eventValue);
        void Validate();
        void TransitionTo(string destinationStep);
        void Stop();
        void AddVariable<T>(T instance);
        string Name { get; }
    }

    public interface IWorkflowRules<TResult> : IWorkflowRules
    {
        OnBeginEndScope<TResult> OnBegin { get; }
        OnBeginEndScope<TResult> OnEnd { get; }
        void Exit(TResult result);
        void SetStepResult<TStepResult>(TStepResult result);
        void LeaveStep<TStepResult>(TStepResult result);
        IStep GetStep(string stepName, ITimer timer);
        IWorkflow<TResult> CreateWorkflow(string name);
        /// <summary>
        /// This overload lets the caller supply the timer factory.
        /// </summary>
        IWorkflow<TResult> CreateWorkflow(string name, ITimerFactory timerFactory);
    }
}
