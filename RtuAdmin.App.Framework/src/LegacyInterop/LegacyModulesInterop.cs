using System;
using System.Data;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    /// <summary>
    /// Creates or refreshes module models from legacy component rows and modules.
    /// </summary>
    public class LegacyModulesInterop
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly ILogger _logger;
        private readonly IModelRepositories _modelRepositories;

        public LegacyModulesInterop(IModelRepositories modelRepositories, IEntityRepositories entityRepositories, ILogger logger)
        {
            _modelRepositories = modelRepositories;
            _entityRepositories = entityRepositories;
            _logger = logger.GetChild("Modules");
        }

        /// <summary>
        /// The row's ComponentID is the persistence id.
        /// </summary>
        public IComponentModel OnNew(DataRow dataRow)
        {
            return OnNew(Convert.ToInt32(dataRow["ComponentID"]), dataRow);
        }

        public IComponentModel OnNew(int persistenceId, DataRow dataRow)
        {
            // The entity is loaded from the row before the model is looked up, so the model's
            // OnChange copies the new values rather than stale ones.
            var entity = _entityRepositories.Components.GetByPersistenceId(persistenceId);
            entity.LoadFrom(dataRow);
            var model = _modelRepositories.Components.GetByToken(entity.Token);
            model.OnChange(entity);
            return model;
        }

        public IComponentModel GetById(int persistenceId)
        {
            var entity = _entityRepositories.Components.GetByPersistenceId(persistenceId);
            var model = _modelRepositories.Components.GetByToken(entity.Token);
            model.OnChange(entity);
            return model;
        }

        public void UpdateFrom(IModule module)
        {
            _logger.Debug("Updating module {0}.", module.Id);
            GetById(module.Id).UpdateFrom(module);
        }
    }
}
