/*
 * A lazy proxy. The first read of Instance resolves T from the system definition and creates the
 * workflow named _name. Later reads return that same workflow, so every caller shares one
 * instance.
 */
using NDependencyInjection.interfaces;
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    public class WorkflowActivitySingleton<T> : IProxy<T> where T : NWorkflow.IWorkflowRules<WorkflowResult>
    {
        private readonly string _name;
        private readonly ISystemDefinition _system;
        private NWorkflow.IWorkflow<WorkflowResult> _activity;

        public WorkflowActivitySingleton(ISystemDefinition system, string name)
        {
            _system = system;
            _name = name;
        }

        public NWorkflow.IActivity<WorkflowResult> Instance
        {
            get { return _activity ?? (_activity = _system.Get<T>().CreateWorkflow(_name)); }
        }
    }
}
