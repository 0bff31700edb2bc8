/*
 * Defines a two-step workflow that runs the inner workflow only when a permission activity returns
 * the grant value. Begin enters "Condition", which starts the permission activity. A result equal
 * to _grantValue moves to "Run"; any other result exits with _onDenied. "Run" starts the inner
 * workflow and exits with whatever enum value it returns, so T must be an enum or building throws
 * WorkflowConfigurationException.
 */
using IxvoRio.NWorkflow.Steps;

namespace IxvoRio.NWorkflow
{
    public class ConditionalRunWorkFlowRules<TCondition, T> : WorkflowRules<T>
    {
        private readonly IActivity<TCondition> _getPermissionActivity;
        private readonly TCondition _grantValue;
        private readonly IWorkflow<T> _innerWorkflow;
        private readonly T _onDenied;

        public ConditionalRunWorkFlowRules(IActivity<TCondition> getPermissionActivity, IWorkflow<T> innerWorkflow, TCondition grantValue, T onDenied)
            : base("")
        {
            _getPermissionActivity = getPermissionActivity;
            _innerWorkflow = innerWorkflow;
            _grantValue = grantValue;
            _onDenied = onDenied;
        }

        protected override void BuildWorkflow()
        {
            // Keeps any steps or begin actions that a base class adds before this class adds its
            // own.
            base.BuildWorkflow();

            OnBegin.EnterStep("Condition");
            // Condition step
            using (var stepRules = AddStep<TCondition>("Condition"))
            {
                stepRules.OnEntry.Start(_getPermissionActivity);
                // Only a result equal to _grantValue has a specific action, so any other result
                // falls through to the default action below.
                stepRules.OnResult(_grantValue).TransitionTo("Run");
                stepRules.OnAnyUnhandledResult.Exit(_onDenied);
            }
            // Run step
            using (var stepRules = AddStep<T>("Run"))
            {
                stepRules.OnEntry.Start(_innerWorkflow);
                // Maps each value of T to an exit with that same value, so the outer workflow
                // reports the inner workflow's result unchanged.
                stepRules.ExitWithAnyResult<T>();
            }
        }
    }
}
