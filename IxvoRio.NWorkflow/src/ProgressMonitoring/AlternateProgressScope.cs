using System;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    /// <summary>
    /// Scope of alternative branches, of which a run takes only one: each branch is weighted from
    /// the same start, and the scope spans the longest of them.
    /// </summary>
    internal class AlternateProgressScope : ProgressScopeBase
    {
        public AlternateProgressScope(IProgressScopeService scopeService, IProgressScope parent)
            : base(scopeService, parent)
        {
        }

        public override string Name
        {
            get { return "_Alternate"; }
        }

        /// <summary>
        /// The branch that has run furthest; branches not taken add nothing.
        /// </summary>
        public override double TotalCompleted
        {
            get
            {
                double totalCompleted = 0;

                foreach (IProgressScope childScope in ChildScopes)
                    totalCompleted = Math.Max(totalCompleted, childScope.TotalCompleted);

                return totalCompleted;
            }
        }

        public override double UpdateWeights(double startingWeight)
        {
            double endingWeight = startingWeight;

            foreach (IProgressScope childScope in ChildScopes)
                endingWeight = Math.Max(endingWeight, childScope.UpdateWeights(startingWeight));

            return endingWeight;
        }
    }
}
