/*
 * Assembles the inner upload-configuration subsystem from the channel factory and logger passed to
 * the constructor. The connected upload rules are wrapped so they run over a protocol-driver
 * channel. That channel workflow is wrapped again with progress monitoring and error
 * acknowledgement. The result is then combined with a pass-only prerequisite, the completion rules
 * and the immediate-success rules into the IWorkflowRules<WorkflowResult> that the enclosing
 * builder exposes.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Uploading.Configuration.Workflow;
using RtuAdmin.App.Utilities;
using IProgressMonitoredWorkflow = RtuAdmin.App.Framework.Presenters.IProgressMonitoredWorkflow;

namespace RtuAdmin.App.Uploading.Configuration.IoC
{
    public class UploadConfigurationInnerWorkflowRulesBuilder : ISubsystemBuilder
    {
        private readonly ILogger _logger;
        private readonly IProtocolDriverChannelFactory _protocolDriverChannelFactory;

        public UploadConfigurationInnerWorkflowRulesBuilder(
            IProtocolDriverChannelFactory protocolDriverChannelFactory,
            ILogger logger)
        {
            _logger = logger;
            _protocolDriverChannelFactory = protocolDriverChannelFactory;
        }

        public void Build(ISystemDefinition system)
        {
            // Lets members built in this subsystem receive the definition itself through
            // constructor injection.
            system.HasInstance(system).Provides<ISystemDefinition>();
            system.HasInstance(_logger).Provides<ILogger>();
            system.HasSingleton<SettingsInterop>().Provides<ISettings>();
            system.HasSingleton<SelectedFolder>().Provides<RtuAdmin.App.Framework.Workflows.Activities.SelectedFolder>();
            // The connected rules builder is handed in as a subsystem, so the upload workflow and
            // its file activities are built inside the connect-and-run wrapper.
            system.HasSubsystem(new ConnectAndRunDependentWorkflowBuilder<IUploadConfigurationWorkflow>(
                                    _protocolDriverChannelFactory, new UploadConfigurationConnectedWorkflowRulesBuilder(),
                                    new UploadCompletionText(), _logger)).Provides<IDataChannelWorkflowRules>();
            // The title and the channel factory's Name go to the progress-monitored wrapper, whose
            // type argument ties it to the IDataChannelWorkflowRules registered just above.
            system.HasSubsystem(
                new ProgressMonitoredUserAcknowledgesErrorWorkflowBuilder<IDataChannelWorkflowRules>(
                    "Uploading Configuration", _protocolDriverChannelFactory.Name, _logger)).Provides
                <IProgressMonitoredWorkflow>();
            system.HasFactory<ImmediateSuccessWorkflowRules>().Provides<IImmediateSuccessWorkflowRules>();
            system.HasSubsystem(new UploadConfigurationCompletedDialogBuilder()).Provides<ICompletedWorkflowRules>();
            // The prerequisite activity is a NullActivity constructed with WorkflowResult.Pass.
            system.HasInstance(new NullActivity<WorkflowResult>(WorkflowResult.Pass)).Provides<IActivity<WorkflowResult>>();
            // The four type arguments are resolved from the registrations above: prerequisite
            // activity, progress-monitored upload, completion rules and immediate-success rules.
            system.HasSingleton<GatedPrequisiteActivityWithPassFailWorkflowRules<IActivity<WorkflowResult>,
                IProgressMonitoredWorkflow, ICompletedWorkflowRules, IImmediateSuccessWorkflowRules>>().Provides
                <IWorkflowRules<WorkflowResult>>();
        }
    }
}
