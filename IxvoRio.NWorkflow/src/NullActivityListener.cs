/*
 * Listener that ignores activity progress, activity completion and per-step progress: each of its
 * three callbacks has an empty body.
 */
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    public class NullActivityListener<T> : IActivityListener<T>, IStepProgressListener
    {
        public void OnProgress(IActivityProgress progress)
        {
        }

        public void OnCompleted(IActivity<T> activity)
        {
        }

        public void OnProgress(string stepName, ProgressMonitoring.IProgress progress)
        {
        }
    }
}
