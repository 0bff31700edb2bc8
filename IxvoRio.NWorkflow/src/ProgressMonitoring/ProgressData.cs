/*
 * Builds a tree of progress scopes under a RootProgressScope and keeps _currentScope as the point
 * where new scopes and steps attach. Sequence and AlternativeFlows create a child scope, attach it
 * and move into it. Disposing a ProgressScopeBase calls Leave, which moves back to that scope's
 * parent. Steps, weight updates and totals all go to the current scope.
 */
using System;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    public class ProgressData : IProgressScopeService
    {
        private readonly IProgressScope _rootScope;
        private IProgressScope _currentScope;

        public ProgressData()
        {
            _rootScope = new RootProgressScope();
            _currentScope = _rootScope;
            // Fills the root's single child slot, so later scopes nest inside this one; if Leave
            // ever returns to the root, a further Sequence makes RootProgressScope.Enter throw.
            AddSequentialChildScope();
        }

        public IDisposable Sequence
        {
            get
            {
                return AddSequentialChildScope();
            }
        }

        public IDisposable AlternativeFlows
        {
            get
            {
                var scope = new AlternateProgressScope(this, _currentScope);
                Add(scope);
                return scope;
            }
        }

        public double UpdateWeights(double startingWeight)
        {
            return _currentScope.UpdateWeights(startingWeight);
        }

        IProgressScope IProgressScopeService.CurrentScope
        {
            get { return _currentScope; }
        }

        public double TotalCompleted
        {
            get { return _currentScope.TotalCompleted; }
        }

        void IProgressScopeService.Leave(IProgressScope scope)
        {
            _currentScope = scope.Parent;
        }

        private SequentialProgressScope AddSequentialChildScope()
        {
            var childScope = new SequentialProgressScope(this, _currentScope);
            Add(childScope);
            return childScope;
        }

        private void Add(IProgressScope childScope)
        {
            _currentScope.Enter(childScope);
            _currentScope = childScope;
        }

        public void AddStep(IStepRules stepRules)
        {
            _currentScope.AddStep(stepRules);
        }
    }
}
