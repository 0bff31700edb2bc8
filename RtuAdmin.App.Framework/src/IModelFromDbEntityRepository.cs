/*
 * A repository of T that Load fills from a database entity repository. TEntity is chosen per call,
 * so it may differ from T.
 */
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework
{
    public interface IModelFromDbEntityRepository<T> : IRepository<T>, IHoldableNotifier where T : IEntity
    {
        void Load<TEntity>(IDatabaseEntityRepository<TEntity> entityRepository) where TEntity : IEntity;
    }
}
