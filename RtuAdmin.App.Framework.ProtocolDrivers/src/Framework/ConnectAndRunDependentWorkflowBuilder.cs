/*
 * Wires up a dependency container for a data channel workflow, with rules type T, that connects,
 * runs security policy checks and then a dependent workflow. Build first registers shared
 * services. It then builds the post-connect policy subsystem, pulls its activities back out and
 * wraps them in one sequential activity. That activity goes to DataChannelWorkflowBuilder together
 * with a no-op preconnect step. The resulting rules are exposed both as
 * IWorkflowRules<WorkflowResult> and as IDataChannelWorkflowRules.
 */
using System.Collections.Generic;
using System.Linq;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework
{
    public class ConnectAndRunDependentWorkflowBuilder<T> : ISubsystemBuilder where T : IWorkflowRules<WorkflowResult>
    {
        private readonly ICompletionText _completionText;
        private readonly ISubsystemBuilder _dependentWorkflowBuilder;
        private readonly ILogger _logger;
        private readonly IProtocolDriverChannelFactory _protocolDriverChannelFactory;

        public ConnectAndRunDependentWorkflowBuilder(IProtocolDriverChannelFactory protocolDriverChannelFactory,
            ISubsystemBuilder dependentWorkflowBuilder, ICompletionText completionText, ILogger logger)
        {
            _logger = logger;
            _protocolDriverChannelFactory = protocolDriverChannelFactory;
            _dependentWorkflowBuilder = dependentWorkflowBuilder;
            _completionText = completionText;
        }

        public void Build(ISystemDefinition system)
        {
            // Registers the definition itself, so components built in this container can take it
            // as a dependency.
            system.HasInstance(system).Provides<ISystemDefinition>();
            system.Broadcasts<IStateListener<ChannelState>>();
            system.HasInstance(_logger).Provides<ILogger>();
            system.HasSingleton<EnvironmentInterop>().Provides<IEnvironment>();
            system.HasInstance(_completionText).Provides<ICompletionText>();
            // No particular permission is required for the dependent workflow, so NoneRequired is
            // passed into the policy activity builder.
            system.HasSubsystem(new DataChannelPostConnectPolicyActivityBuilder(PermissionID.NoneRequired)).Provides<IPostconnectActivity[]>();
            // This Get only works because the policy subsystem is registered on the line above.
            // The activities are cast to IActivity<Outcome> to fit the sequential wrapper.
            var postconnectActivities = new List<IActivity<Outcome>>(system.Get<IPostconnectActivity[]>().Cast<IActivity<Outcome>>());
            var postconnectPolicy = new SequentialPrePostconnectActivities("Checking security policies", _logger, postconnectActivities.ToArray());
            // The preconnect step is a null activity, so nothing extra runs before connecting and
            // the policy sequence runs after the connection.
            system.HasSubsystem(new DataChannelWorkflowBuilder<T>(_logger, _protocolDriverChannelFactory,
                _dependentWorkflowBuilder, new NullPreconnectActivity(), postconnectPolicy))
                .Provides<IWorkflowRules<WorkflowResult>>().Provides<IDataChannelWorkflowRules>();
        }
    }
}
