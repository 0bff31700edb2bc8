/*
 * Workflow-level progress figure on the weight scale used by the scope tree. UpdateWeights fixes
 * where this workflow starts and how much weight its scopes span. AccumulatedCompleted maps the
 * fraction Completed into that span.
 */
using System;

namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    public class WorkflowProgressMonitor<T> : IProgress, IActivityProgress
    {
        private readonly IProgressScopeService _scopeService;
        private IProgress _inner;

        internal WorkflowProgressMonitor(IProgressScopeService scopeService)
        {
            _scopeService = scopeService;
            ProgressAvailable = true;
            Message = string.Empty;
        }

        public bool ProgressAvailable { get; private set; }

        public double UpdateWeights(double startingWeight)
        {
            StartingWeight = startingWeight;
            startingWeight = _scopeService.UpdateWeights(startingWeight);
            // Example: with a start of 2 and scopes returning 5, Total is 3 and 5 is passed on to
            // the caller.
            Total = startingWeight - StartingWeight;
            return startingWeight;
        }

        public IProgress Inner
        {
            get { return _inner; }
            set
            {
                _inner = value;
                UpdateCompleted();
            }
        }

        public double Total { get; set; }
        public string Message { get; set; }
        public double AccumulatedCompleted
        {
            get
            {
                // With StartingWeight 2 and Total 3, Completed 0.5 gives 3.5; a NaN Completed or a
                // Total of 0 or less gives StartingWeight + Total.
                if (!double.IsNaN(Completed) && Total > 0)
                {
                    return StartingWeight + Completed*Total;                    
                }
                return StartingWeight + Total;
            }
        }

        public double Completed { get; set; }
        public double StartingWeight { get; set; }
        
        private void UpdateCompleted()
        {
        }
    }
}
