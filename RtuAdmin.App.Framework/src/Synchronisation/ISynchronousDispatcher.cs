using System.ComponentModel;

namespace RtuAdmin.App.Framework.Synchronisation
{
    /// <summary>
    /// The thread a command queue runs its commands on. Timers and other components marshal their
    /// calls onto it.
    /// </summary>
    public interface ISynchronousDispatcher : ISynchronizeInvoke
    {
    }
}
