using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Hears of a project's changes, and of its load state and busy state as they move on.
    /// </summary>
    public interface IProjectStateListener : IChangeListener<IProject>, IChangeListener<IProject, LoadState>,
        IChangeListener<IProject, BusyStateId>
    {
    }
}
