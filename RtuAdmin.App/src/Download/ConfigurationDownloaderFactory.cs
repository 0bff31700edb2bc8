/*
 * Assembles a configuration-download task for one RTU by registering its inputs in the shared
 * ISystemDefinition container and then resolving DownloadAndUpdateTask from it. Create first
 * registers the container itself, the logger, the RTU, the mode text and access control. It then
 * builds a placeholder preconnect step and a postconnect sequence that ends with a file-building
 * activity. Those are registered along with the config-download flag and a job descriptor. The
 * task's constructor arguments come from the container, so every registration has to happen before
 * the final Get.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Views.Ports;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RtuAdmin.App.Download
{
    public class ConfigurationDownloaderFactory
    {
        private readonly IAccessControl _accessControl;
        private readonly ICurrentProjectService _currentProjectService;
        private readonly ILogger _logger;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;
        private readonly ISystemDefinition _system;

        public ConfigurationDownloaderFactory(ISystemDefinition system,
            PortConfigDialogFactory portConfigDialogFactory,
            ICurrentProjectService currentProjectService,
            IAccessControl accessControl,
            ISelectByDiscoveryController selectByDiscoveryController,
            ILogger logger)
        {
           _system = system;
           _portConfigDialogFactory = portConfigDialogFactory;
          _currentProjectService = currentProjectService;
           _accessControl = accessControl;
           _selectByDiscoveryController = selectByDiscoveryController;
           _logger = logger;
        }

        public DownloadAndUpdateTask Create(Rtu rtu, ConfigDownloadMode mode, string modeText, bool buildBeforeDownloading)
        {
           // Registers a delegate that returns this same container, so components asking for
           // Func<ISystemDefinition> receive it.
           _system.HasInstance<Func<ISystemDefinition>>(() => _system).Provides<Func<ISystemDefinition>>();
           _system.HasInstance(_logger).Provides<ILogger>();
           // The mode text is registered under the plain string type, so a string constructor
           // argument resolved here gets it; DownloadAndUpdateTask takes it as its transaction
           // type.
           _system.HasInstance(modeText).Provides<string>();
            // The one RTU object is exposed under both IRtu and the concrete Rtu type.
            _system.HasInstance<Rtu>(rtu).Provides<IRtu>().Provides<Rtu>();
            _system.HasInstance(_accessControl).Provides<IAccessControl>();

            // This single descriptor goes both to the file builder inside GetPostconnectActivity
            // and to the container, so both hold the same object; a failed reconnection is
            // recorded as an inconclusive failure.
            var downloadJobDescriptor = new DownloadJobDescriptor {OutcomeOnUnableToReconnect = Outcome.FailedWithInconclusiveResult};

            var preconnect = new NullPreconnectActivity {Name = "_Preconnection"};

            // This runs before the result is registered as IPostconnectActivity below, so the
            // array lookup inside is made against the container's earlier registrations.
            var postconnect = GetPostconnectActivity(rtu, mode, buildBeforeDownloading, downloadJobDescriptor);

            // Only the three ConfigMinimum modes count as a configuration download; any other mode
            // gives false.
            var isConfigDownload = mode == ConfigDownloadMode.ConfigMinimum ||
                                   mode == ConfigDownloadMode.ConfigMinimumLogic ||
                                   mode == ConfigDownloadMode.ConfigMinimumLogicProject;
            // Registered as the plain bool type, which is how DownloadAndUpdateTask receives its
            // isConfigDownload argument.
            _system.HasInstance(isConfigDownload).Provides<bool>();
            _system.HasInstance(downloadJobDescriptor).Provides<DownloadJobDescriptor>();

            _system.HasInstance(preconnect).Provides<IPreconnectActivity>();
            _system.HasInstance(postconnect).Provides<IPostconnectActivity>();

            _system.HasSingleton<ConfigurationDownloadCompletionText>().Provides<ICompletionText>();
            _system.HasFactory<TestTargetRtuMatchActivity>().Provides<TestTargetRtuMatchActivity>();
            _system.HasSingleton<ConfigurationDownloadPromptUserActivity>().Provides<IActivity<PermissionOutcome>>();

            // The task is registered last because its constructor depends on everything registered
            // above.
            _system.HasSingleton<DownloadAndUpdateTask>().Provides<DownloadAndUpdateTask>();

            return _system.Get<DownloadAndUpdateTask>();
        }

        private IPostconnectActivity GetPostconnectActivity(Rtu rtu, ConfigDownloadMode mode, bool buildBeforeDownloading, DownloadJobDescriptor downloadJobDescriptor)
{
    var deviceInfo = _system.Get<Cp30DeviceInfo>();
    var context = _system.Get<ICurrentContextService>();
    var backup = _system.Get<IBackupService>();
    var view = _system.Get<IOwningWindow>();
    var navigationController = _system.Get<INavigationController>();
    // The restart argument is 0 when the device's updater reports SupportsAutoRestart and 1
    // otherwise; a capability set without that flag gives 1.
    var updater = new ConfigDownLoadFiles(mode, buildBeforeDownloading, rtu, deviceInfo.Updater.Capability.HasFlag(UpdaterCapability.SupportsAutoRestart) ? 0 : 1, _portConfigDialogFactory,  context,  backup,  view,  navigationController,   () => _system, _selectByDiscoveryController, _logger);
            
    var report = _system.Get<IWorkflowReportListener>();

    var logicFilesBuilder = new BuildFilesActivity(updater, _system.Get<HostInfo>(), _logger, report, downloadJobDescriptor, view);

                // Activities already registered in the container come first in the array, and the
                // file builder is appended after them.
                var postconnectActivities = new List<IActivity<Outcome>>(_system.Get<IPostconnectActivity[]>().Cast<IActivity<Outcome>>()) {logicFilesBuilder};

                return new SequentialPrePostconnectActivities("Connected, preparing files", _logger, postconnectActivities.ToArray());
        }
    }
}
