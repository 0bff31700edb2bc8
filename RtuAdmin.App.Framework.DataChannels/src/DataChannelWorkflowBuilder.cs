/*
 * Composes a workflow subsystem on top of the data channel. It registers the system definition
 * itself and the data channel subsystem, which exports only IDataChannel here. It also registers
 * the supplied pre- and postconnect activities and the dependent builder, which must provide T.
 * Finally it adds one DataChannelWorkflow<T> singleton that serves both workflow-rule interfaces.
 */
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.Workflows;

namespace RtuAdmin.App.Framework.DataChannels
{
    public class DataChannelWorkflowBuilder<T> : ISubsystemBuilder where T : IWorkflowRules<WorkflowResult>
    {
        private readonly ILogger _logger;
        private readonly IPostconnectActivity _postconnectActivity;
        private readonly ISubsystemBuilder _dependentWorkflowBuilder;
        private readonly IPreconnectActivity _preconnectActivity;
        private readonly IProtocolDriverChannelFactory _protocolDriverFactory;

        public DataChannelWorkflowBuilder(ILogger logger, IProtocolDriverChannelFactory protocolDriverFactory, ISubsystemBuilder dependentWorkflowBuilder,
            IPreconnectActivity preconnectActivity, IPostconnectActivity postconnectActivity)
        {
            _logger = logger;
            _protocolDriverFactory = protocolDriverFactory;
            _dependentWorkflowBuilder = dependentWorkflowBuilder;
            _preconnectActivity = preconnectActivity;
            _postconnectActivity = postconnectActivity;
        }

        public void Build(ISystemDefinition system)
        {
            // Registering the definition as an instance of itself lets resolved components depend
            // on ISystemDefinition.
            system.HasInstance(system).Provides<ISystemDefinition>();

            system.HasSubsystem(new DataChannelBuilder(_protocolDriverFactory, _logger)).Provides<IDataChannel>();
            system.HasInstance(_postconnectActivity).Provides<IPostconnectActivity>();
            system.HasInstance(_preconnectActivity).Provides<IPreconnectActivity>();

            // The dependent builder must export T, which the constraint requires to be
            // IWorkflowRules<WorkflowResult>.
            system.HasSubsystem(_dependentWorkflowBuilder).Provides<T>();

            // Both interfaces resolve to the same singleton instance.
            system.HasSingleton<DataChannelWorkflow<T>>().Provides<IWorkflowRules<WorkflowResult>>().Provides<IDataChannelWorkflowRules>();
        }
    }
}
