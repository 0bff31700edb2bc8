/*
 * Hears an activity's progress and completion, plus per-step progress from its base interface.
 */
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow
{
    public interface IActivityListener<T> : IStepProgressListener
    {
        void OnProgress(IActivityProgress progress);
        void OnCompleted(IActivity<T> activity);
    }
}
