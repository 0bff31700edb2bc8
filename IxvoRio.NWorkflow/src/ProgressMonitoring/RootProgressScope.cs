/*
 * Top of the progress scope tree, holding at most one child scope. It starts with a
 * NullProgressScope as that child, so steps added before a flow is defined get the null scope's
 * behaviour. Enter replaces that child once and throws on any later call. AddStep, UpdateWeights
 * and TotalCompleted are forwarded to the current child.
 */
using System;
using IxvoRio.NWorkflow.Exceptions;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    internal class RootProgressScope : IProgressScope, IDisposable
    {
        private readonly NullProgressScope _nullScope;
        private IProgressScope _childScope;

        public RootProgressScope()
        {
            _nullScope = new NullProgressScope();
            _childScope = _nullScope;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Never assigned, so the root's Parent stays null.
        /// </summary>
        public IProgressScope Parent { get; private set; }
        public double TotalCompleted
        {
            get { return _childScope.TotalCompleted; }
        }

        public void Enter(IProgressScope childScope)
        {
            if (!ReferenceEquals(_childScope, _nullScope))
            {
                throw new WorkflowProgressConfigurationException("Progress flow may only be defined once.");
            }
            _childScope = childScope;
        }
    
        public void AddStep(IStepRules stepRules)
        {
            _childScope.AddStep(stepRules);
        }
        
        public double UpdateWeights(double startingWeight)
        {
            return _childScope.UpdateWeights(startingWeight);
        }

        public string Name
        {
            get { return "_Root"; }
        }
    }
}
