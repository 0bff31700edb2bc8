/*
 * Builds a configuration-upload workflow for one RTU, or for a device found by discovery when no
 * RTU is given, and starts it with this command as the completion listener. Execute builds the
 * activity on the calling thread through Create, which finds the setup parameters, the IP address
 * and a protocol channel factory. BuildActivity then registers the instances on the system
 * definition and asks it for the workflow. The activity is started on a new STA thread or inline,
 * depending on the parent window's thread. IsBusy is set when Execute starts and cleared when the
 * activity completes or when building it throws.
 */
using System;
using JetBrains.Annotations;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Controllers;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Uploading.Configuration.IoC;
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.Upload
{
    /// <summary>
    /// Uploads configuration to the RTU passed as the parameter, or through discovery when no Rtu
    /// is given. Completion only clears IsBusy, and the result is not read.
    /// </summary>
    public sealed class UploadConfigurationCommand : WinformCommandBase, IActivityListener<WorkflowResult>, IStepProgressListener
    {
        [NotNull] private readonly IFactory<IConnectionSettings> _connectionSettingsFactory;
        /// <summary>
        /// One device-info object is shared by all runs; each Create overwrites its IpAddress, and
        /// BuildActivity registers this same instance as ICp30DeviceInfo.
        /// </summary>
        [NotNull] private readonly Cp30DeviceInfo _cp30DeviceInfo;
        [NotNull] private readonly Func<IAccessControl> _getAccessControl;
        [NotNull] private readonly Func<ISystemDefinition> _getSystem;
        [NotNull] private readonly ILogger _logger;
        [NotNull] private readonly IApplicationOperations _operations;
        [NotNull] private readonly IOwningWindow _parentWindow;
        [NotNull] private readonly IFactory<IRtuUploader> _rtuUploaderFactory;


        public UploadConfigurationCommand([NotNull] Cp30DeviceInfo cp30DeviceInfo, [NotNull] IOwningWindow parentWindow, [NotNull] Func<ISystemDefinition> getSystem,
            [NotNull] Func<IAccessControl> getAccessControl, [NotNull] IFactory<IConnectionSettings> connectionSettingsFactory,
            [NotNull] IFactory<IRtuUploader> rtuUploaderFactory, [NotNull] IApplicationOperations operations, [NotNull] ILogger logger)
        {
            _cp30DeviceInfo = cp30DeviceInfo;
            _parentWindow = parentWindow;
            _getSystem = getSystem;
            _getAccessControl = getAccessControl;
            _connectionSettingsFactory = connectionSettingsFactory;
            _rtuUploaderFactory = rtuUploaderFactory;
            _operations = operations;
            // This child logger is also registered as ILogger in BuildActivity, so workflow steps
            // log under "Configuration" too.
            _logger = logger.GetChild("Configuration");
        }


        public override void Execute(object parameter)
        {
            _logger.Info("Execute");
            IsBusy = true;

            // A null or non-Rtu parameter gives a null currentRtu, which sends Create down the
            // discovery path.
            var currentRtu = parameter as Rtu;
            // The activity is built on the calling thread because the IP address controller may
            // show UI owned by _parentWindow. IsBusy is cleared here if Create throws.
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
            // When no invoke is required the caller is on the parent window's UI thread, so the
            // workflow runs on its own thread. Otherwise the caller is already off the UI thread
            // and the workflow runs inline.
            if (!_parentWindow.InvokeRequired)
            {
                var thread = new System.Threading.Thread(() =>
                {
                    // The command passes itself as the listener, so the workflow's completion
                    // reaches OnCompleted below.
                    activity.Begin(this);
                })
                {
                    Priority = System.Threading.ThreadPriority.AboveNormal, Name = "Uploading service report"
                };
                // STA is set so any forms or COM objects the workflow uses on this thread can
                // work.
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
            }
            else
            {
                activity.Begin(this);
            }
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }

        void IActivityListener<WorkflowResult>.OnProgress(IActivityProgress progress)
        {
        }

        /// <summary>
        /// The activity argument is not compared with any stored activity, so any completion clears
        /// IsBusy.
        /// </summary>
        void IActivityListener<WorkflowResult>.OnCompleted(IActivity<WorkflowResult> activity)
        {
            _logger.Info("Completed");
            IsBusy = false;
        }

        private IActivity<WorkflowResult> Create(Rtu currentRtu)
        {
            try
            {
                // The discovery controller is built even when an RTU is given, because the IP
                // address controller takes it in both cases.
                var selectByDiscoveryController = new SelectByDiscoveryController(_logger, _getAccessControl(), _operations);

                ConnectionSetupParams connectionSetupParams = null;
                if (currentRtu != null)
                {
                    connectionSetupParams = GetConnectionSetupParameters(currentRtu);
                    if (connectionSetupParams == null)
                    {
                        // When setup parameters are null, a cancelled activity is returned and the
                        // upload ends without connecting.
                        return new NullActivity<WorkflowResult>(WorkflowResult.Cancelled);
                    }
                }

                // connectionSetupParams is null when no RTU was given. The address is stored
                // before the device info goes to the channel factory factory below, so that
                // factory gets the updated instance.
                _cp30DeviceInfo.IpAddress = new ConnectionIpAddressController(currentRtu, selectByDiscoveryController,
                    _connectionSettingsFactory.Create(null), connectionSetupParams, ToolboxApplication.Brand, _parentWindow).GetIpAddress();

                var authenticationService = _getSystem().Get<IAuthenticationService>();

                // No KF initialiser is passed, unlike the policy merge path.
                var protocolDriverChannelFactory = new ProtocolDriverChannelFactoryFactory(_cp30DeviceInfo, authenticationService, _logger)
                    .GetProtocolDriverChannelFactory(currentRtu, null);

                // Without an RTU, NullProject and NullRtu are registered instead, so BuildActivity
                // always has an IProject and an IRtu.
                return BuildActivity(currentRtu != null ? currentRtu.Project : (IProject)new NullProject(), currentRtu ?? (IRtu)new NullRtu(), protocolDriverChannelFactory);
            }
            catch(Exception ex)
            {
                // The exception is logged and rethrown, so Execute's catch still clears IsBusy and
                // passes it to the caller.
                _logger.ErrorException("Exception while uploading service report", ex);
                throw;
            }
        }

        private IActivity<WorkflowResult> BuildActivity(IProject project, IRtu rtu, IProtocolDriverChannelFactory protocolDriverChannelFactory)
        {
            // Every instance registered here is registered on whatever definition _getSystem
            // returns for this call.
            var system = _getSystem();

            system.HasInstance(_logger)
                .Provides<ILogger>();
            system.HasInstance(_cp30DeviceInfo)
                .Provides<ICp30DeviceInfo>();
            system.HasInstance(project)
                .Provides<IProject>();
            system.HasInstance(rtu)
                .Provides<IRtu>();
            system
                .HasInstance(_rtuUploaderFactory)
                .Provides<IFactory<IRtuUploader>>();

            // The subsystem builder gets the channel factory made in Create; its rules are
            // resolved right after to create the workflow named "UploadConfiguration".
            system.HasSubsystem(new UploadConfigurationWorkflowRulesBuilder(protocolDriverChannelFactory, _logger))
                .Provides<IWorkflowRules<WorkflowResult>>();

            return system.Get<IWorkflowRules<WorkflowResult>>()
                .CreateWorkflow("UploadConfiguration");
        }

        [CanBeNull]
        private ConnectionSetupParams GetConnectionSetupParameters(IRtu currentRtu)
        {
            // The parameters are built from the TblProjectParam table in the RTU's project
            // database.
            return new ConnectionSetupParams(currentRtu.Project.Database.TblProjectParam);
        }
    }
}
