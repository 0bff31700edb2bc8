/*
 * Finds ports on the currently selected RTUs that carry the terminal-server protocol, for use as
 * pass-through endpoints. Both public queries start from a snapshot of the selected RTUs, flatten
 * their ports and drop removed ones. The serial query also drops ports already referenced by a
 * pass-through on any selected RTU, using a token lookup built from those pass-throughs.
 */
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using Zalnemex.Utilities.Logging;
using System.Collections.Generic;
using System.Linq;

namespace RtuAdmin.PortPassThrus
{
    public class TerminalServerPortsContextService
    {
        private readonly ICurrentContextService _contextService;
        private readonly ILogger _logger;

        public TerminalServerPortsContextService(ICurrentContextService contextService, ILogger logger)
        {
            _contextService = contextService;
            _logger = logger;
        }

        public IEnumerable<IPortModel> GetAvailableEthernetPorts()
        {
            return GetAllPortUsingTerminalServer().Where(x => x.IsEthernet).ToArray();
        }

        public IEnumerable<IPortModel> GetAvailableSerialPorts()
        {
            var usedPorts = GetUsedPortsLookup();
            return GetAllPortUsingTerminalServer().Where(x => x.IsSerial && !usedPorts.Contains(x.Token)).ToArray();
        }

        private IEnumerable<IPortModel> GetAllPortUsingTerminalServer()
        {
            // A port qualifies when it is not marked removed and at least one of its selected
            // protocols is terminal server; each call takes a fresh snapshot of the selected RTUs.
            return GetAllRtus().SelectMany(x => x.Ports)
                .Where(x => x.EntityState != EntityState.Removed && x.SelectedProtocols
                                .Any(y => y.ProtocolType == RtuProtocolType.TerminalServer));
        }

        private IEnumerable<IRtuModel> GetAllRtus()
        {
            return _contextService.SelectedItems.Get<IRtuModel>().ToArray();
        }

        private ILookup<EntityToken, IPortModel> GetUsedPortsLookup()
        {
            // Collects both the Ethernet and serial ends of every pass-through and skips null ends
            // and removed ports; keying by token makes Contains match the same entity even through
            // a different model object, and a port used twice just shares a key.
            return GetAllRtus()
                .SelectMany(x => x.PortPassThrus)
                .SelectMany(x => new[] { x.EthernetPort, x.SerialPort })
                .Where(x => x != null && x.EntityState != EntityState.Removed).ToLookup(x => x.Token);
        }
    }
}
