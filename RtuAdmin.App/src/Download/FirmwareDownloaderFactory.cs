/*
 * Assembles a firmware download task from two parts. One is an activity that builds the firmware
 * files. The other is a task built from the RTU, dispatcher, a firmware upgrade prompt and a
 * sequence of post-connect activities. Both parts share one DownloadJobDescriptor, whose outcome
 * on being unable to reconnect is set to Normal. CreatePostBuildFilesTask registers the logger,
 * target RTU and completion text in the shared system before resolving services from it, so those
 * registrations must come first.
 */
using System.Linq;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Controllers;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Activities.UserNotifications;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Download
{
    public class FirmwareDownloaderFactory
    {
        private readonly IAccessControl _accessControl;
        private readonly ILogger _logger;
        private readonly IApplicationOperations _operations;
        private readonly ISystemDefinition _system;

        public FirmwareDownloaderFactory(ISystemDefinition system, IAccessControl accessControl,
            IApplicationOperations operations, ILogger logger)
        {
            _system = system;
            _accessControl = accessControl;
            _operations = operations;
            _logger = logger;
        }

        public FirmwareDownloadAndUpdateTask Create(Rtu currentRtu)
        {
            var jobDescriptor = new DownloadJobDescriptor {OutcomeOnUnableToReconnect = Outcome.Normal};
            return new FirmwareDownloadAndUpdateTask(CreateBuildFilesActivity(jobDescriptor),
                CreatePostBuildFilesTask(currentRtu, jobDescriptor), _logger);
        }

        /// <summary>
        /// The owning window is resolved twice from the system, once for the file builder and once
        /// for the activity.
        /// </summary>
        private BuildFilesActivity CreateBuildFilesActivity(DownloadJobDescriptor jobDescriptor)
        {
            var updaterBuilder = new FirmwareDownLoadFiles(_logger, "Firmware",
                new ApplicationFolders().VersionedProductDataFolder, _system.Get<IOwningWindow>());

            return new BuildFilesActivity(updaterBuilder, _system.Get<HostInfo>(), _logger,
                _system.Get<IWorkflowReportListener>(), jobDescriptor, _system.Get<IOwningWindow>());
        }

        private DownloadAndUpdateTask CreatePostBuildFilesTask(Rtu currentRtu,
            DownloadJobDescriptor jobDescriptor)
        {
            _system.HasInstance(_logger).Provides<ILogger>();
            // When currentRtu is null a NullRtu takes its place, registered as both IRtu and Rtu.
            _system.HasInstance<IRtu>(currentRtu ?? (IRtu) new NullRtu()).Provides<IRtu>().Provides<Rtu>();
            _system.HasSingleton<FirmwareDownloadCompletionText>().Provides<ICompletionText>();
            // The activities are whatever IPostconnectActivity[] the system provides, run inside a
            // sequence named "_Postconnection".
            var postconnectSequence = new SequentialPrePostconnectActivities("_Postconnection", _logger,
                _system.Get<IPostconnectActivity[]>().Cast<IActivity<Outcome>>().ToArray());

            var controller = new SelectByDiscoveryController(_logger, _accessControl, _operations);


            _system.HasFactory<TestTargetRtuMatchActivity>().Provides<TestTargetRtuMatchActivity>();
            var cp30DeviceInfo = _system.Get<Cp30DeviceInfo>();
            var dispatcher = _system.Get<IDispatcher>();
            var owningWindow = _system.Get<IOwningWindow>();
            var hostInfo = _system.Get<HostInfo>();
            // This resolves to the FirmwareDownloadCompletionText registered above.
            var completionText = _system.Get<ICompletionText>();

            // Gets the same jobDescriptor as the build-files activity, so both parts share its
            // settings.
            return new DownloadAndUpdateTask(currentRtu, dispatcher, hostInfo,
                new FirmwareUpgradePromptUserActivity(owningWindow, dispatcher, _logger), cp30DeviceInfo,
                postconnectSequence, "Firmware", false, _system, jobDescriptor, controller,
                completionText, owningWindow, _logger);
        }
    }
}
