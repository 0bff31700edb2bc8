/*
 * Workflow rules that end at once with Succeeded and have no other steps.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows
{
    public class ImmediateSuccessWorkflowRules : NWorkflow.WorkflowRules<WorkflowResult>, IImmediateSuccessWorkflowRules
    {
        public ImmediateSuccessWorkflowRules() : base("ImmediateSuccess")
        {
        }

        protected override void BuildWorkflow()
        {
            // The step name entered here must match the name of the step added below.
            OnBegin.EnterStep("_Exit");

            using (var step = AddStep<WorkflowResult>("_Exit"))
            {
                step.OnEntry.Exit(WorkflowResult.Succeeded);
            }
        }

    }
}
