/*
 * A backup point repository that also exposes a separate repository of user backups, can hold its
 * notifications, and can be saved.
 */
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public interface IBackupModelRepositories : IRepository<IBackupPointModel>, IHoldableNotifier
    {
        IRepository<IBackupPointModel> UserBackups { get; }
        void Save();
    }
}
