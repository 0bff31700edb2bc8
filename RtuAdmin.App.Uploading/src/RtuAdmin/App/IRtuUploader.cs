/*
 * Contract for creating an imported RTU as a queued operation that reports its workflow outcome.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Synchronisation;

namespace RtuAdmin.App
{
    public interface IRtuUploader
    {
        IQueuedOperation CreateImportedRTU(string projectPassword, ICompletedListener<IxvoRio.NWorkflow.Outcome> listener);
    }
}
