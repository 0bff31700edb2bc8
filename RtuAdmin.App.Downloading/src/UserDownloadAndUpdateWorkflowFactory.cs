/*
 * Builds a download-and-update workflow from the stored dependencies and wraps it in a progress
 * presenter. The constructor only stores its arguments, apart from turning the download type into
 * a title. Each call to Create then builds the inner workflow and passes it, with that title and
 * the channel factory's name, to the presenter factory.
 */
using IxvoRio.NWorkflow;
using NDependencyInjection.interfaces;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Downloading.Workflows.Updater;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.Downloading
{
    /// <summary>
    /// Builds the download workflow wrapped in a progress presenter that the user must close.
    /// </summary>
    public class UserDownloadAndUpdateWorkflowFactory
    {
        private readonly string _title;
        private readonly IDispatcher _dispatcher;
        private readonly HostInfo _hostInfo;
        private readonly ILogger _logger;
        /// <summary>
        /// Used twice by Create: it is passed to the inner workflow factory, and its Name labels
        /// the presenter.
        /// </summary>
        private readonly IProtocolDriverChannelFactory _protocolDriverChannelFactory;
        private readonly Cp30DeviceInfo _cp30DeviceInfo;
        private readonly IPostconnectActivity _postconnectActivity;
        private readonly ISystemDefinition _system;
        private readonly DownloadJobDescriptor _downloadJobDescriptor;

        /// <summary>
        /// The download type is not kept; it only builds the title.
        /// </summary>
        public UserDownloadAndUpdateWorkflowFactory(IDispatcher dispatcher, HostInfo hostInfo, IProtocolDriverChannelFactory protocolDriverChannelFactory, Cp30DeviceInfo cp30DeviceInfo,
            IPostconnectActivity postconnectActivity, string downloadType, ISystemDefinition system, DownloadJobDescriptor downloadJobDescriptor, ILogger logger)
        {
            _dispatcher = dispatcher;
            _hostInfo = hostInfo;
            _logger = logger;
            _protocolDriverChannelFactory = protocolDriverChannelFactory;
            _cp30DeviceInfo = cp30DeviceInfo;
            _postconnectActivity = postconnectActivity;
            // The presenter title is "Download " followed by the given type.
            _title = $"Download {downloadType}";
            _system = system;
            _downloadJobDescriptor = downloadJobDescriptor;
        }

        /// <summary>
        /// Each call builds new factories, so every call returns a separate activity rather than a
        /// shared one.
        /// </summary>
        public IActivity<WorkflowResult> Create()
        {
            // The last argument is passed as null.
            var workflowFactory = new DownloadAndUpdateWorkflowFactory(_dispatcher, _protocolDriverChannelFactory, _hostInfo, _logger, _cp30DeviceInfo, _postconnectActivity, _system, _downloadJobDescriptor, null);
            // The workflow must exist before the presenter factory can wrap it.
            var workflow = workflowFactory.Create();
            // The type argument selects the closing strategy. The same system and logger given to
            // the workflow are passed here too.
            var progressPresenterFactory = new TransactionProgressPresenterFactory<UserAlwaysClosesProgressPresenterStrategy>(_system, _logger);
            return progressPresenterFactory.Create(workflow, _title, _protocolDriverChannelFactory.Name);
        }
    }
}
