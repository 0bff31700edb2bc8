/*
 * Receives each new state value through OnStateChange.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IStateListener<in T>
    {
        void OnStateChange(T value);
    }
}
