/*
 * Keeps protocol entities and protocol models in step for legacy code that works with database
 * ids, primitive keys and data rows. Lookups resolve an entity first, then fetch the model sharing
 * its token and pass the entity to that model's OnChange before returning it. GetByPrimitives
 * creates a missing entity on demand, and DeleteForProcessor clears both layers for one processor.
 */
using System.Data;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    public class LegacyProtocolsInterop
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly ILogger _logger;
        private readonly IModelRepositories _modelRepositories;

        public LegacyProtocolsInterop(IModelRepositories modelRepositories, IEntityRepositories entityRepositories, ILogger logger)
        {
            _modelRepositories = modelRepositories;
            _entityRepositories = entityRepositories;
            _logger = logger.GetChild("Protocols");
        }

        public void DeleteForProcessor(int processorId)
        {
            // Entities are removed before models, and each search is materialised first so the
            // loop deletes from a fixed list.
            var entityProtocols = _entityRepositories.Protocols.SearchFor(x => x.ProcessorId == processorId).ToArray();
            foreach (var protocol in entityProtocols)
            {
                _entityRepositories.Protocols.Delete(protocol);
            }

            var modelProtocols = _modelRepositories.Protocols.SearchFor(x => x.ProcessorId == processorId).ToArray();
            foreach (var protocol in modelProtocols)
            {
                _modelRepositories.Protocols.Delete(protocol);
            }
        }

        private IProtocolModel GetByReference(IEntity entity)
        {
            // The model is matched to the entity by token, then handed the entity so it can update
            // itself from it.
            IProtocolModel model = _modelRepositories.Protocols.GetByToken(entity.Token);
            model.OnChange(entity);
            return model;
        }

        public IProtocolModel GetById(int persistenceId)
        {
            ProtocolEntity entity = _entityRepositories.Protocols.GetByPersistenceId(persistenceId);
            return GetByReference(entity);
        }

        public IProtocolModel GetByPrimitives(int rtuid, RtuProtocolType protocolType, int processorId)
        {
            // Find-or-create: RTU id 7, a protocol type and processor 2 with no stored match
            // produce a new entity carrying exactly those three keys.
            ProtocolEntity entity = _entityRepositories.Protocols.SingleOrDefault(x => x.Rtu.PersistenceId == rtuid && x.Type == protocolType && x.ProcessorId == processorId);
            if (entity == null)
            {
                entity = _entityRepositories.Protocols.InsertNew();
                // The three key fields are assigned inside the entity's update scope, so they are
                // applied as one update.
                using (entity.GetUpdateScope())
                {
                    entity.Rtu = _entityRepositories.Rtus.GetByPersistenceId(rtuid);
                    entity.Type = protocolType;
                    entity.ProcessorId = processorId;
                }
            }
            return GetByReference(entity);
        }

        public void UpdateFrom(IProtocolModel model, DataRow destRow)
        {
            // Resolves the entity behind the model and overwrites it from the row; the model
            // itself is not touched here.
            ProtocolEntity entity = _entityRepositories.Protocols.GetByReference(model);
            entity.LoadFrom(destRow);
        }
    }
}
