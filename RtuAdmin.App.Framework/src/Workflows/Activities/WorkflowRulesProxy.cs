using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Workflows.Activities
{
    /// <summary>
    /// Hands out one workflow made from the given workflow rules, created on first use.
    /// </summary>
    public class WorkflowRulesProxy<T> : IProxy<T> where T : NWorkflow.IWorkflowRules<WorkflowResult>
    {
        private readonly string _name;
        private readonly T _rules;
        private NWorkflow.IWorkflow<WorkflowResult> _activity;

        public WorkflowRulesProxy(T rules, string name)
        {
            _rules = rules;
            _name = name;
        }

        public NWorkflow.IActivity<WorkflowResult> Instance
        {
            get { return _activity ?? (_activity = _rules.CreateWorkflow(_name)); }
        }
    }
}
