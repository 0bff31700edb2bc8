/*
 * Registers one shared ImmediateSuccessWorkflowRules and provides it as
 * IImmediateSuccessWorkflowRules, so that interface resolves to that single instance.
 */
using NDependencyInjection.interfaces;

namespace RtuAdmin.App.Framework.Workflows
{
    public class ImmediateSuccessWorkflowRulesBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasSingleton<ImmediateSuccessWorkflowRules>().Provides<IImmediateSuccessWorkflowRules>();
        }
    }
}
