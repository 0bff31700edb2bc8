/*
 * Model repository base that fills itself from a database-entity repository: Load takes every
 * entity, maps each one to its model through the base class's GetByReference and pushes the entity
 * into that model with OnChange.
 */
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public abstract class ModelFromDbEntityRepositoryBase<T> : RepositoryBase<T>, IModelFromDbEntityRepository<T>
        where T : class, RtuAdmin.App.Utilities.IChangeListener<object>, IEntity
    {
        private readonly ILogger _logger;

        protected ModelFromDbEntityRepositoryBase(IChangedBroadcaster<IRepository<T>> broadcaster, IEntityFactory<T> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger)
        {
            _logger = logger;
        }

        public void Load<TEntity>(IDatabaseEntityRepository<TEntity> entityRepository)
            where TEntity : IEntity
        {
            // ToArray reads the entities once, so the count logged afterwards matches the set that
            // was applied.
            var entities = entityRepository.GetAll().ToArray();
            foreach (var entity in entities)
            {
                var model = GetByReference(entity);
                model.OnChange(entity);
            }
            _logger.Trace("Loaded {0} models.", entities.Length);
        }
    }
}
