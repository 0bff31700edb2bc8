/*
 * Defines a step whose work is a whole nested workflow. The constructor builds that workflow from
 * the given rules with the outer runner's timer factory. It then replaces the progress objects
 * that the base constructor set, so this step reports the inner workflow's progress. Finally it
 * registers an entry action that starts the inner workflow each time the step is entered.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow.DotNetInterop;
using IxvoRio.NWorkflow.Steps;

namespace IxvoRio.NWorkflow
{
    public class CompositeStepRules<TResult, TStepResult> : Step<TResult, TStepResult>
    {
        private readonly IWorkflow<TStepResult> _innerWorkflow;
        private readonly IWorkflowRunner<TResult> _workflowRunner;

        public CompositeStepRules(IWorkflowRunner<TResult> workflowRunner, IWorkflowRules<TResult> workflowRules, string name, IWorkflowRules<TStepResult> innerWorkflowRules, ISystemDefinition system)
            : base(workflowRunner, workflowRules, name, system)
        {
            _workflowRunner = workflowRunner;
            // The inner workflow is built once here and reused on every entry of this step.
            _innerWorkflow = innerWorkflowRules.CreateWorkflow(name, _workflowRunner.TimerFactory);
            StepRuleProgress = _innerWorkflow.Progress;
            // Overwrites the Progress that the base constructor created around its own placeholder
            // ProgressInfo.
            Progress = new StepProgressMonitor(StepRuleProgress, workflowRunner, this, StepRuleProgress.ProgressAvailable, _logger);

            OnEntry.Start(_innerWorkflow);
        }
    }
}
