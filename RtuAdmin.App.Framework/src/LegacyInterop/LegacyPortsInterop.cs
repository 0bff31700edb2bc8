/*
 * Bridges legacy port data objects and the port model and entity layers. Legacy callbacks for new,
 * changed, deleted and focused ports become model updates, removal of dependent pass-thrus and
 * context refreshes for the port's RTU. OnNew stores the model it creates back on the legacy port,
 * which is what lets UpdateFrom find it again by reference. Delete works on the persisted side,
 * clearing a port's parameters before the port entity and then removing its model.
 */
using System.Linq;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    public class LegacyPortsInterop : LegacyInteropBase<IPortModel, PortEntity>
    {
        private readonly ICurrentContextService _contextService;
        private readonly LegacyEntitiesInterop _legacyEntitiesInterop;

        internal LegacyPortsInterop(IModelRepositories modelRepositories, IEntityRepositories entityRepositories, LegacyEntitiesInterop legacyEntitiesInterop, ICurrentContextService contextService, ILogger logger)
            : base(modelRepositories, entityRepositories, modelRepositories.Ports, entityRepositories.Ports, logger.GetChild("Ports"))
        {
            _legacyEntitiesInterop = legacyEntitiesInterop;
            _contextService = contextService;
        }

        /// <summary>
        /// Builds a fresh model through the base class and attaches it to the given RTU before
        /// returning it.
        /// </summary>
        public IPortModel GetNew(IRtuModel rtu)
        {
            var port = GetNew();
            port.Rtu = rtu;
            return port;
        }

        public void OnDeleted(IPortData portData)
        {
            _logger.Debug("Deleting port.");
            var portModel = portData.Model;
            // Pass-thrus that use the port are removed before the port model itself is deleted.
            _legacyEntitiesInterop.DeletePassThrusUsingPort(portModel);
            _modelRepositories.Ports.Delete(portModel);

            _contextService.RefreshIfSelected(portModel.Rtu);
        }

        public void OnFocused(params IPortData[] portData)
        {
            IPortModel[] models = portData.Select(x => x.Model).ToArray();
            _contextService.OnFocusChanged(models);
        }

        public void OnNew(IRtu legacyRtu, IModule module, IPortData legacyPort)
        {
            _logger.Debug("On new port.");
            // Reuses a model already attached to the legacy port; only a port without one gets a
            // new model bound to the RTU.
            IPortModel portModel = legacyPort.Model ?? GetNew(legacyRtu.Model);
            portModel.UpdateFrom(legacyRtu.Model, module.Model, legacyPort);
            // Storing the model on the legacy port lets later UpdateFrom calls resolve it by
            // reference.
            legacyPort.Model = portModel;
            _contextService.RefreshIfSelected(legacyRtu.Model);
        }

        public void UpdateFrom(IRtu rtu, IModule legacyModule, IPortData legacyPortData)
        {
            IPortModel model = _modelRepositories.Ports.GetByReference(legacyPortData.Model);
            // A null RTU or module is passed on as null, and the context refresh below then
            // happens only when an RTU was given.
            model.UpdateFrom(rtu?.Model, legacyModule?.Model, legacyPortData);
            if (rtu != null)
            {
                _contextService.RefreshIfSelected(rtu.Model);
            }
        }

        public void Delete(IPortModel portModel)
        {
            PortEntity portEntity = _entityRepositories.Ports.GetByToken(portModel.Token);
            // Parameters that name this port entity as their parent are deleted before the port
            // entity itself.
            DeletePortParams(portEntity);
            _entityRepositories.Ports.Delete(_entityRepositories.Ports.GetByToken(portModel.Token));
            _modelRepositories.Ports.Delete(portModel);
        }

        private void DeletePortParams(PortEntity portEntity)
        {
            // Matches are copied into an array so deletions don't run while the search is still
            // being enumerated.
            EntityParameter<PortEntity>[] entityParameters = _entityRepositories.PortParams.SearchFor(x => x.Parent.Equals(portEntity)).ToArray();
            foreach (var entity in entityParameters)
            {
                _entityRepositories.PortParams.Delete(entity);
            }
        }
    }
}
