/*
 * Fits a single step's rules into the progress-scope tree as a leaf. It reports the step's
 * weighted completion and hands weight layout to the step's rule progress. Calls that would nest
 * scopes, add steps or dispose it throw a progress configuration exception.
 */
using System;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.Steps;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    class StepProgressScope : IProgressScope
    {
        private readonly IStepRules _stepRules;

        public StepProgressScope(IStepRules stepRules)
        {
            _stepRules = stepRules;
        }

        void IDisposable.Dispose()
        {
            throw new WorkflowProgressConfigurationException();
        }

        public IProgressScope Parent { get; private set; }

        public double TotalCompleted
        {
            get
            {
                // Assumes the rules object is also an IStep; the cast throws otherwise.
                var progress = ((IStep) _stepRules).Progress;
                // Example: Completed 0.5 with Total 4 gives 2. A NaN completion, or a total below
                // double.Epsilon, counts as 0.
                if (!double.IsNaN(progress.Completed) && progress.Total >= double.Epsilon)
                {
                    return progress.Completed*progress.Total;
                }
                return 0;
            }
        }

        public void Enter(IProgressScope childScope)
        {
            throw new WorkflowProgressConfigurationException();
        }

        public void AddStep(IStepRules stepRules)
        {
            throw new WorkflowProgressConfigurationException();
        }

        /// <summary>
        /// Returns the weight at which the next scope starts, as computed by the step's rule
        /// progress.
        /// </summary>
        public double UpdateWeights(double startingWeight)
        {
            return _stepRules.StepRuleProgress.UpdateWeights(startingWeight);
        }

        public string Name { get { return _stepRules.StepRulesName; } }
    }
}
