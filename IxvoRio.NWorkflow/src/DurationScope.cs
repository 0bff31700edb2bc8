/*
 * Fluent settings for one step's rules: IsExpectedToBe stores the given weight as the step's
 * expected progress Total, and UseForProgress turns on timed progress; both return this, so calls
 * can be chained.
 */
using NLog;

namespace IxvoRio.NWorkflow
{
    public class DurationScope
    {
        private readonly IStepRules _stepRules;
        private Logger _logger;

        public DurationScope(IStepRules stepRules)
        {
            _stepRules = stepRules;
            _logger = LogManager.GetLogger("NWorkflow.Step");
        }

        public DurationScope IsExpectedToBe(double weight)
        {
            _stepRules.StepRuleProgress.Total = weight;
            return this;
        }

        public DurationScope UseForProgress()
        {
            _stepRules.TimedProgress = true;
            return this;
        }
    }
}
