/*
 * A workflow named "Null" that enters a single step and reports Succeeded once a 10 ms timer
 * expires. The step does no other work.
 */
using System;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows
{
    public class NullWorkflowRules : WorkflowRules<WorkflowResult>
    {
        public NullWorkflowRules(ISystemDefinition system) : base("Null", system)
        {
        }

        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            OnBegin.EnterStep("NullStep");

            using (var step = AddStep<Outcome>("NullStep"))
            {
                // The timeout is the only exit, so success always comes about 10 ms after entry.
                step.OnEntry.StartTimer(TimeSpan.FromMilliseconds(10.0));
                step.OnTimeout.Exit(WorkflowResult.Succeeded);
            }
        }
    }
}
