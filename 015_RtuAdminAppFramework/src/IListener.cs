using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Receives each new state value.
    /// </summary>
    public interface IListener<in T>
    {
        void OnChange(T state);
    }
}
