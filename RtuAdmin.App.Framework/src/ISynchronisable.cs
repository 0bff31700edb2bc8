/*
 * Exposes the object to lock on when using the implementer.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface ISynchronisable
    {
        object SyncRoot { get; }
    }
}
