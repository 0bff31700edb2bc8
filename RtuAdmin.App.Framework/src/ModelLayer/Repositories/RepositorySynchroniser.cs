/*
 * Makes a model repository hold exactly one model for each entity token. It takes one snapshot of
 * all entities. It then deletes every model whose token no entity has, and inserts a new model for
 * each entity that has no model, passing the entity to InsertNew. For example, with entities {A,B}
 * and models {B,C}, model C is deleted and a model is created for A.
 */
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class RepositorySynchroniser<Tm, Te> where Te : IEntity where Tm : IEntity
    {
        private readonly IRepository<Te> _entityRepository;
        private readonly ILogger _logger;
        private readonly IRepository<Tm> _modelRepository;

        public RepositorySynchroniser(IRepository<Tm> modelRepository, IRepository<Te> entityRepository, ILogger logger)
        {
            _modelRepository = modelRepository;
            _entityRepository = entityRepository;
            _logger = logger;
        }

        public void Synchronise()
        {
            var entities = _entityRepository.GetAll().ToArray();
            // Orphans are removed first, so AddNew builds its model lookup after those deletions.
            RemoveOrphans(entities);
            AddNew(entities);
        }

        private void AddNew(Te[] entities)
        {
            // ToDictionary throws ArgumentException if two models share a token.
            var models = _modelRepository.GetAll().ToDictionary(k => k.Token, v => v);
            // The models to add are collected into an array before any insert, so inserting does
            // not change the sequence being walked.
            foreach (var entity in entities.Where(entity => !models.ContainsKey(entity.Token)).ToArray())
            {
                _modelRepository.InsertNew(entity);
            }
        }

        private void RemoveOrphans(Te[] entities)
        {
            // Duplicate tokens among entities make ToDictionary throw before any model is deleted.
            var entitesLookup = entities.ToDictionary(k => k.Token, v => v);
            // All orphans go to a single Delete call on the repository.
            _modelRepository.Delete(_modelRepository.GetAll().ToArray().Where(model => !entitesLookup.ContainsKey(model.Token)).ToArray());
        }
    }
}
