/*
 * Registers a single shared NullWorkflowRules, resolvable both as its own type and as
 * IWorkflowRules<WorkflowResult>.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows
{
    public class NullWorkflowRulesBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system
                .HasSingleton<NullWorkflowRules>()
                .Provides<NullWorkflowRules>()
                .Provides<IWorkflowRules<WorkflowResult>>();
        }
    }
}
