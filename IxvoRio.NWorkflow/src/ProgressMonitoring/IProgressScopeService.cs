/*
 * Holds the current progress scope, lets a scope be left, and recomputes weights.
 */
namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    internal interface IProgressScopeService
    {
        IProgressScope CurrentScope { get; }
        void Leave(IProgressScope scope);
        double UpdateWeights(double startingWeight);
    }
}
