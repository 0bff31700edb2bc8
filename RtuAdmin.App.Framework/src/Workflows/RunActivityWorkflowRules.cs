/*
 * A workflow named "External" with one step that starts the activity it was given. Any result the
 * step does not otherwise handle ends the workflow as Succeeded, whatever outcome the activity
 * reports.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows
{
    public class RunActivityWorkflowRules : WorkflowRules<WorkflowResult>
    {
        private readonly IActivity<Outcome> _activity;

        public RunActivityWorkflowRules(ISystemDefinition system, IActivity<Outcome> activity) 
            : base("External", system)
        {
            _activity = activity;
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();
            OnBegin.EnterStep("ExStep");
            using (var step = AddStep<Outcome>("ExStep"))
            {
                step.OnEntry.Start(_activity);
                step.OnAnyUnhandledResult.Exit(WorkflowResult.Succeeded);
            }
        }
    }
}
