/*
 * Registers the objects a single download-and-update workflow needs into a dependency-injection
 * system definition. It then adds the data-channel workflow subsystem that uses them. The
 * constructor only stores its arguments; Build does all the wiring, registering ready-made
 * instances rather than factories. As a result the dispatcher, logger, timer factory, channel
 * factory, device info and job descriptor given here are the ones handed to components in that
 * system. The system exposes the resulting workflow rules as IWorkflowRules<WorkflowResult>.
 */
using System.Windows.Forms;
using ICSharpCode.SharpZipLib;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.DotNetInterop;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;
using RtuAdmin.Framework;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Downloading.IoC
{
    public class GetFilesDownloadAndUpdateWorkflowBuilder : ISubsystemBuilder
    {
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly IDispatcher _dispatcher;
        private readonly DownloadJobDescriptor _downloadJobDescriptor;
        private readonly HostInfo _hostInfo;
        private readonly ILogger _logger;
        private readonly IPostconnectActivity _postconnectActivity;
        private readonly IPreconnectActivity _preconnectActivity;
        private readonly IProtocolDriverChannelFactory _protocolDriverFactory;
        private readonly ITimerFactory _timerFactory;

        public GetFilesDownloadAndUpdateWorkflowBuilder(ICp30DeviceInfo cp30DeviceInfo,
            IDispatcher dispatcher, HostInfo hostInfo,
            ITimerFactory timerFactory, IProtocolDriverChannelFactory protocolDriverFactory,
            ILogger logger, IPreconnectActivity preconnectActivity, IPostconnectActivity postconnectActivity,
            DownloadJobDescriptor downloadJobDescriptor)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _dispatcher = dispatcher;
            _hostInfo = hostInfo;
            _timerFactory = timerFactory;
            _protocolDriverFactory = protocolDriverFactory;
            _logger = logger;
            _preconnectActivity = preconnectActivity;
            _postconnectActivity = postconnectActivity;
            _downloadJobDescriptor = downloadJobDescriptor;
        }

        #region ISubsystemBuilder Members

        public void Build(ISystemDefinition system)
        {
            // Registers the system definition as its own ISystemDefinition, so components built
            // inside it can resolve the container itself.
            system.HasInstance(system).Provides<ISystemDefinition>();
            system.HasInstance(_downloadJobDescriptor).Provides<DownloadJobDescriptor>();

            // Sets up broadcasting of channel-state changes to IStateListener<ChannelState>
            // listeners within this system.
            system.Broadcasts<IStateListener<ChannelState>>();

            system.HasInstance(new BrandName("Kingfisher")).Provides<BrandName>();
            // The same device-info object is registered as Cp30DeviceInfo, and its Updater member
            // is registered separately as Cp30UpdaterInfo, so a consumer can depend on either one.
            system.HasInstance(_cp30DeviceInfo).Provides<Cp30DeviceInfo>();
            system.HasInstance(_cp30DeviceInfo.Updater).Provides<Cp30UpdaterInfo>();
            system.HasInstance(_dispatcher).Provides<IDispatcher>();
            system.HasInstance(_hostInfo).Provides<HostInfo>();
            system.HasInstance(_logger).Provides<ILogger>();
            system.HasInstance(_timerFactory).Provides<ITimerFactory>();
            system.HasInstance(_protocolDriverFactory).Provides<IProtocolDriverChannelFactory>();


            // Wraps the download-and-update workflow type inside the get-files workflow type. It
            // passes the stored pre-connect and post-connect activities, the channel factory and
            // logger to the data-channel builder.
            system.HasSubsystem(
                new DataChannelWorkflowBuilder<GetFilesAndDownloadWorkFlow<DownloadFilesAndUpdateWorkFlow>>(_logger,
                    _protocolDriverFactory,
                    new DownloaderWorkflowBuilder(), _preconnectActivity, _postconnectActivity)).Provides
                <IWorkflowRules<WorkflowResult>>();
        }

        #endregion
    }
}
