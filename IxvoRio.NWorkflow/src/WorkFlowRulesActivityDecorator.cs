/*
 * Builds a workflow that begins by starting an outer activity and then enters a step named _Run.
 * On entry, that step starts an ActivityListenerSpy made from the inner workflow and its listener.
 * The step then exits the whole workflow with whatever result of type T it gets.
 */
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    public class WorkFlowRulesActivityDecorator<T> : WorkflowRules<T>
    {
        private readonly IWorkflow<T> _innerWorkflow;
        private readonly IActivityListener<T> _innerWorkflowListener;
        private readonly IActivity<T> _outerActivity;

        public WorkFlowRulesActivityDecorator(IActivity<T> outerActivity, IWorkflow<T> innerWorkflow, IActivityListener<T> innerWorkflowListener) : base("")
        {
            _outerActivity = outerActivity;
            _innerWorkflow = innerWorkflow;
            _innerWorkflowListener = innerWorkflowListener;
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            // The name passed to EnterStep must match the step added below, or the transition
            // would find no step.
            OnBegin.Start(_outerActivity).Then.EnterStep("_Run"); ;

            using (var innerScope = AddStep<T>("_Run"))
            {
                innerScope.OnEntry.Start(new ActivityListenerSpy<T>(_innerWorkflow, _innerWorkflowListener));
                // Any result of type T from this step ends the workflow with that same value.
                innerScope.ExitWithAnyResult<T>();
            }
        }
    }
}
