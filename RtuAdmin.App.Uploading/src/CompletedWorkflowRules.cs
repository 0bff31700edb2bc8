/*
 * Builds a two-step workflow that waits 50 ms, then runs activity T and exits with its result.
 * BuildWorkflow sends OnBegin to the delay step, and the delay's timeout moves to "Completed".
 * There Aborted and Succeeded pass straight through, and any other result exits as
 * FailedUnexpectedResult.
 */
using System;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.Steps;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Uploading
{
    public class CompletedWorkflowRules<T> : WorkflowRules<WorkflowResult>, ICompletedWorkflowRules
        where T : IActivity<WorkflowResult>
    {
        public CompletedWorkflowRules(ISystemDefinition system) : base("UploadCompletedWorkflow", system)
        {
        }


        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            // Step names are matched as plain strings, so this name and the AddStep names below
            // must stay identical.
            OnBegin.EnterStep("_StartDelayForOtherDialogsToClose");

            using (Step<WorkflowResult, WorkflowResult> delayStep = AddStep<WorkflowResult>("_StartDelayForOtherDialogsToClose"))
            {
                delayStep.OnEntry.StartTimer(TimeSpan.FromMilliseconds(50));
                delayStep.OnTimeout.TransitionTo("Completed");
            }
            using (Step<WorkflowResult, WorkflowResult> completed = AddStep<WorkflowResult>("Completed"))
            {
                completed.OnEntry.StartActivity<T>();
                completed.OnResult(WorkflowResult.Aborted).Exit(WorkflowResult.Aborted);
                completed.OnResult(WorkflowResult.Succeeded).Exit(WorkflowResult.Succeeded);
                completed.OnAnyUnhandledResult.Exit(WorkflowResult.FailedUnexpectedResult);
                // The final step reports no progress of its own.
                completed.ProgressAvailable = false;
            }
        }
    }
}
