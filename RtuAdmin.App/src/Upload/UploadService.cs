/*
 * Builds and exposes two upload commands, one for a service report and one for configuration, both
 * wired once in the constructor from the same window, device info, operations and logger.
 */
using System;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ProtocolDrivers;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;
using ISystemDefinition = NDependencyInjection.interfaces.ISystemDefinition;

namespace RtuAdmin.App.Upload
{
    public class UploadService : IUploadService
    {
        private readonly ILogger _logger;

        public UploadService(Cp30DeviceInfo cp30DeviceInfo, IOwningWindow parentWindow, ILogger logger,
            Func<ISystemDefinition> getSystem, 
            Func<IAccessControl> getAccessControl, 
            IFactory<IRtuUploader> rtuUploaderFactory,
            IApplicationOperations operations)
        {
            // Both commands log under this Upload child logger, and the service report command
            // adds a further child of its own.
            _logger = logger.GetChild("Upload");
            // Only the service report command gets a branding object, which names the base
            // protocol in its SSH prompt, and each command gets its own connection settings
            // factory.
            UploadServiceReportCommand = new UploadServiceReportCommand(cp30DeviceInfo,
                                                                        parentWindow,
                                                                        new ToolboxBranding(_logger),
                                                                        getSystem, 
                                                                        getAccessControl, 
                                                                        new AppConnectionSettingsFactory(),
                                                                        operations, 
                                                                        _logger);
            // Only this command gets the RTU uploader factory; the system and access control go in
            // as delegates, so they are resolved each time a command invokes them.
            UploadConfigurationCommand = new UploadConfigurationCommand(cp30DeviceInfo, 
                                                                        parentWindow, 
                                                                        getSystem, 
                                                                        getAccessControl, 
                                                                        new AppConnectionSettingsFactory(), 
                                                                        rtuUploaderFactory,
                                                                        operations,
                                                                        _logger);
        }

        /// <summary>
        /// Both properties are assigned once in the constructor and have private setters.
        /// </summary>
        public IWinformCommand UploadConfigurationCommand { get; private set; }

        public IWinformCommand UploadServiceReportCommand { get; private set; }
    }
}
