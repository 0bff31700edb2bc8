/*
 * Specialises the base unit model for a fixed 64-slot layout. The constructor tags the unit with
 * the G30Host module type, and the processor-id properties resolve the primary and secondary ids
 * through GetProcessorId by redundancy level. The duplicator reads these two ids before copying
 * any rows, so that it can map processor components, and the names and rows that refer to them, to
 * the new ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ProtocolDrivers;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views.Ports;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    /// <summary>
    /// Unit model with 64 slots whose processor ids are resolved by redundancy level.
    /// </summary>
    public class RtuG30 : Rtu
    {
        protected RtuG30(ToolboxProject project, DataRow devRow, IChangeListener<object> dictionaryChangedListener, PortConfigDialogFactory portConfigDialogFactory,
            ICurrentContextService contextService, LegacyEntitiesInterop legacyInterop,
            ILogger logger, ISubscriptionService subscriptionService, IRtuModel model, ModuleCollection modules, IOwningWindow parentView, Func<ISystemDefinition> getSystem, ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader,
            System.ComponentModel.ISynchronizeInvoke commandDispatcher)
            : base(project, devRow, dictionaryChangedListener, portConfigDialogFactory, contextService, legacyInterop, logger, subscriptionService, model, modules, parentView, project.Navigation, getSystem,
                selectByDiscoveryController, rtuLoader, commandDispatcher)
        {
            ModuleType = (RTUModuleType) RTUModuleType.G30Host;
            // Cleared last, so the unit starts out not dirty whatever the base constructor or the
            // module-type assignment above set.
            Model.IsDirty = false;
        }

        public override int NumSlots
        {
            // Fixed for every instance and does not depend on the device row.
            get { return 64; }
        }

        public override int PrimaryProcId
        {
            // Computed through GetProcessorId on every read, not cached.
            get { return GetProcessorId(RedundancyLevel.Primary); }
        }

        public override int SecondaryProcId
        {
            get { return GetProcessorId(RedundancyLevel.Secondary); }
        }

        /// <summary>
        /// The processorId argument is ignored. This returns the first Ethernet port on a host
        /// module, or null if there is none.
        /// </summary>
        public override Port GetDebugEthernetPort(int processorId)
        {
            Port port = null;
            IEnumerable<Port> ports = GetPortsOfType(RTUModuleType.G30Host, RTUPortType.Ethernet);
            IEnumerator<Port> portEnumerator = ports.GetEnumerator();
            // Only the first element is taken, so when several Ethernet host ports exist, the
            // order from GetPortsOfType decides which one is returned.
            if (portEnumerator.MoveNext())
            {
                port = portEnumerator.Current;
            }
            return port;
        }
    }
}
