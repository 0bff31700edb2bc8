/*
 * Fluent link that keeps an enclosing builder for Then through ThenScope and adds OnReturn.
 * OnReturn opens an ActionScope over the stored workflow rules, step rules, runner and system
 * definition. It passes the synchronous action gate's AddOnReturnAction method as a delegate. Each
 * OnReturn call builds a new ActionScope, and the stored fields are not changed after
 * construction.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow.Steps;
using IxvoRio.NWorkflow.Steps.Gates;

namespace IxvoRio.NWorkflow.Scopes
{
    public class InvokeThenScope<TResult, TStepResult, T> : ThenScope<T>
    {
        private readonly IStepRules<TStepResult> _rules;
        private readonly SynchronousActionGate<TResult> _synchronousActionGate;
        private readonly ISystemDefinition _system;
        private readonly IWorkflowRunner<TResult> _workflow;
        private readonly IWorkflowRules<TResult> _workflowRules;

        public InvokeThenScope(IWorkflowRules<TResult> workflowRules, IStepRules<TStepResult> rules, T inner, 
            SynchronousActionGate<TResult> synchronousActionGate, IWorkflowRunner<TResult> workflow, ISystemDefinition system)
            : base(inner)
        {
            _workflowRules = workflowRules;
            _rules = rules;
            _synchronousActionGate = synchronousActionGate;
            _workflow = workflow;
            _system = system;
        }

        public ActionScope<TResult, TStepResult> OnReturn()
        {
            return new ActionScope<TResult, TStepResult>(_workflowRules, _rules, _synchronousActionGate.AddOnReturnAction, _workflow, _system);
        }
    }
}
