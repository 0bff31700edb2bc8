/*
 * Adds a total, an availability flag, a nested inner progress and starting-weight members to
 * activity progress.
 */
namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    public interface IProgress : IActivityProgress
    {
        double AccumulatedCompleted { get; }
        double Total { get; set; }
        bool ProgressAvailable { get; }
        IProgress Inner { get; set; }
        double StartingWeight { get; set; }
        double UpdateWeights(double startingWeight);
    }
}
