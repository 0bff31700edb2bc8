using System.Collections.Generic;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views.Ports;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App
{
    /// <summary>
    /// Makes the settings dialog for a port: the Ethernet dialog for an Ethernet port, the general
    /// port dialog for any other.
    /// </summary>
    public class PortConfigDialogFactory
    {
        private readonly ICurrentContextService _contextService;

        public PortConfigDialogFactory(ICurrentContextService contextService)
        {
            _contextService = contextService;
        }

        public Form Create(IOwningWindow parentView, bool createNew, ToolboxProject project, IPortData portData, List<IPortData> modPorts,
            List<IPortData> rtuPorts, List<ProtocolData> availableProtocols, Rtu rtu, bool readOnly, ILogger logger, int processorId,
            ILegacyEntitiesInterop legacyInterop, ModuleCollection modules, IAccessControl accessController)
        {
            if (portData.Category == PortCategory.Ethernet)
            {
                return new EthernetPortConfigDialog(parentView, createNew, project, portData, modPorts, rtuPorts, availableProtocols, rtu,
                    readOnly, _contextService, legacyInterop, logger, modules, accessController);
            }
            return new PortConfigDlg(parentView, createNew, project, portData, modPorts, rtuPorts, availableProtocols, rtu, readOnly,
                _contextService, legacyInterop, logger, modules, accessController);
        }
    }
}
