/*
 * Step progress listener whose two OnProgress overloads do nothing; NullStep passes one to its
 * progress monitor.
 */
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    internal class NullProgressListener : IStepProgressListener
    {
        public void OnProgress(IProgress progress)
        {
        }

        public void OnProgress(string stepName, IProgress progress)
        {
        }
    }
}
