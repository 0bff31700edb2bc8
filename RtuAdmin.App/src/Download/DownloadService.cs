/*
 * Each public method picks a download mode and sends it down one of two paths: firmware through
 * DownloadFirmware, and every other mode through BeginConfigDownload. Both paths first call
 * GetSystemDefinition, which registers the report broadcast and the post-connect policy subsystem
 * on the shared definition. They then register a Cp30DeviceInfo with its updater mode set, build a
 * downloader factory over that same definition and begin the returned task at once.
 * ConfigurationDownloaderFactory resolves the device info and the policy activities from the
 * definition, so both must be registered before its Create runs.
 */
using NDependencyInjection.interfaces;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.Exceptions;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Views.Ports;

namespace RtuAdmin.App.Download
{
    /// <summary>
    /// Entry point for each download type; configures the shared system definition, then starts the
    /// matching task.
    /// </summary>
    public class DownloadService
    {
        private readonly IAccessControl _accessControl;
        /// <summary>
        /// Passed only to ConfigurationDownloaderFactory.Create; the firmware path does not read
        /// it.
        /// </summary>
        private readonly bool _buildBeforeDownloading;
        private readonly ICurrentProjectService _currentProjectService;
        /// <summary>
        /// May be null: the configuration modes reject that, while DownloadFirmware hands it to the
        /// firmware factory as it is.
        /// </summary>
        private readonly Rtu _currentRtu;
        private readonly ILogger _logger;
        private readonly IApplicationOperations _operations;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        /// <summary>
        /// Handed to a new policy activity builder on every GetSystemDefinition call, together with
        /// the firmware flag.
        /// </summary>
        private readonly PermissionID _requiredPermissionId;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;

        /// <summary>
        /// Every download call registers into this one definition object instead of a fresh one.
        /// </summary>
        private readonly ISystemDefinition _system;

        public DownloadService(Rtu currentRtu, 
            bool buildBeforeDownloading, 
            PortConfigDialogFactory portConfigDialogFactory,
            PermissionID requiredPermissionId, 
            ILogger logger, 
            ISystemDefinition system, 
            ICurrentProjectService currentProjectService, 
            IAccessControl accessControl, 
            ISelectByDiscoveryController selectByDiscoveryController, 
            IApplicationOperations operations)
        {
            _currentRtu = currentRtu;
            _logger = logger;
            _system = system;
            _currentProjectService = currentProjectService;
            _accessControl = accessControl;
            _selectByDiscoveryController = selectByDiscoveryController;
            _operations = operations;
            _requiredPermissionId = requiredPermissionId;
            _buildBeforeDownloading = buildBeforeDownloading;
            _portConfigDialogFactory = portConfigDialogFactory;
        }

        public void DownloadConfig()
        {
            BeginConfigDownload(ConfigDownloadMode.ConfigMinimum);
        }

        public void DownloadConfigLogic()
        {
            BeginConfigDownload(ConfigDownloadMode.ConfigMinimumLogic);
        }

        public void DownloadConfigLogicProject()
        {
            BeginConfigDownload(ConfigDownloadMode.ConfigMinimumLogicProject);
        }

        /// <summary>
        /// Firmware download does not need a selected RTU, unlike the configuration modes.
        /// </summary>
        public void DownloadFirmware()
        {
            // Must run before the device info registration below, so both sets of registrations
            // sit on the same definition the firmware factory receives.
            var system = GetSystemDefinition(true);
            var deviceInfo = new Cp30DeviceInfo();
            // The updater mode is set before registration, so anything that resolves the device
            // info sees firmware mode.
            deviceInfo.Updater.SetMode(new Cp30UpdaterFirmareModeInfo());

            // Registered under the concrete type and both interfaces, so a request for any of the
            // three returns this same instance.
            system.HasInstance(deviceInfo).Provides<Cp30DeviceInfo>().Provides<IDeviceInfo>().Provides<ICp30DeviceInfo>();

            var firmwareDownloaderFactory = new FirmwareDownloaderFactory(system, _accessControl, _operations,_logger);
            // The task is started straight away and no reference to it is kept.
            firmwareDownloaderFactory.Create(_currentRtu).Begin();
        }

        public void DownloadLogic()
        {
            BeginConfigDownload(ConfigDownloadMode.Logic);
        }

        /// <summary>
        /// The flag picks the firmware or configuration post-connect policy activities.
        /// </summary>
        private ISystemDefinition GetSystemDefinition(bool firmwareDownload)
        {
            // Declares IWorkflowReportListener as broadcast; GetPostconnectActivity in
            // ConfigurationDownloaderFactory later resolves it for BuildFilesActivity.
            _system.Broadcasts<IWorkflowReportListener>();
            // The subsystem supplies the IPostconnectActivity[] that
            // ConfigurationDownloaderFactory runs before its file build.
            _system.HasSubsystem(new DataChannelPostConnectPolicyActivityBuilder(_requiredPermissionId, firmwareDownload)).Provides<IPostconnectActivity[]>();
            return _system;
        }

        /// <summary>
        /// Throws when no RTU is selected, before anything is registered.
        /// </summary>
        private void BeginConfigDownload(ConfigDownloadMode mode)
        {
            if (_currentRtu == null)
            {
                throw new RtuAdminDownloaderException("RTU must be selected for this type of download.");
            }
            // For example, ConfigMinimumLogic gives "Configuration and Logic", which the factory
            // registers as the only string instance.
            var modeText = GetModeText(mode);
           
           var system = GetSystemDefinition(false);

            var deviceInfo = new Cp30DeviceInfo();
            // ConfigurationDownloaderFactory reads this updater's capability flags to choose the
            // restart argument passed to ConfigDownLoadFiles.
            deviceInfo.Updater.SetMode(new Cp30UpdaterConfigurationModeInfo());

            system.HasInstance(deviceInfo).Provides<Cp30DeviceInfo>().Provides<IDeviceInfo>().Provides<ICp30DeviceInfo>();

            var downloadTaskFactory = new ConfigurationDownloaderFactory(system, _portConfigDialogFactory, _currentProjectService, _accessControl, _selectByDiscoveryController, _logger);
            // Create registers the remaining per-download instances and resolves the task, which
            // is then begun immediately.
            downloadTaskFactory.Create(_currentRtu, mode, modeText, _buildBeforeDownloading).Begin();
        }

        /// <summary>
        /// Modes with no text here are shown as "(Unknown)".
        /// </summary>
        private string GetModeText(ConfigDownloadMode mode)
        {
            switch (mode)
            {
                case ConfigDownloadMode.ConfigMinimum:
                    return "Configuration";
                case ConfigDownloadMode.ConfigMinimumLogic:
                    return "Configuration and Logic";
                case ConfigDownloadMode.ConfigMinimumLogicProject:
                    return "Configuration, Logic and Project";
                case ConfigDownloadMode.Files:
                    return "Files";
                case ConfigDownloadMode.Logic:
                    return "Logic";
                default:
                    return "(Unknown)";
            }
        }
    }
}
