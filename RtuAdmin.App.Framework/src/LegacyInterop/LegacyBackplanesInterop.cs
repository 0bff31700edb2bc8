using System.Data;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    /// <summary>
    /// Creates or refreshes backplane models from legacy data rows.
    /// </summary>
    public class LegacyBackplanesInterop
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly ILogger _logger;
        private readonly IModelRepositories _modelRepositories;

        public LegacyBackplanesInterop(IModelRepositories modelRepositories, IEntityRepositories entityRepositories, ILogger logger)
        {
            _modelRepositories = modelRepositories;
            _entityRepositories = entityRepositories;
            _logger = logger.GetChild("Backplanes");
        }

        public IBackplaneModel OnNew(int persistenceId, DataRow dataRow)
        {
            // The entity is loaded from the row before the model is looked up, so the model's
            // OnChange copies the new values rather than stale ones.
            var entity = _entityRepositories.Backplanes.GetByPersistenceId(persistenceId);
            entity.LoadFrom(dataRow);
            var model = _modelRepositories.Backplanes.GetByToken(entity.Token);
            model.OnChange(entity);
            return model;
        }
    }
}
