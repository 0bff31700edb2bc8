/*
 * Bridges a model repository and a database-entity repository of the same kind, so callers can
 * search, fetch or create models by persistence ID. New rows are inserted in the entity repository
 * and then resolved to their model through the model repository. OnNew instead reloads an existing
 * entity from a DataRow, looks its model up by token and pushes the entity into that model with
 * OnChange. Subclasses reach both repository sets and the logger through the protected fields.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    public class LegacyInteropBase<TM, TE>
        where TM : IEntity
        where TE : IEntity, IDatabaseEntity<TE>
    {
        protected readonly IEntityRepositories _entityRepositories;
        private readonly IDatabaseEntityRepository<TE> _entityRepository;
        protected readonly ILogger _logger;
        protected readonly IModelRepositories _modelRepositories;
        private readonly IModelFromDbEntityRepository<TM> _modelRepository;

        protected LegacyInteropBase(IModelRepositories modelRepositories,
                                    IEntityRepositories entityRepositories,
                                    IModelFromDbEntityRepository<TM> modelRepository,
                                    IDatabaseEntityRepository<TE> entityRepository,
                                    ILogger logger)
        {
            _modelRepositories = modelRepositories;
            _entityRepositories = entityRepositories;
            _logger = logger;
            _modelRepository = modelRepository;
            _entityRepository = entityRepository;
        }

        public IQueryable<TM> SearchFor(Expression<Func<TM, bool>> predicate)
        {
            return _modelRepository.SearchFor(predicate);
        }

        public TM GetNew()
        {
            _logger.Debug("Creating.");
            var entity = _entityRepository.InsertNew();
            return _modelRepository.GetByReference(entity);
        }

        /// <summary>
        /// When no model has this persistence ID, GetNew runs instead, so a missing ID yields a
        /// model from a fresh insert rather than null; that model need not carry the requested ID.
        /// </summary>
        public TM GetById(int id)
        {
            var entity = _modelRepository.GetByPersistenceId(id);
            if (entity == null)
            {
                _logger.Debug("Could not find by ID {0}, creating new port.", id);
                entity = GetNew();
            }
            return entity;
        }

        private TM GetByReference(IEntity entity)
        {
            var model = _modelRepository.GetByToken(entity.Token);
            model.OnChange(entity);
            return model;
        }

        /// <summary>
        /// The entity with persistenceId is overwritten from dataRow before its model is looked up
        /// by token and notified, so OnChange sees the row's values.
        /// </summary>
        public TM OnNew(int persistenceId, DataRow dataRow)
        {
            var entity = _entityRepository.GetByPersistenceId(persistenceId);
            entity.LoadFrom(dataRow);
            var model = _modelRepository.GetByToken(entity.Token);
            model.OnChange(entity);

            return model;
        }
    }
}
