/*
 * Composes the whole service report upload. It registers the logger, settings, selected folder and
 * report file subsystem. It then adds a connect-and-run workflow around
 * IUploadServiceReportWorkflow, whose progress is monitored with error acknowledgement. Folder
 * selection, the completion dialog and an immediate-success rule are added next. All of these are
 * combined in GatedPrequisiteActivityWithPassFailWorkflowRules, which is exposed as the
 * IWorkflowRules<WorkflowResult> for the upload.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Uploading.ServiceReport.Workflow;

namespace RtuAdmin.App.Uploading.ServiceReport.IoC
{
    public class UploadServiceReportInnerWorkflowRulesBuilder : ISubsystemBuilder
    {
        private readonly ILogger _logger;
        private readonly IProtocolDriverChannelFactory _protocolDriverChannelFactory;


        public UploadServiceReportInnerWorkflowRulesBuilder(IProtocolDriverChannelFactory protocolDriverChannelFactory, ILogger logger)
        {
            _logger = logger;
            _protocolDriverChannelFactory = protocolDriverChannelFactory;
        }


        public void Build(ISystemDefinition system)
        {
            system.HasInstance(system).Provides<ISystemDefinition>();

            system.HasInstance(_logger).Provides<ILogger>();
            system.HasSingleton<SettingsInterop>().Provides<ISettings>();
            // ServiceReportFileFactory takes this SelectedFolder as the folder where the report is
            // written.
            system.HasSingleton<SelectedFolder>().Provides<SelectedFolder>();
            system.HasSubsystem(new ServiceReportBuilder()).Provides<IReportFile>();

            // The connected workflow, the completion texts and the channel factory are combined
            // here into one IDataChannelWorkflowRules.
            system.HasSubsystem(new ConnectAndRunDependentWorkflowBuilder<IUploadServiceReportWorkflow>(
                    _protocolDriverChannelFactory, 
                    new UploadServiceReportConnectedWorkflowRulesBuilder(), 
                    new UploadCompletionText(), 
                    _logger)).Provides<IDataChannelWorkflowRules>();

            system.HasSubsystem(new ProgressMonitoredUserAcknowledgesErrorWorkflowBuilder<IDataChannelWorkflowRules>(
                "Upload Service Report",
                _protocolDriverChannelFactory.Name, 
                _logger)).Provides<IProgressMonitoredWorkflow>();

            system.HasFactory<ImmediateSuccessWorkflowRules>().Provides<IImmediateSuccessWorkflowRules>();

            system.HasSubsystem(new SelectDestinationFolderActivityBuilder()).Provides<ISelectFolderActivity>();

            system.HasSubsystem(new UploadServiceReportCompletedDialogBuilder()).Provides<ICompletedWorkflowRules>();

            // Type arguments, in order: the folder selection activity, the progress-monitored
            // upload, the completion dialog rules and the immediate-success rules.
            system.HasSingleton<GatedPrequisiteActivityWithPassFailWorkflowRules<
                ISelectFolderActivity, 
                IProgressMonitoredWorkflow, 
                ICompletedWorkflowRules, 
                IImmediateSuccessWorkflowRules>>().Provides<IWorkflowRules<WorkflowResult>>();
        }
    }
}
