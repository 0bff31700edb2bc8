/*
 * Holds the current project and notifies listeners through the state broadcaster whenever Set is
 * called.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Models;

namespace RtuAdmin.App
{
    public class CurrentProjectService : ICurrentProjectService
    {
        public CurrentProjectService(IStateBroadcaster<ICurrentProjectService> stateBroadcaster)
        {
            Broadcaster = stateBroadcaster;
        }

        public IStateBroadcaster<ICurrentProjectService> Broadcaster { get; private set; }
        public IProject Project { get; private set; }

        public void Set(IProject project)
        {
            Project = project;
            // The broadcast follows the assignment, so Project already holds the new value, and it
            // fires even when the same project is set again.
            Broadcaster.OnChange(this);
        }
    }
}
