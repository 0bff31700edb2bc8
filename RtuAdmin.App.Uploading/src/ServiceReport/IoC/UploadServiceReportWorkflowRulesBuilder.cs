/*
 * Top-level builder for the service report upload, laid out like the configuration upload's. It
 * registers the definition itself, the report listener broadcast and a shared clock. It then nests
 * the inner service report builder with the same channel factory and logger.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading.ServiceReport.IoC
{
    public class UploadServiceReportWorkflowRulesBuilder : ISubsystemBuilder
    {
        private readonly ILogger _logger;
        private readonly IProtocolDriverChannelFactory _protocolDriverChannelFactory;

        public UploadServiceReportWorkflowRulesBuilder(
            IProtocolDriverChannelFactory protocolDriverChannelFactory,
            ILogger logger)
        {
            _protocolDriverChannelFactory = protocolDriverChannelFactory;
            _logger = logger;
        }

        public void Build(ISystemDefinition system)
        {
            system.HasInstance(system).Provides<ISystemDefinition>();
            system.Broadcasts<IWorkflowReportListener>();
            system.HasSingleton<Clock>().Provides<IClock>();
            // Only IWorkflowRules<WorkflowResult> is exposed from the nested subsystem, so callers
            // reach the service report upload through that one interface.
            system.HasSubsystem(new UploadServiceReportInnerWorkflowRulesBuilder(
                                    _protocolDriverChannelFactory, _logger)).Provides<IWorkflowRules<WorkflowResult>>();
        }
    }
}
