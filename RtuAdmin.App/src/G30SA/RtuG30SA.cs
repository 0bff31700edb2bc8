/*
 * Defines an RTU variant that keeps all behaviour of RtuG30 and changes only the slot count it
 * reports. The constructor does no work of its own: it hands every dependency to the base class,
 * and any logic that reads NumSlots gets the fixed value below.
 */
using System.ComponentModel;
using System.Data;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views.Ports;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.G30SA
{
    public class RtuG30SA : RtuG30
    {
        /// <summary>
        /// Each argument is passed straight to RtuG30. The logger comes last here but seventh in
        /// the base call, so keep that mapping when adding parameters.
        /// </summary>
        public RtuG30SA(ToolboxProject project, DataRow devRow, IChangeListener<object> dictionaryChangedListener, PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, LegacyEntitiesInterop legacyInterop, ISubscriptionService subscriptionService, IRtuModel model, ModuleCollection modules, IOwningWindow parentView, System.Func<NDependencyInjection.interfaces.ISystemDefinition> getSystem, Framework.Views.ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, ISynchronizeInvoke commandDispatcher, ILogger logger)
            : base(project, devRow, dictionaryChangedListener, portConfigDialogFactory, contextService, legacyInterop, logger, subscriptionService, model, modules, parentView, getSystem, selectByDiscoveryController, rtuLoader, commandDispatcher)
        {
        }

        /// <summary>
        /// Always reports one slot, whatever the base class would return.
        /// </summary>
        public override int NumSlots => 1;
    }
}
