/*
 * A broadcaster whose notifications can be suspended and later resumed.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IStateBroadcaster
    {
        void Suspend();
        void Resume();
    }
}
