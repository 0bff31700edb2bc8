namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    /// <summary>
    /// Plain progress values, as an activity reports them or as a step's expected weight.
    /// </summary>
    public class ProgressInfo : IProgress
    {
        public ProgressInfo()
        {
            ProgressAvailable = true;
        }

        public string Message { get; set; }
        public double Completed { get; set; }
        public double Total { get; set; }
        public double StartingWeight { get; set; }
        public bool ProgressAvailable { get; set; }
        public IProgress Inner { get; set; }

        public double AccumulatedCompleted
        {
            get { return StartingWeight + Completed*Total; }
        }

        /// <summary>
        /// Returns where the next sibling's weight begins, so weights are laid out end to end.
        /// </summary>
        public double UpdateWeights(double startingWeight)
        {
            StartingWeight = startingWeight;
            return StartingWeight + Total;
        }
    }
}
