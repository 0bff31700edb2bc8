/*
 * Registers one RunActivityWorkflowRules, built right here around the activity given to this
 * builder. It is resolvable as its own type and as IWorkflowRules<WorkflowResult>, so every
 * resolution shares that one instance.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows
{
    public class RunActivityWorkflowRulesBuilder : ISubsystemBuilder
    {
        private readonly IActivity<Outcome> _connectedActivity;

        public RunActivityWorkflowRulesBuilder(IActivity<Outcome> connectedActivity)
        {
            _connectedActivity = connectedActivity;
        }

        public void Build(ISystemDefinition system)
        {
            system
                .HasInstance(new RunActivityWorkflowRules(system, _connectedActivity)).Provides<RunActivityWorkflowRules>().Provides<IWorkflowRules<WorkflowResult>>();
        }
    }
}
