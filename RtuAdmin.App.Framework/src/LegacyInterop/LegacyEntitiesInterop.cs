/*
 * Bridges legacy RTU, port and protocol objects to the model and entity repositories. The
 * constructor builds one interop helper per kind of object, all sharing the same repositories and
 * a child logger, and the ports helper also gets this instance. Restore points are delegated to
 * the model repositories, and protocol add and remove events create or delete protocol entities,
 * with removal also cleaning up port selections and pass-throughs.
 */
using System.Linq;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
	public class LegacyEntitiesInterop : ILegacyEntitiesInterop
	{
		private readonly ICurrentContextService _contextService;
		private readonly IEntityRepositories _entityRepositories;
		private readonly ILogger _logger;
		private readonly IModelRepositories _modelRepositories;

		public LegacyEntitiesInterop(ICurrentContextService contextService, IModelRepositories modelRepositories, IEntityRepositories entityRepositories, ISubscriptionService subscriptionService, ILogger logger)
		{
			_contextService = contextService;
			_modelRepositories = modelRepositories;
			_entityRepositories = entityRepositories;
			_logger = logger.GetChild("EntitiesInterop");

			Ports = new LegacyPortsInterop(_modelRepositories, _entityRepositories, this, _contextService, _logger);
			Modules = new LegacyModulesInterop(_modelRepositories, _entityRepositories, _logger);
			Rtus = new LegacyRtusInterop(_modelRepositories, _entityRepositories, _contextService, subscriptionService, _logger);
			BackPlanes = new LegacyBackplanesInterop(_modelRepositories, _entityRepositories, _logger);
			Slots = new LegacySlotsInterop(_modelRepositories, _entityRepositories, _logger);
			Protocols = new LegacyProtocolsInterop(_modelRepositories, _entityRepositories, _logger);
		}

		public LegacyProtocolsInterop Protocols { get; set; }

		public LegacySlotsInterop Slots { get; private set; }

		public LegacyBackplanesInterop BackPlanes { get; private set; }

		public LegacyPortsInterop Ports { get; private set; }

		public LegacyModulesInterop Modules { get; private set; }

		public LegacyRtusInterop Rtus { get; private set; }

		public void SetRestorePoint()
		{
			_modelRepositories.SetRestorePoint();
		}

		public void DiscardRestorePoint()
		{
			_modelRepositories.DiscardRestorePoint();
		}

		public void PopRestorePoint()
		{
			_modelRepositories.RestoreFromLastRestorePoint();
		}

		public void OnProtocolRemoved(IRtu legacyRtu, RtuProtocolType protocolType)
		{
			// Only a terminal server removal touches ports: each port of this RTU that selected it
			// first loses its pass-throughs, then the protocol selection itself.
			if (protocolType == RtuProtocolType.TerminalServer)
			{
				_logger.Debug("Terminal server protocol removed from RTU '{0}'.", legacyRtu.Name);
				var portsForRtu = _modelRepositories.Ports.SearchFor(x => x.Rtu.Token.Equals(legacyRtu.Model.Token));
				foreach (var port in portsForRtu.Where(x => x.SelectedProtocols.Any(y => y.ProtocolType == protocolType)).ToArray())
				{
					DeletePassThrusUsingPort(port);
					// Single throws unless exactly one selected protocol has this type.
					port.SelectedProtocols.Remove(port.SelectedProtocols.Single(x => x.ProtocolType == protocolType));
				}
			}

			// For every protocol type the matching protocol entity is found and its model deleted,
			// then the current context is refreshed.
			var legacyModel = FindProtocolEntity(legacyRtu.Model, protocolType);
			var model = _modelRepositories.Protocols.GetByReference(legacyModel);

			_modelRepositories.Protocols.Delete(model);

			_contextService.Refresh();
		}

		public void OnProtocolSelectionChanged(IPortData legacyPortData)
		{
			_logger.Debug("Protocol selection changed on port.");

			var model = _modelRepositories.Ports.GetByReference(legacyPortData.Model);
			model.UpdateFrom(legacyPortData.PortConfig);
		}

		internal void DeletePassThrusUsingPort(IPortModel port)
		{
			// A pass-through is removed when either its Ethernet or its serial side is this port;
			// the results are copied to an array so the deletes run over a fixed list.
			var passThrusOnPort = _modelRepositories.PortPassThrus.SearchFor(x => x.EthernetPort.Token == port.Token || x.SerialPort.Token == port.Token).ToArray();
			if (passThrusOnPort.Length > 0)
			{
				_logger.Debug("Deleting {0} port pass throughs found using port ID {1}.", passThrusOnPort.Length, port.Token);
			}

			foreach (var portPassThru in passThrusOnPort)
			{
				_modelRepositories.PortPassThrus.Delete(portPassThru);
			}
		}

		public void OnProtocolAdded(IRtuModel rtu, RtuProtocolType protocolType)
		{
			// Adding is skipped when the RTU already has a non-placeholder entity of this type, so
			// repeated notifications create no duplicates.
			if (FindProtocolEntity(rtu, protocolType) == null)
			{
				_logger.Debug("Protocol {0} added to RTU '{1}'.", protocolType, rtu.Name);
				// A new entity is inserted first, then its model wrapper is fetched and filled
				// with the type and the RTU's processor ID before OnChange is called with the RTU.
				var entity = _entityRepositories.Protocols.InsertNew(null);
				var ModelToAdd = _modelRepositories.Protocols.GetByReference(entity);
				ModelToAdd.Type = protocolType;
				ModelToAdd.ProcessorId = rtu.GetProcessorId();
				ModelToAdd.OnChange(rtu);
			}
		}

		private DataLayer.AccessDb.Entities.ProtocolEntity FindProtocolEntity(IRtuModel rtu, RtuProtocolType protocol)
		{
			// Placeholders are ignored and matching is by persistence ID and type; SingleOrDefault
			// returns null when none match and throws if several do.
			return _entityRepositories.Protocols.SingleOrDefault(x => x.EntityState != EntityState.PlaceHolder && x.Rtu.PersistenceId == rtu.PersistenceId && x.Type == protocol);
		}
	}
}
