/*
 * Entity repository that can hold notifications, exposes a restore-point stack, and builds an
 * entity from a new DataRow through OnNew.
 */
using System.Data;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    public interface IDatabaseEntityRepository<T> : IEntityRepository<T>, IHoldableNotifier where T : IEntity
    {
        IRestorePointsStack RestorePoints { get; }
        IEntity OnNew(DataRow dataRow);
    }
}
