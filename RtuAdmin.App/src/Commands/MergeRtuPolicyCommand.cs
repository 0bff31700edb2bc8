/*
 * Builds and runs a workflow that connects to the current RTU and runs the supplied connected
 * activity, then reports the result to whoever started it. Execute registers the logger, the
 * report listener, the device info and a connect-and-run subsystem in the system definition. It
 * then resolves the workflow rules from that definition, wraps them in a progress presenter
 * activity and begins it with this command as the activity listener. OnCompleted ends that
 * activity, clears the busy flag and tells the command listener whether the result was Succeeded.
 * The command listener set through Execute(listener) lasts for one run only.
 */
using System;
using JetBrains.Annotations;
using NDependencyInjection;
using NDependencyInjection.interfaces;
using NDependencyInjection.Conventions;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Controllers;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Uploading;


namespace RtuAdmin.App.Commands
{
    public class MergeRtuPolicyCommand : WinformCommandBase, IActivityListener<WorkflowResult>, IStepProgressListener, 
        IAsynchronousWinformCommand<MergeRtuPolicyCommand>
    {
        /// <summary>
        /// Passed to the workflow builder and run inside the connect-and-run workflow.
        /// </summary>
        private readonly IActivity<Outcome> _connectedActivity;

        [NotNull] private readonly Func<Rtu> _getCurrentRtu;
        [NotNull] private readonly Func<ISystemDefinition> _getSystem;
        [NotNull] private readonly KfInitialiser _kfInitialiser;
        [NotNull] private readonly IWorkflowReportListener _listener;
        [NotNull] private readonly ILogger _logger;
        /// <summary>
        /// The run in progress, or null when there is none; OnCompleted checks against it so
        /// completions from other activities are ignored.
        /// </summary>
        private IActivity<WorkflowResult> _activity;
        /// <summary>
        /// Starts as a null listener so the plain Execute path can report completion without a null
        /// check.
        /// </summary>
        private ICommandExecuteListener<MergeRtuPolicyCommand> _commandListener = new NullCommandExecuteListener<MergeRtuPolicyCommand>();


        public MergeRtuPolicyCommand([NotNull] Func<Rtu> getCurrentRtu, [NotNull] Func<ISystemDefinition> getSystem,
            [NotNull] KfInitialiser kfInitialiser, [NotNull] IWorkflowReportListener listener, [NotNull] IActivity<Outcome> connectedActivity,
            [NotNull] ILogger logger)
        {
            _logger = logger.GetChild("PolicyMerge");
            _getCurrentRtu = getCurrentRtu;
            _getSystem = getSystem;
            _kfInitialiser = kfInitialiser;
            _listener = listener;
            _connectedActivity = connectedActivity;
        }


        public override void Execute(object parameter)
        {
            Execute();
        }

        public void Execute(ICommandExecuteListener<MergeRtuPolicyCommand> commandListener)
        {
            _commandListener = commandListener;
            Execute();
        }

        /// <summary>
        /// Expects a run in progress, because _activity is null before Execute and after
        /// completion.
        /// </summary>
        public void Cancel()
        {
            _activity.Cancel();
            IsBusy = false;
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }

        void IActivityListener<WorkflowResult>.OnProgress(IActivityProgress progress)
        {
        }

        void IActivityListener<WorkflowResult>.OnCompleted(IActivity<WorkflowResult> activity)
        {
            // Only the activity started by the latest Execute is handled; any other completion
            // returns without touching state.
            if (_activity == null || activity != _activity)
            {
                return;
            }
            // Cleared before End, so a repeated completion of the same activity hits the early
            // return.
            _activity = null;
            var result = activity.End();

            // The listener is swapped out before the callback, so an Execute started from inside
            // the callback keeps the listener it installs.
            var listener = _commandListener;
            _commandListener = new NullCommandExecuteListener<MergeRtuPolicyCommand>();
            IsBusy = false;
            // Any result other than WorkflowResult.Succeeded is reported as a failure.
            listener.OnCompleted(this, result == WorkflowResult.Succeeded);
        }

        private void Execute()
        {
            _logger.Info("Execute");
            IsBusy = true;
            try
            {
                var system = _getSystem();
                _activity = new TransactionProgressPresenterFactory<UserAcknowledgesErrorProgressPresenterStrategy>(system, _logger)
                    .Create(Create(system), "Checking RTU Access", "");
                // Completion comes back through IActivityListener.OnCompleted, which finishes the
                // run.
                _activity.Begin(this);
            }
            catch (Exception ex)
            {
                // The setup failure path clears busy and reports false to the listener before
                // rethrowing, so both the caller and the listener learn of it.
                _logger.ErrorException("Exception while creating merge command.", ex);
                IsBusy = false;
                _commandListener.OnCompleted(this, false);
                throw;
            }
        }

        private IWorkflowRules<WorkflowResult> Create(ISystemDefinition system)
        {
            system.HasInstance(_logger)
                .Provides<ILogger>();
            system.Broadcasts<IWorkflowReportListener>();
            system.HasInstance(_listener)
                .ListensTo<IWorkflowReportListener>();

            var cp30DeviceInfo = new Cp30DeviceInfo();
            // Only network connections set an IP address; other connection types leave the device
            // info without one.
            if (_kfInitialiser.p.ConnType == ConnectionSetupType.dlCST_NETWORK)
            {
                cp30DeviceInfo.IpAddress = new IpAddress(_kfInitialiser.p.IpAddress);
            }
            // Registered under both the concrete and the interface type so either can be resolved.
            system.HasInstance(cp30DeviceInfo)
                .Provides<Cp30DeviceInfo>().Provides<ICp30DeviceInfo>();

            var authenticationService = _getSystem().Get<IAuthenticationService>();

            var protocolDriverChannelFactory = new ProtocolDriverChannelFactoryFactory(cp30DeviceInfo, authenticationService, _logger).GetProtocolDriverChannelFactory(_getCurrentRtu(), _kfInitialiser);

            system.HasSubsystem(new ConnectAndRunDependentWorkflowBuilder<RunActivityWorkflowRules>(protocolDriverChannelFactory, 
                new RunActivityWorkflowRulesBuilder(_connectedActivity), new UploadCompletionText(), _logger))
                .Provides<IWorkflowRules<WorkflowResult>>();

            // Resolved from the subsystem registered just above.
            return system.Get<IWorkflowRules<WorkflowResult>>();
        }
    }
}
