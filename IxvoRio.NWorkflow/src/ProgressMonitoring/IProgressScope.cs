/*
 * Disposable internal node in a tree of progress scopes, taking child scopes and step rules and
 * reporting total completion.
 */
using System;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    internal interface IProgressScope : IDisposable
    {
        string Name { get; }
        IProgressScope Parent { get; }
        double TotalCompleted { get; }

        void Enter(IProgressScope childScope);
        void AddStep(IStepRules stepRules);
        double UpdateWeights(double startingWeight);
    }
}
