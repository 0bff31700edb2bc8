/*
 * Entity repository that can hold notifications and exposes a stack of restore points.
 */
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework.DataLayer
{
    public interface IRestorableEntityRepository<T> : IEntityRepository<T>, IHoldableNotifier where T : IEntity
    {
        IRestorePointsStack RestorePoints { get; }
    }
}
