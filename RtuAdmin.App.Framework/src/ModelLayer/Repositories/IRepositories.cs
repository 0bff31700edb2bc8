/*
 * Contract for a set of repositories that can suspend and resume notifications and can create a
 * state broadcaster for a repository of any IEntity type.
 */
using RtuAdmin.App.Framework.DataLayer;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public interface IRepositories
    {
        void SuspendNotifications();
        void ResumeNotifications();
        StateBroadcaster<IRepository<T>> CreateStateBroadcaster<T>() where T : IEntity;
    }
}
