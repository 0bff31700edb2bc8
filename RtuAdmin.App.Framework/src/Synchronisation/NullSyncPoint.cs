namespace RtuAdmin.App.Framework.Synchronisation
{
    /// <summary>
    /// A queued operation that has nothing to wait for.
    /// </summary>
    public class NullSyncPoint : IQueuedOperation
    {
        public void Wait()
        {
        }
    }
}
