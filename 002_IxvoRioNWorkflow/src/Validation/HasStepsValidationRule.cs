using System.Collections.Generic;

namespace IxvoRio.NWorkflow.Validation
{
    /// <summary>
    /// Passes only when at least one step has been registered; the rules argument is not consulted.
    /// </summary>
    public class HasStepsValidationRule : IValidationRule
    {
        private readonly Dictionary<string, IStepRules> _workflowRulesByStep;

        public HasStepsValidationRule(Dictionary<string, IStepRules> workflowRulesByStep)
        {
            _workflowRulesByStep = workflowRulesByStep;
        }

        public bool Validate<TResult>(WorkflowRules<TResult> rules)
        {
            return _workflowRulesByStep.Count > 0;
        }
    }
}
