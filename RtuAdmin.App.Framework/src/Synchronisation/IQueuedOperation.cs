/*
 * Handle to a queued operation, with a single Wait call.
 */
namespace RtuAdmin.App.Framework.Synchronisation
{
    public interface IQueuedOperation
    {
        void Wait();
    }
}
