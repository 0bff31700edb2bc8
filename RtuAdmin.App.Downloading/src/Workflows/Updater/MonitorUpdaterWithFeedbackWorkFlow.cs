/*
 * Workflow named "Monitor updater" that yields an Outcome. From its constructor it keeps the data
 * channel, the CP30 device information, the job's file list and a protocol driver channel factory,
 * and it defines the titles of three of its steps.
 */
using NDependencyInjection.Attributes;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.Steps;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.ModelLayer;


namespace RtuAdmin.App.Downloading.Workflows.Updater
{
    public partial class MonitorUpdaterWithFeedbackWorkFlow : WorkflowRules<Outcome>
    {
        private const string ConfirmRTURebootedStep = "Checking that the RTU rebooted";
        /// <summary>
        /// The embedded newline splits this step title over two lines when shown.
        /// </summary>
        private const string InconclusiveWaitStep = "Waiting for the RTU to finish with the file\nThe RTU should reboot during this time";
        private const string UpdatingStep = "The RTU is updating from the downloaded file";
        private readonly ICp30DeviceInfo _cp30DeviceInfo;
        private readonly IDataChannel _dataChannel;
        private readonly DownloadJobDescriptor _downloadJobDescriptor;
        private readonly IProtocolDriverChannelFactory _protocolDriverChannelFactory;

        /// <summary>
        /// All dependencies are injected. The system definition goes to the base class together
        /// with the workflow's name.
        /// </summary>
        public MonitorUpdaterWithFeedbackWorkFlow(IDataChannel dataChannel, ICp30DeviceInfo cp30DeviceInfo, DownloadJobDescriptor downloadJobDescriptor, IProtocolDriverChannelFactory protocolDriverChannelFactory,
            ISystemDefinition system)
            : base("Monitor updater", system)
        {
            _dataChannel = dataChannel;
            _cp30DeviceInfo = cp30DeviceInfo;
            _downloadJobDescriptor = downloadJobDescriptor;
            _protocolDriverChannelFactory = protocolDriverChannelFactory;
        }
    }
}
