/*
 * Passes validation when the stored step dictionary has at least one entry, counted at each
 * Validate call; the rules argument is unused.
 */
using System.Collections.Generic;

namespace IxvoRio.NWorkflow.Validation
{
    public class HasStepsValidationRule : IValidationRule
    {
        private readonly Dictionary<string, IStepRules> _stepsByName;

        public HasStepsValidationRule(Dictionary<string, IStepRules> stepsByName)
        {
            _stepsByName = stepsByName;
        }

        public bool Validate<TResult>(WorkflowRules<TResult> rules)
        {
            return _stepsByName.Count > 0;
        }
    }
}
