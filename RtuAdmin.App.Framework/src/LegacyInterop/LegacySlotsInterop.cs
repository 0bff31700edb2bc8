/*
 * Turns a new legacy slot row into its model: the row is loaded into the entity with that
 * persistence id, then the model sharing the entity's token is given the entity through OnChange
 * and returned.
 */
using System.Data;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    public class LegacySlotsInterop
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly ILogger _logger;
        private readonly IModelRepositories _modelRepositories;

        public LegacySlotsInterop(IModelRepositories modelRepositories, IEntityRepositories entityRepositories, ILogger logger)
        {
            _modelRepositories = modelRepositories;
            _entityRepositories = entityRepositories;
            _logger = logger.GetChild("Slots");
        }

        public ISlotModel OnNew(int persistenceId, DataRow dataRow)
        {
            var entity = _entityRepositories.Slots.GetByPersistenceId(persistenceId);
            entity.LoadFrom(dataRow);
            // The model is looked up only after the row is loaded, so OnChange below receives the
            // updated entity.
            ISlotModel model = _modelRepositories.Slots.GetByToken(entity.Token);
            model.OnChange(entity);
            return model;
        }
    }
}
