/*
 * Top-level builder for the configuration upload. It sets up the shared services of its subsystem
 * and then nests the inner builder, passing on the same channel factory and logger. Only the inner
 * builder's IWorkflowRules<WorkflowResult> is exposed, so callers reach the whole upload through
 * that single interface.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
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
    public class UploadConfigurationWorkflowRulesBuilder : ISubsystemBuilder
    {
        private readonly ILogger _logger;
        private readonly IProtocolDriverChannelFactory _protocolDriverChannelFactory;

        public UploadConfigurationWorkflowRulesBuilder(IProtocolDriverChannelFactory protocolDriverChannelFactory,
                                                       ILogger logger)
        {
            _protocolDriverChannelFactory = protocolDriverChannelFactory;
            _logger = logger;
        }

        public void Build(ISystemDefinition system)
        {
            system.HasInstance(system).Provides<ISystemDefinition>();
            // IWorkflowReportListener is declared as a broadcast at this outer level, before the
            // nested subsystem is added.
            system.Broadcasts<IWorkflowReportListener>();
            // One Clock instance serves as IClock for this subsystem.
            system.HasSingleton<Clock>().Provides<IClock>();
            // The inner builder gets the same channel factory and logger this builder received.
            system.HasSubsystem(new UploadConfigurationInnerWorkflowRulesBuilder(_protocolDriverChannelFactory, _logger))
                .Provides<IWorkflowRules<WorkflowResult>>();
        }
    }
}
