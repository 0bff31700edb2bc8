/*
 * Holds the current project: Set replaces Project, and Broadcaster is typed on this service
 * itself.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface ICurrentProjectService
    {
        IStateBroadcaster<ICurrentProjectService> Broadcaster { get; }
        IProject Project { get; }
        void Set(IProject project);
    }
}
