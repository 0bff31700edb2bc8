/*
 * Mutable progress report holding a message and a completed amount.
 */
namespace IxvoRio.NWorkflow.ProgressMonitoring
{
    public interface IActivityProgress
    {
        string Message { get; set; }
        double Completed { get; set; }
    }
}
