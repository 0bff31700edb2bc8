/*
 * A progress scope whose values come entirely from its child scopes, visited in ChildScopes order:
 * completed amounts are summed and weight updates are chained.
 */
namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    internal class SequentialProgressScope : ProgressScopeBase
    {
        public SequentialProgressScope(IProgressScopeService scopeService, IProgressScope parent)
            : base(scopeService, parent)
        {
        }

        public override string Name
        {
            get { return "_Sequential"; }
        }

        public override double TotalCompleted
        {
            get
            {
                // With no child scopes, the total stays 0.
                double totalCompleted = 0;

                foreach (IProgressScope childScope in ChildScopes)
                    totalCompleted += childScope.TotalCompleted;

                return totalCompleted;
            }
        }

        public override double UpdateWeights(double startingWeight)
        {
            // Each child gets the weight the previous child returned, so order matters; with no
            // children, the input comes back unchanged.
            foreach (IProgressScope childScope in ChildScopes)
                startingWeight = childScope.UpdateWeights(startingWeight);

            return startingWeight;
        }
    }
}
