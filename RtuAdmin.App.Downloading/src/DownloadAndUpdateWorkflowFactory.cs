/*
 * Builds the download-and-update workflow on demand. The constructor only stores its collaborators
 * and fills in a default timer factory when none is given. Create registers a
 * GetFilesDownloadAndUpdateWorkflowBuilder subsystem in the supplied system definition, handing it
 * every stored collaborator plus a NullPreconnectActivity. It then resolves the
 * IWorkflowRules<WorkflowResult> that subsystem provides, so the registration and the resolve call
 * must agree on that contract type.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.DotNetInterop;
using RtuAdmin.App.Downloading.IoC;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Downloading
{
    public class DownloadAndUpdateWorkflowFactory
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly IDispatcher _dispatcher;
        private readonly DownloadJobDescriptor _downloadJobDescriptor;
        private readonly HostInfo _hostInfo;
        private readonly ILogger _logger;
        private readonly IPostconnectActivity _postconnectActivity;
        private readonly IProtocolDriverChannelFactory _protocolDriverFactory;
        private readonly ISystemDefinition _system;
        private readonly ITimerFactory _timerFactory;

        public DownloadAndUpdateWorkflowFactory(IDispatcher dispatcher,
                                                   IProtocolDriverChannelFactory protocolDriverFactory,
                                                   HostInfo hostInfo,
                                                   ILogger logger,
                                                   ICp30DeviceInfo cp30DeviceInfo,
                                                   IPostconnectActivity postconnectActivity,
                                                   ISystemDefinition system,
                                                   DownloadJobDescriptor downloadJobDescriptor,
                                                   ITimerFactory timerFactory = null)
        {
            _logger = logger;
            _cp30DeviceInfo = cp30DeviceInfo;
            _dispatcher = dispatcher;
            _protocolDriverFactory = protocolDriverFactory;
            _hostInfo = hostInfo;
            // A null argument, including the omitted default, falls back to a new
            // DotNetTimerFactory, so the builder always gets a timer factory.
            _timerFactory = timerFactory ?? new DotNetTimerFactory();
            _postconnectActivity = postconnectActivity;
            _system = system;
            _downloadJobDescriptor = downloadJobDescriptor;
        }


        public IWorkflowRules<WorkflowResult> Create()
        {
            // The preconnect slot gets a fresh NullPreconnectActivity named "_Preconnect" rather
            // than one from the caller; only the postconnect activity is injected.
            _system.HasSubsystem(new GetFilesDownloadAndUpdateWorkflowBuilder(
                _cp30DeviceInfo,
                _dispatcher,
                _hostInfo,
                _timerFactory,
                _protocolDriverFactory,
                _logger,
                new NullPreconnectActivity() { Name = "_Preconnect" },
                _postconnectActivity,
                _downloadJobDescriptor)).Provides<IWorkflowRules<WorkflowResult>>();

            // Resolves from the same system definition the subsystem was just registered in; each
            // call to Create registers the subsystem again before resolving.
            return _system.Get<IWorkflowRules<WorkflowResult>>();
        }
    }
}
