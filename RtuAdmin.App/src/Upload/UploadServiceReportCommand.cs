/*
 * Runs the service report upload as a workflow activity. Execute builds the activity, then starts
 * it on a separate STA thread when called on the window's UI thread, or begins it in place
 * otherwise. Building checks that a given RTU's connection settings allow an SSH transfer over
 * Ethernet, resolves the device IP address and picks a protocol driver channel factory. It then
 * registers the logger, device info, project and RTU in the system definition, so that its
 * workflow rules can create the ServiceReportUpload workflow. The command is the activity's
 * listener and clears IsBusy on completion; progress reports are ignored.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App;
using RtuAdmin.App.Controllers;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Uploading.ServiceReport.IoC;
using RtuAdmin.App.Utilities;
using ISystemDefinition = NDependencyInjection.interfaces.ISystemDefinition;

namespace RtuAdmin.App.Upload
{
    public sealed class UploadServiceReportCommand : WinformCommandBase, IActivityListener<WorkflowResult>,
        IStepProgressListener
    {
        /// <summary>
        /// {0} is filled with the branding's base protocol name, and the Yes or No answer decides
        /// whether the upload goes on.
        /// </summary>
        private const string MustUseSshMessage =
            "Uploading a service report requires SSH protocol but the connection option 'Always use {0} protocol for file transfers' is currently selected.\r\n\r\nIgnore this setting?\r\n\r\nChoose 'Yes' to continue (the setting will be changed).\r\nChoose 'No' to exit without uploading.";

        private const string EthernetConnectionRequiredMessage =
            "Uploading a service report requires an Ethernet connection. Currently the connection is configured for a serial connection.\r\n\r\nMake sure you have an Ethernet connection and change the settings in the Connection dialog and try again.";
        private readonly IToolboxBranding _branding;
        private readonly IFactory<IConnectionSettings> _connectionSettingsFactory;
        private readonly Cp30DeviceInfo _cp30DeviceInfo;
        private readonly Func<IAccessControl> _getAccessControl;
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly ILogger _logger;
        private readonly IApplicationOperations _operations;
        private readonly IOwningWindow _parentView;

        public UploadServiceReportCommand(Cp30DeviceInfo cp30DeviceInfo, IOwningWindow parentView, IToolboxBranding branding,
                                          Func<ISystemDefinition> getSystem,
                                          Func<IAccessControl> getAccessControl,
                                          IFactory<IConnectionSettings> connectionSettingsFactory,
                                          IApplicationOperations operations,
                                          ILogger logger)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _parentView = parentView;
            _branding = branding;
            _getSystem = getSystem;
            _getAccessControl = getAccessControl;
            _connectionSettingsFactory = connectionSettingsFactory;
            _operations = operations;
            _logger = logger.GetChild("ServiceReport");
        }

        /// <summary>Occurs when command gets executed.</summary>
        public override void Execute(object parameter)
        {
            _logger.Info("Execute");
            // IsBusy is cleared in OnCompleted, or here if Create throws; it stays set if Begin
            // throws or the activity never reports completion.
            IsBusy = true;

            // A parameter that is not an Rtu, including null, gives null, which skips the
            // connection checks and uses NullRtu and NullProject.
            Rtu currentRtu = parameter as Rtu;
            IActivity<WorkflowResult> activity;
            try
            {
                activity = Create(currentRtu);
            }
            catch
            {
                IsBusy = false;
                throw;
            }

            // On the UI thread, the workflow runs on its own above-normal priority STA thread
            // instead of blocking the window, and the STA state lets Windows Forms code run there.
            if (!_parentView.InvokeRequired)
            {
                new Thread(() => activity.Begin(this))
                    {
                        Priority = ThreadPriority.AboveNormal,
                        Name = "Uploading service report"
                    }
                    .Apply(t => t.SetApartmentState(ApartmentState.STA))
                    .Start();
            }
            else
            {
                activity.Begin(this);
            }
        }

        /// <summary>
        /// Called when the activity reports completion, on whatever thread it reports from, which
        /// can be the worker thread started in Execute.
        /// </summary>
        void IActivityListener<WorkflowResult>.OnCompleted(IActivity<WorkflowResult> activity)
        {
            _logger.Info("Completed");
            IsBusy = false;
        }

        /// <summary>
        /// Activity and step progress are accepted but not shown anywhere.
        /// </summary>
        void IActivityListener<WorkflowResult>.OnProgress(IActivityProgress progress)
        {
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }

        private IActivity<WorkflowResult> Create(Rtu currentRtu)
        {
            try
            {
                var selectByDiscoveryController = new SelectByDiscoveryController(_logger, _getAccessControl(), _operations);
                ConnectionSetupParams connectionSetupParams = null;
                // Connection checks run only for a real RTU; when a check is declined, the result
                // is an activity that yields Cancelled rather than an exception.
                if (currentRtu != null)
                {
                    connectionSetupParams = GetSshConnectionSetupParameters(currentRtu);
                    if (connectionSetupParams == null)
                    {
                        return new NullActivity<WorkflowResult>(WorkflowResult.Cancelled);
                    }
                }
                // The resolved address is stored on the shared device info, which BuildActivity
                // later registers as ICp30DeviceInfo for the workflow.
                _cp30DeviceInfo.IpAddress = new ConnectionIpAddressController(currentRtu,
                                                                              selectByDiscoveryController,
                                                                              _connectionSettingsFactory.Create(null),
                                                                              connectionSetupParams,
                                                                              ToolboxApplication.Brand,
                                                                              _parentView)
                    .GetIpAddress();

                IAuthenticationService authenticationService = _getSystem().Get<IAuthenticationService>();
                // The channel factory is chosen from the current RTU, which may be null, using the
                // authentication service taken from the system definition.
                IProtocolDriverChannelFactory protocolDriverChannelFactory = new ProtocolDriverChannelFactoryFactory(_cp30DeviceInfo, authenticationService, _logger).GetProtocolDriverChannelFactory(currentRtu, null);
                IProject project;
                IRtu rtu = currentRtu;
                // Without an RTU, NullRtu and NullProject fill the IRtu and IProject
                // registrations, so the workflow still receives both.
                if (currentRtu == null)
                {
                    rtu = new NullRtu();
                    project = new NullProject();
                }
                else
                {
                    project = currentRtu.Project;
                }

                return BuildActivity(project, rtu, protocolDriverChannelFactory);

            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so Execute still clears IsBusy before
                // passing it on.
                _logger.ErrorException("Exception while uploading service report", ex);
                throw;
            }
        }

        private ConnectionSetupParams GetSshConnectionSetupParameters(IRtu currentRtu)
        {
            var connectionSetupParams = new ConnectionSetupParams(currentRtu.Project.Database.TblProjectParam);
            // Only Direct and Socket connection types are accepted; any other, such as a serial
            // setup, shows a stop message and cancels.
            if ((connectionSetupParams.ConnectionType != ConnectionSetupType.Direct) &&
                (connectionSetupParams.ConnectionType != ConnectionSetupType.Socket))
            {
                var messageBox = new MessageBoxPresenter(_parentView);
                messageBox.Show(EthernetConnectionRequiredMessage, "Ethernet Connection Required", MessageBoxButtons.OK,
                                MessageBoxIcon.Stop);
                return null;
            }
            // Yes clears the flag on this parameter object, which is then handed to the IP address
            // controller; No cancels the upload.
            if (connectionSetupParams.AlwaysUseKingfisher)
            {
                var messageBox = new MessageBoxPresenter(_parentView);
                DialogResult option = messageBox.Show(string.Format(MustUseSshMessage, _branding.BaseProtocol), "Use SSH?", MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question);
                if (option != DialogResult.Yes)
                {
                    return null;
                }
                connectionSetupParams.AlwaysUseKingfisher = false;
            }

            return connectionSetupParams;
        }

        private IActivity<WorkflowResult> BuildActivity(IProject project, IRtu rtu, IProtocolDriverChannelFactory protocolDriverChannelFactory)
        {
            // Each run registers its logger, device info, project and RTU, then the rules
            // subsystem built from the channel factory; the rules are fetched only after all of
            // these are in place.
            ISystemDefinition systemDefinition = _getSystem();

            systemDefinition
                .HasInstance(_logger)
                .Provides<ILogger>();
            systemDefinition
                .HasInstance(_cp30DeviceInfo)
                .Provides<ICp30DeviceInfo>();
            systemDefinition.HasInstance(project).Provides<IProject>();
            systemDefinition.HasInstance(rtu).Provides<IRtu>();

            systemDefinition.HasSubsystem(new UploadServiceReportWorkflowRulesBuilder(protocolDriverChannelFactory, _logger)).Provides<IWorkflowRules<WorkflowResult>>();

            IWorkflowRules<WorkflowResult> workflowRules = systemDefinition.Get<IWorkflowRules<WorkflowResult>>();
            // The workflow is created by name from the rules just registered, and it does not
            // start until Execute calls Begin.
            return workflowRules.CreateWorkflow("ServiceReportUpload");
        }
    }
}
