/*
 * Runs a user-started download in two stages. It first asks a permission activity for consent.
 * Only when that activity reports PermissionGranted does it resolve the target IP address, build a
 * protocol-driver channel factory, log the start and launch the download-and-update workflow. The
 * task is its own listener for the permission activity, so Begin only starts that activity and the
 * rest happens in OnCompleted. GetDataChannelFactory writes the chosen address into the device
 * info and may switch off progress reporting on the job descriptor before the workflow factory
 * receives both.
 */
using ICSharpCode.SharpZipLib.Semaphore;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.IoC;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Views;
using RtuAdmin.App.Utilities;
using System;
using System.IO;

namespace RtuAdmin.App.Download
{
    public class DownloadAndUpdateTask : IActivityListener<PermissionOutcome>, IStepProgressListener
    {
        private readonly ICompletionText _completionText;
        private readonly IOwningWindow _parentView;
        private readonly Cp30DeviceInfo _cp30DeviceInfo;
        private readonly Rtu _currentRtu;
        private readonly IDispatcher _dispatcher;
        private readonly DownloadJobDescriptor _downloadJobDescriptor;
        private readonly IActivity<PermissionOutcome> _getPermissionToDownloadActivity;
        private readonly HostInfo _hostInfo;
        private readonly ILogger _logger;
        private readonly IPostconnectActivity _postconnectActivity;
        private readonly ISelectByDiscoveryController _selectByDiscovery;
        private readonly ISystemDefinition _system;
        private readonly string _transactionType;
        private readonly bool _isConfigDownload;
        
        public DownloadAndUpdateTask(Rtu currentRtu,
                                  IDispatcher dispatcher,
                                  HostInfo hostInfo,
                                  IActivity<PermissionOutcome> getPermissionToDownloadActivity,
                                  Cp30DeviceInfo cp30DeviceInfo,
                                  IPostconnectActivity postconnectActivity,
                                  string transactionType,
                                  bool isConfigDownload,
                                  ISystemDefinition system,
                                  DownloadJobDescriptor downloadJobDescriptor,
                                  ISelectByDiscoveryController selectByDiscovery,
                                  ICompletionText completionText,
                                  IOwningWindow parentView,
                                  ILogger logger)
        {
            _currentRtu = currentRtu;
            _dispatcher = dispatcher;
            _hostInfo = hostInfo;
            _logger = logger;
            _getPermissionToDownloadActivity = getPermissionToDownloadActivity;
            _cp30DeviceInfo = cp30DeviceInfo;
            _postconnectActivity = postconnectActivity;
            _transactionType = transactionType;
            _isConfigDownload = isConfigDownload;
            _system = system;
            _downloadJobDescriptor = downloadJobDescriptor;
            _selectByDiscovery = selectByDiscovery;
            _completionText = completionText;
            _parentView = parentView;
        }

        public void Begin()
        {
            // This object is passed as the listener, so nothing further happens until the activity
            // calls OnCompleted.
            _getPermissionToDownloadActivity.Begin(this);
        }

        void IActivityListener<PermissionOutcome>.OnCompleted(IActivity<PermissionOutcome> activity)
        {
            // Any outcome other than PermissionGranted ends the task quietly with no workflow
            // started.
            var status = _getPermissionToDownloadActivity.End();
            if (status == PermissionOutcome.PermissionGranted)
            {
                // This must run before the log line and the workflow factory, because it fills in
                // _cp30DeviceInfo.IpAddress and may change the descriptor that both use.
                var portFactory = GetDataChannelFactory();
                // A null factory stops the task after a warning, and no workflow is created.
                if (portFactory == null)
                {
                    _logger.Warn("Error creating data channel.");
                    return;
                }

                LogTransactionStarting(_transactionType, _cp30DeviceInfo.IpAddress);

                var downloadFactory = new UserDownloadAndUpdateWorkflowFactory(_dispatcher, _hostInfo,
                    portFactory,
                    _cp30DeviceInfo,
                    _postconnectActivity,
                    _transactionType,
                    _system,
                    _downloadJobDescriptor, _logger);

                var downloadAndUpdateWorkflow = downloadFactory.Create();

                // Workflow activity is logged through a child logger named Workflow.
                downloadAndUpdateWorkflow.Begin(new AcitivityLogger(_logger.GetChild("Workflow")));
            }
        }

        /// <summary>
        /// Step progress notifications are ignored.
        /// </summary>
        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }

        void IActivityListener<PermissionOutcome>.OnProgress(IActivityProgress progress)
        {
        }

        private IProtocolDriverChannelFactory GetDataChannelFactory()
        {
            // With no RTU selected the parameters stay null, and the condition below then stops at
            // its first test, so UsesIpAddress is never called on a null RTU.
            var connectionParams = _currentRtu != null ? new ConnectionSetupParams(_currentRtu.Project.Database.TblProjectParam) : null;
            // The resolved address overwrites the device info's IpAddress, which the log message
            // and the channel factory read later.
            _cp30DeviceInfo.IpAddress = new ConnectionIpAddressController(_currentRtu, _selectByDiscovery, new AppConnectionSettings(), connectionParams, ToolboxApplication.Brand, _parentView).GetIpAddress();

            // Example: a ConfigMinimum download over TCP to an address the RTU does not itself use
            // takes this branch; a non-config mode or a non-TCP connection never does.
            if (connectionParams != null && connectionParams.ConnectionType == ConnectionSetupType.Tcp && !_currentRtu.UsesIpAddress(_cp30DeviceInfo.IpAddress) &&
                _isConfigDownload)
            {
                // Because the descriptor is passed to the workflow factory only after this method
                // returns, the workflow sees progress switched off.
                _downloadJobDescriptor.ProgressAvailable = false;
                _completionText.Inconclusive = "The download was successful. The RTU is now updating and will reboot.\nThis may take a few minutes.";
            }

            var authenticationService = _system.Get<IAuthenticationService>();
            return new ProtocolDriverChannelFactoryFactory(_cp30DeviceInfo, authenticationService, _logger).GetProtocolDriverChannelFactory(_currentRtu, null);
        }

        private void LogTransactionStarting(string downloadType, string ipAddress)
        {
            // With no RTU and an empty address the message reads "Starting X download. RTU not
            // selected. IP address not given.", where X is the transaction type.
            _logger.Info("Starting {0} download. RTU {1}. IP address {2}.", downloadType, _currentRtu == null ? "not selected" : $"'{_currentRtu.Name}' (ID {_currentRtu.Id}) in project '{_currentRtu.Project.DbPath}'", string.IsNullOrEmpty(ipAddress) ? "not given" : ipAddress);
        }
    }
}
