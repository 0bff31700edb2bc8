/*
 * Shared base for progress scopes that own a list of child scopes. Enter appends nested scopes.
 * AddStep wraps each step in a StepProgressScope and appends it, but first rejects a step whose
 * name matches an existing child's Name. Disposing the scope tells the scope service to Leave it,
 * which moves the service's current scope back to Parent.
 */
using System.Collections.Generic;
using IxvoRio.NWorkflow.Exceptions;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    internal abstract class ProgressScopeBase : IProgressScope, System.IDisposable
    {
        protected readonly List<IProgressScope> ChildScopes = new List<IProgressScope>();
        private readonly IProgressScopeService _scopeService;

        protected ProgressScopeBase(IProgressScopeService scopeService, IProgressScope parent)
        {
            Parent = parent;
            _scopeService = scopeService;
        }

        public IProgressScope Parent { get; private set; }
        public abstract string Name { get; }
        public abstract double TotalCompleted { get; }

        public void AddStep(IStepRules stepRules)
        {
            foreach (IProgressScope childScope in ChildScopes)
            {
                // Compares with the Name of every child, nested scopes included, using ordinal
                // string equality.
                if (childScope.Name == stepRules.StepRulesName)
                {
                    throw new WorkflowProgressConfigurationException(string.Format("A workflow step of the name '{0}' has already been added ot the progress scope.", stepRules.StepRulesName));
                }
            }
            ChildScopes.Add(new StepProgressScope(stepRules));
        }

        public void Enter(IProgressScope childScope)
        {
            ChildScopes.Add(childScope);
        }

        public abstract double UpdateWeights(double startingWeight);

        void System.IDisposable.Dispose()
        {
            _scopeService.Leave(this);
        }
    }
}
