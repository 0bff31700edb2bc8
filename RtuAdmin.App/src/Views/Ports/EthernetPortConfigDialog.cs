/*
 * A dialog for Ethernet ports that adds no behaviour of its own. Both constructors run
 * InitializeComponent, which sets a 404 by 451 client area and the "Ethernet Port" caption. The
 * second constructor first passes every argument unchanged to the PortConfigDlg base, which
 * receives the port, project, RTU, protocol and access-control values.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Views.Ports
{
    /// <summary>
    /// Summary description for EthernetPortConfigDialog.
    /// </summary>
    public partial class EthernetPortConfigDialog : PortConfigDlg
    {
        public EthernetPortConfigDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Arguments reach the base in the order they arrive. InitializeComponent runs only after
        /// the base constructor has finished, so the caption and size set there replace any the
        /// base set earlier.
        /// </summary>
        public EthernetPortConfigDialog(IOwningWindow parentView,
                                        bool createNew, 
                                        ToolboxProject project,
                                        IPortData portData,
                                        List<IPortData> modPorts,
                                        List<IPortData> rtuPorts,
                                        List<ProtocolData> availableProtocols,
                                        Rtu rtu,
                                        bool readOnly,
                                        ICurrentContextService contextService,
                                        ILegacyEntitiesInterop legacyInterop,
                                        ILogger logger,
                                        ModuleCollection modules,
                                        IAccessControl accessController)
            : base(parentView, createNew, project, portData, modPorts, rtuPorts, availableProtocols, rtu, readOnly, contextService, legacyInterop, logger, modules, accessController)

        {
            this.InitializeComponent();
        }
    }
}
