/*
 * Placeholder child that RootProgressScope holds until a real flow is entered. Reading Completed,
 * disposing it, entering a child scope or adding a step throws
 * WorkflowProgressConfigurationException. Name, TotalCompleted and UpdateWeights return fixed
 * values, so totals read as zero before any flow is defined.
 */
using IxvoRio.NWorkflow.Exceptions;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    internal class NullProgressScope : IProgressScope, System.IDisposable
    {
        public double Completed
        {
            get { throw new WorkflowProgressConfigurationException("Progress data has not been configured for this workflow."); }
        }

        public void Dispose()
        {
            throw new WorkflowProgressConfigurationException();
        }

        public string Name
        {
            get { return "_Null"; }
        }

        /// <summary>
        /// Never assigned in this class, so it stays null.
        /// </summary>
        public IProgressScope Parent { get; private set; }

        public double TotalCompleted
        {
            get { return 0; }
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
        /// Contributes no weight, and returns 0 rather than the starting weight it is given.
        /// </summary>
        public double UpdateWeights(double startingWeight)
        {
            return 0;
        }
    }
}
