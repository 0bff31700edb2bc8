/*
 * Implements IProjectStateListener with three OnChange overloads, all empty, so every project,
 * load-state and busy-state notification is ignored.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    public class NullProjectStateListener : IProjectStateListener
    {
        public void OnChange(IProject state)
        {
        }

        public void OnChange(IProject sender, LoadState state)
        {
        }

        public void OnChange(IProject sender, BusyStateId state)
        {
        }
    }
}
