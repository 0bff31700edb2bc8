/*
 * Extends the in-memory repository with what the database layer needs: a stack of restore points
 * built over this repository, and a way to add an entity for a newly seen data row.
 */
using System.Data;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    public class DatabaseEntityRepositoryBase<T, TImage> : RepositoryBase<T>, IDatabaseEntityRepository<T> 
        where T : class, IChangeListener<object>, IDatabaseEntity<T>, IEntity, IRestorable<TImage>
        where TImage : EntityBase<T, TImage>.SerializableImageBase
    {
        private readonly IEntityFactory<T> _entityFactory;
        private readonly ILogger _logger;

        protected DatabaseEntityRepositoryBase(IChangedBroadcaster<IRepository<T>> broadcaster, IEntityFactory<T> entityFactory, ILogger logger) : base(broadcaster, entityFactory, logger)
        {
            _entityFactory = entityFactory;
            _logger = logger;
            // RestorePoints is assigned only here, since its setter is private.
            RestorePoints = new RestorePointsStack<T, TImage>(this, this);
        }

        public IRestorePointsStack RestorePoints { get; private set; }

        /// <summary>
        /// Creates the entity through the factory without a token and adds it as a placeholder,
        /// which may notify listeners. It then loads the row's values into the entity and returns
        /// it as IEntity.
        /// </summary>
        public IEntity OnNew(DataRow dataRow)
        {
            var entity = InsertNew();
            entity.LoadFrom(dataRow);
            _logger.Debug("On new {0}", entity);
            return entity;
        }

        /// <summary>
        /// Like InsertNew, except that the factory receives the given token, so the entity is
        /// stored under that token.
        /// </summary>
        private T GetNew(EntityToken token)
        {
            var entity = _entityFactory.Create(token);
            return Insert(entity);
        }
    }
}
