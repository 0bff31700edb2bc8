using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Receives each new state value; the same listener as IChangeListener.
    /// </summary>
    public interface IListener<in T> : RtuAdmin.App.Utilities.IChangeListener<T>
    {
    }
}
