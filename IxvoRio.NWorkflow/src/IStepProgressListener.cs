/*
 * Receives progress reports tagged with the name of the reporting step.
 */
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    public interface IStepProgressListener
    {
        void OnProgress(string stepName, IProgress progress);
    }
}
