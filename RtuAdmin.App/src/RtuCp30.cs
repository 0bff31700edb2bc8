using System;
using System.ComponentModel;
using System.Data;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App
{
    /// <summary>
    /// A CP30 RTU: its processors (one, or two when redundant) are found by redundancy level.
    /// </summary>
    public class RtuCp30 : Rtu
    {
        public RtuCp30(ToolboxProject project, DataRow devRow, IChangeListener<object> dictionaryChangedListener, PortConfigDialogFactory portConfigDialogFactory,
            ICurrentContextService contextService, LegacyEntitiesInterop legacyInterop, ISubscriptionService subscriptionService, IRtuModel model,
            ModuleCollection modules, IOwningWindow parentView, Func<ISystemDefinition> getSystem, ISelectByDiscoveryController selectByDiscoveryController,
            IRtuLoader rtuLoader, ISynchronizeInvoke commandDispatcher, ILogger logger)
            : base(project, devRow, dictionaryChangedListener, portConfigDialogFactory, contextService, legacyInterop, logger, subscriptionService, model,
                modules, parentView, project.Navigation, getSystem, selectByDiscoveryController, rtuLoader, commandDispatcher)
        {
        }

        public override int PrimaryProcId
        {
            get { return GetProcessorId(RedundancyLevel.Primary); }
        }

        public override int SecondaryProcId
        {
            get { return GetProcessorId(RedundancyLevel.Secondary); }
        }
    }
}
